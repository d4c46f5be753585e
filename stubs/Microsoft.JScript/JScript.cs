// Stand-in for the JScript .NET runtime (assembly Microsoft.JScript), which neither Mono nor NuGet
// serves: a plain replacement with only the members that the parts call. The engine keeps a stack of
// script objects; an import makes a namespace known to the scope on top of that stack.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
    public interface INeedEngine
    {
        VsaEngine GetEngine();
        void SetEngine(VsaEngine engine);
    }

    public class ScriptObject
    {
        public VsaEngine engine;

        protected ScriptObject(VsaEngine engine)
        {
            this.engine = engine;
        }
    }

    public class GlobalScope : ScriptObject
    {
        internal readonly List<string> importedNamespaces = new List<string>();

        public GlobalScope(GlobalScope parent, VsaEngine engine) : base(engine)
        {
        }
    }

    public sealed class Import
    {
        public static void JScriptImport(string name, VsaEngine engine)
        {
            if (!(engine.ScriptObjectStackTop() is GlobalScope scope))
                throw new InvalidOperationException("No scope to import " + name + " into");
            if (!scope.importedNamespaces.Contains(name))
                scope.importedNamespaces.Add(name);
        }
    }

    public sealed class Convert
    {
        /// <summary>JScript's conversion of a value to a number: null is 0, a string that is no number is NaN.</summary>
        public static double ToNumber(object value)
        {
            switch (value)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case string s: return ToNumber(s);
                case IConvertible c: return c.ToDouble(CultureInfo.InvariantCulture);
                default: return double.NaN;
            }
        }

        private static double ToNumber(string s)
        {
            s = s.Trim();
            if (s.Length == 0)
                return 0;
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return long.TryParse(s.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out long hex) ? hex : double.NaN;
            switch (s)
            {
                case "Infinity": case "+Infinity": return double.PositiveInfinity;
                case "-Infinity": return double.NegativeInfinity;
            }
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : double.NaN;
        }
    }
}

namespace Microsoft.JScript.Vsa
{
    public class VsaEngine
    {
        private readonly Stack<ScriptObject> scriptObjects = new Stack<ScriptObject>();

        /// <summary>A new engine whose stack holds its own global scope.</summary>
        public static VsaEngine CreateEngine()
        {
            var engine = new VsaEngine();
            engine.scriptObjects.Push(new GlobalScope(null, engine));
            return engine;
        }

        public void PushScriptObject(ScriptObject obj)
        {
            scriptObjects.Push(obj);
        }

        public ScriptObject PopScriptObject()
        {
            return scriptObjects.Pop();
        }

        internal ScriptObject ScriptObjectStackTop()
        {
            return scriptObjects.Peek();
        }
    }
}
