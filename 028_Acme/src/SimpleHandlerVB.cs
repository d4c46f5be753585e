/*
 * Answers every HTTP request with the fixed text "Hello World!" and keeps no state between
 * requests.
 */
using System.Web;

namespace Acme
{
    public class SimpleHandlerVB : IHttpHandler
    {
        public SimpleHandlerVB()
        {
        }

        public void ProcessRequest(HttpContext Context)
        {
            Context.Response.Write("Hello World!");
        }

        public bool IsReusable
        {
            // True lets ASP.NET reuse one instance across requests, since the handler has no
            // fields.
            get { return true; }
        }
    }
}
