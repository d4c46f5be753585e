/*
 * SOAP client proxy for a remote math web service with four operations, each taking two floats and
 * returning one. Every operation has a blocking form and a Begin/End asynchronous pair. All of
 * them go through the base class's Invoke, BeginInvoke or EndInvoke with the operation name and an
 * argument array, and then turn the first reply element into a float through JScript conversion.
 * The class also supplies a JScript engine on request, created lazily and not serialized with the
 * object.
 */
namespace MathServiceJS {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.Web.Services.WebServiceBindingAttribute(Name="MathServiceSoap", Namespace="http://tempuri.org/")]
    [System.Serializable()]
    public class MathService : System.Web.Services.Protocols.SoapHttpClientProtocol, Microsoft.JScript.INeedEngine {
        
        /// <summary>
        /// Not serialized, so a deserialized proxy starts with null here, and GetEngine builds a
        /// new engine on the first request.
        /// </summary>
        [System.NonSerialized()]
        private Microsoft.JScript.Vsa.VsaEngine engine;
        
        static MathService() {
        }
        
        private void InitMe() {
        }
        
        public MathService() {
            {
                this.InitMe();
                // Sets a fixed default endpoint; callers can assign Url afterwards, before any
                // call, to target another server.
                this.Url = "http://localhost/quickstart/aspplus/samples/services/MathService/JS/MathService.asmx";
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Divide", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float Divide(float a, float b) {
            // The name passed must match this method's name so the base class finds its SOAP
            // attributes; the array order a, b fixes the order of the request's parameters.
            object[] results = this.Invoke("Divide", new object[] {
                        a,
                        b});
            // The first reply element is converted to a JScript number, which is a double, and
            // then narrowed; for example, a reply of 2.5 becomes 2.5 as a double, then 2.5f.
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginDivide(float a, float b, System.AsyncCallback callback, object asyncState) {
            // Returns at once; callback and asyncState go to the base class and come back with the
            // result, which EndDivide must collect.
            return this.BeginInvoke("Divide", new object[] {
                        a,
                        b}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float EndDivide(System.IAsyncResult asyncResult) {
            // Takes the IAsyncResult returned by BeginDivide; EndInvoke waits if the call has not
            // finished and throws any fault the call produced.
            object[] results = this.EndInvoke(asyncResult);
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Multiply", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float Multiply(float a, float b) {
            // Same pattern as Divide: the name selects the SOAP action declared on this method's
            // attribute.
            object[] results = this.Invoke("Multiply", new object[] {
                        a,
                        b});
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginMultiply(float a, float b, System.AsyncCallback callback, object asyncState) {
            // Pairs with EndMultiply, which must receive the IAsyncResult returned here.
            return this.BeginInvoke("Multiply", new object[] {
                        a,
                        b}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float EndMultiply(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Subtract", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float Subtract(float a, float b) {
            object[] results = this.Invoke("Subtract", new object[] {
                        a,
                        b});
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginSubtract(float a, float b, System.AsyncCallback callback, object asyncState) {
            // Pairs with EndSubtract, which must receive the IAsyncResult returned here.
            return this.BeginInvoke("Subtract", new object[] {
                        a,
                        b}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float EndSubtract(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Add", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float Add(float a, float b) {
            // Same pattern as Divide; the result is narrowed from double to float in the same way.
            object[] results = this.Invoke("Add", new object[] {
                        a,
                        b});
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginAdd(float a, float b, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Add", new object[] {
                        a,
                        b}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public float EndAdd(System.IAsyncResult asyncResult) {
            // Expects the IAsyncResult from BeginAdd, not one from another operation's Begin
            // method.
            object[] results = this.EndInvoke(asyncResult);
            return (float)Microsoft.JScript.Convert.ToNumber(results[0]);
        }
        
        Microsoft.JScript.Vsa.VsaEngine Microsoft.JScript.INeedEngine.GetEngine() {
            // The engine is created lazily: if none has been set, the first call builds one, and
            // later calls return that same instance until SetEngine replaces it.
            if ((this.engine == null)) {
                this.engine = Microsoft.JScript.Vsa.VsaEngine.CreateEngine();
            }
            return this.engine;
        }
        
        void Microsoft.JScript.INeedEngine.SetEngine(Microsoft.JScript.Vsa.VsaEngine engine) {
            // Replaces any engine, including one built by GetEngine; passing null makes the next
            // GetEngine call create a fresh engine.
            this.engine = engine;
        }
    }
}
