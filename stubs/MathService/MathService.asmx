<%@ WebService Language="C#" Class="MathService" %>
// Stand-in for the MathService web service that 025_MathServiceJS's proxy calls, whose server is not in
// the project: the four operations on two floats, SOAP document/literal, binding MathServiceSoap in the
// namespace http://tempuri.org/.

using System.Web.Services;
using System.Web.Services.Protocols;

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(Name = "MathServiceSoap", Namespace = "http://tempuri.org/")]
public class MathService : WebService
{
    [WebMethod, SoapDocumentMethod(Binding = "MathServiceSoap")]
    public float Add(float a, float b) { return a + b; }

    [WebMethod, SoapDocumentMethod(Binding = "MathServiceSoap")]
    public float Subtract(float a, float b) { return a - b; }

    [WebMethod, SoapDocumentMethod(Binding = "MathServiceSoap")]
    public float Multiply(float a, float b) { return a * b; }

    [WebMethod, SoapDocumentMethod(Binding = "MathServiceSoap")]
    public float Divide(float a, float b) { return a / b; }
}
