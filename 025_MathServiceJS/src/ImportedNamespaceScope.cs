/// <summary>
/// Makes five .NET namespaces known to the JScript engine by importing them into this scope.
/// </summary>
[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public class ImportedNamespaceScope : Microsoft.JScript.GlobalScope {
    public ImportedNamespaceScope(Microsoft.JScript.GlobalScope AssemblyParent): base(AssemblyParent, AssemblyParent.engine) {
    }

    public object ImportNamespaces() {
        // This scope is pushed first so that the imports below register in it, and the later pop
        // must balance the push.
        this.engine.PushScriptObject(this);
        Microsoft.JScript.Import.JScriptImport("System.Diagnostics", this.engine);
        Microsoft.JScript.Import.JScriptImport("System.Xml.Serialization", this.engine);
        Microsoft.JScript.Import.JScriptImport("System", this.engine);
        Microsoft.JScript.Import.JScriptImport("System.Web.Services.Protocols", this.engine);
        Microsoft.JScript.Import.JScriptImport("System.Web.Services", this.engine);
        this.engine.PopScriptObject();
        return null;
    }
    
}
