/*
 * Builds a greeting string from an optional first name, and supplies a global scope that imports
 * the System and System.Text namespaces into a JScript engine. HelloObj holds its own engine,
 * which is created on first request unless one was set, and that engine is left out of
 * serialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using System.Text;

[CompilerGlobalScope()]
public class JScriptImportScope : Microsoft.JScript.GlobalScope
{
    public JScriptImportScope(Microsoft.JScript.GlobalScope parent) : base(parent, parent.engine) {
    }
    public object ImportSystemNamespaces() {
        // The scope is pushed first so the imports land in it, then popped to restore the engine's
        // scope stack.
        this.engine.PushScriptObject(this);
        Microsoft.JScript.Import.JScriptImport("System", this.engine);
        Microsoft.JScript.Import.JScriptImport("System.Text", this.engine);
        this.engine.PopScriptObject();
        return null;
    }
}


namespace HelloWorldJS {
[Serializable()]
public class HelloObj : INeedEngine {
	private string _firstName;

	[NonSerialized()]
	private VsaEngine scriptEngine;

	public virtual string FirstName {
		 get{ return _firstName; } 
		 set {
			_firstName = value;
		 }
    }

    VsaEngine INeedEngine.GetEngine() {
        // Creates an engine only when none is set, for example after deserialization, since the
        // field is not serialized.
        if (this.scriptEngine == null) this.scriptEngine = VsaEngine.CreateEngine();
        return this.scriptEngine;
    }

    void INeedEngine.SetEngine(VsaEngine engine) {
        this.scriptEngine = engine;
    }

    static HelloObj() {
    }

    private void FieldInit() {
    }

	public HelloObj() {
		this.FieldInit();
		_firstName = null;
	}

	// Methods

    public virtual string SayHello() {
        string suffix = "!";
        StringBuilder greeting = new StringBuilder("Hello ");
        // A null name gives "Hello World!"; a name such as "Sam" gives "Hello Sam!".
        if (_firstName!=null) { 
            greeting.Append(this._firstName);
        } else {
            greeting.Append("World");
        }

        greeting.Append(suffix);
        return greeting.ToString();
    }

}

}
