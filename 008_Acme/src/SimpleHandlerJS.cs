/*
 * Answers HTTP requests with a fixed greeting and keeps a JScript engine that is created when
 * first asked for and can be swapped from outside.
 */
namespace Acme {
    using System;
    using System.Web;
    using Microsoft.JScript;
    using Microsoft.JScript.Vsa;

    [Serializable()]
    public class SimpleHandlerJS : IHttpHandler, INeedEngine {
        /// <summary>
        /// Skipped by serialization, so a deserialized handler starts without an engine and
        /// GetEngine creates a new one.
        /// </summary>
        [NonSerialized()]
        private VsaEngine engine;
        public virtual bool IsReusable {
            get {
                return true;
            }
        }

        public SimpleHandlerJS() {
            InitializeComponent();
        }

        private void InitializeComponent() {
        }

        #region INeedEngine Members
        VsaEngine INeedEngine.GetEngine() {
            if (null == this.engine) {
                engine = VsaEngine.CreateEngine();
            }
            return this.engine;
        }

        /// <summary>
        /// Passing null makes the next GetEngine call create a fresh engine.
        /// </summary>
        void INeedEngine.SetEngine(VsaEngine engine) {
            this.engine = engine;
        }
        #endregion

        public virtual void ProcessRequest(HttpContext context) {
            context.Response.Write("Hello World!");
        }
    }
}
