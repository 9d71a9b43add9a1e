/*
 * A MoonSharp script loader that serves scripts only from its in-memory loadedScripts table, keyed
 * by the exact name a script asks for. ScriptFileExists and LoadFile agree: any name missing from
 * the table is reported as absent, and loading it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Scripts
{
    public partial class ElrizoScriptLoader : ScriptLoaderBase
    {
        /// <summary>
        /// Maps a script name to its text asset. Lookups are exact and case-sensitive.
        /// </summary>
        private Dictionary<string, TextAsset> loadedScripts = new Dictionary<string, TextAsset>();
        private List<string> loadedFolders = new List<string>();
        /// <summary>
        /// Maps a path to the script names found there. GetScriptsInPath throws
        /// KeyNotFoundException for a path that is not present.
        /// </summary>
        private Dictionary<string, string[]> scriptsInPath = new Dictionary<string, string[]>();

        public override object LoadFile(string file, Table globalContext)
        {
            TextAsset script = null;
            if (loadedScripts.TryGetValue(file, out script))
            {
                return script.text;
            }
            else
            {
                // The message lists every loaded folder, so a wrong name or path can be traced.
                throw new Exception(string.Format("Cannot load script {0}, loaded paths: {1}", file, string.Join(",", loadedFolders.ToArray())));
            }
        }

        public override bool ScriptFileExists(string file)
        {
            return loadedScripts.ContainsKey(file);
        }
        
        public string[] GetLoadedScripts()
        {
            return loadedScripts.Keys.ToArray();
        }

        public string[] GetLoadedPaths()
        {
            return loadedFolders.ToArray();
        }
        
        public string[] GetScriptsInPath(string path) 
        {
            return scriptsInPath[path];
        }
        
        public string GetDebugScriptPath(string name) 
        {
            // Debug Scripts are disabled
            return null;
        }
    }
}
