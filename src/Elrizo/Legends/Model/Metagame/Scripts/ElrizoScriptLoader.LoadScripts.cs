using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Scripts
{
    public partial class ElrizoScriptLoader
    {
        /// <summary>
        /// Loads every Lua text in the Resources folder, each under its asset name, which is the
        /// name LoadFile and ScriptFileExists take. A folder already loaded is not read again; a
        /// name that is in two folders keeps the later folder's script.
        /// </summary>
        public void LoadScripts(string path)
        {
            if (loadedFolders.Contains(path))
            {
                return;
            }

            TextAsset[] scripts = ResourcesWrapper.LoadAll<TextAsset>(path);
            foreach (var script in scripts)
            {
                loadedScripts[script.name] = script;
            }

            scriptsInPath[path] = scripts.Select(script => script.name).ToArray();
            loadedFolders.Add(path);
        }
    }
}
