/*
 * Sets up MoonSharp globally and fronts the script loader for the rest of the game. Init must run
 * first. It installs the loader and the print hook as defaults for every Script created
 * afterwards, and the other methods use the loader it creates.
 */
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.VsCodeDebugger;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Scripts
{
    public class ScriptManager : IScriptManager
    {
        public bool startDebugServer = true;
        
        private ElrizoScriptLoader scriptLoader;

        private MoonSharpVsCodeDebugServer scriptDebugger;

        public void Init()
        {
            scriptLoader = new ElrizoScriptLoader();
            Script.DefaultOptions.ScriptLoader = scriptLoader;
            Script.DefaultOptions.DebugPrint = Debug.Log;
            // Script errors are rethrown wrapped, so the original exception stays available as the
            // inner exception.
            Script.GlobalOptions.RethrowExceptionNested = true;
        }
        
        public void LoadScripts(string path)
        {
            scriptLoader.LoadScripts(path);
        }

        public string[] GetScriptsInPath(string path)
        {
            return scriptLoader.GetScriptsInPath(path);
        }
        
        public string GetDebugScriptPath(string name)
        {
            return scriptLoader.GetDebugScriptPath(name);
        }

        public bool ScriptExists(string setId)
        {
            return scriptLoader.ScriptFileExists(setId);
        }
        
        public void DebuggerAttachToScript
            (Script script, string name)
        {
            // Does nothing when no debug server has been created.
            if (scriptDebugger != null)
            {
                scriptDebugger.AttachToScript(script, name);
            }

        }
        public static Script CreateScript()
        {
            // Uses the soft sandbox modules plus Dynamic. Scripts made here still pick up the
            // loader set in Init through the default options.
            return new Script(CoreModules.Preset_SoftSandbox | CoreModules.Dynamic);
        }
    }
}
