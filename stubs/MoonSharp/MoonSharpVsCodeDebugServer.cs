// Stand-in for MoonSharp's VS Code debug server (not in the served MoonSharp package): keeps the attached scripts; it opens no port.
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace MoonSharp.VsCodeDebugger
{
    public class MoonSharpVsCodeDebugServer
    {
        readonly Dictionary<string, Script> scripts = new Dictionary<string, Script>();

        public IReadOnlyDictionary<string, Script> AttachedScripts => scripts;

        public void AttachToScript(Script script, string name)
        {
            scripts[name] = script;
        }
    }
}
