/*
 * Holds one MoonSharp Script and runs Lua source strings in it, so successive Run calls share the
 * same globals.
 */
using MoonSharp.Interpreter;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Scripts
{
    public class ScriptRunner
    {
        private Script script;
        public ScriptRunner(Script script)
        {
            this.script = script;
        }

        public void Run(string code)
        {
            this.script.DoString(code);
        }

        public Script Script
        {
            get { return script; }
        }
    }
}
