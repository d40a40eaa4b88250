// Stand-in for MSScriptControl, the Windows Script Control (a COM script engine), which cannot be had
// here: ScriptControlClass hands the code on to Jint, a JavaScript interpreter for .NET (NuGet).
// Arguments reach the script as they are (an mshtml element shows its properties, e.g. obj.innerText).
using System;
using Jint;

namespace MSScriptControl
{
    public class ScriptControlClass
    {
        readonly Engine engine = new Engine();

        /// <summary>The script language: JavaScript (or JScript) is the only one there is.</summary>
        public string Language { get; set; }

        /// <summary>Adds functions and statements to the script's global scope, running its top-level code.</summary>
        public void AddCode(string Code)
        {
            engine.Execute(Code);
        }

        /// <summary>Calls the named function with the given arguments and hands back its result.</summary>
        public object Run(string ProcedureName, ref object[] Parameters)
        {
            return engine.Invoke(ProcedureName, Parameters ?? new object[0]).ToObject();
        }
    }
}
