using MoonSharp.Interpreter;

namespace Elrizo.Legends.Model.Metagame.Scripts
{
    /// <summary>
    /// The Lua script store that the loaders read from: folders of scripts are loaded by
    /// Resources path and then looked up by script name.
    /// </summary>
    public interface IScriptManager
    {
        void LoadScripts(string path);

        string[] GetScriptsInPath(string path);

        string GetDebugScriptPath(string name);

        bool ScriptExists(string setId);

        void DebuggerAttachToScript(Script script, string name);
    }
}
