/*
 * Exposes map logic to MoonSharp Lua scripts. Init registers the types scripts need, and Handler
 * lets a script turn a function into a MapEventHandler with a priority.
 */
using System;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Scripts;
using MoonSharp.Interpreter;

namespace Elrizo.Legends.Model.Metagame.Map.Logic {
    public class MapLogicHelper {
        /// <summary>
        /// Adapts a delegate that takes an AbilityContext to the MapEventHandler contract; Execute
        /// simply invokes it.
        /// </summary>
        private class LuaMapEventHandler:MapEventHandler {
            private Action<AbilityContext> action;
            
            public LuaMapEventHandler(int priority, Action<AbilityContext> action) {
                this.priority = priority;
                this.action = action;
            }

            public override void Execute(AbilityContext context) {
                action(context);
            }
        }

        /// <summary>
        /// MoonSharpHidden keeps Init out of script reach. It must run before scripts use these
        /// types, since MoonSharp exposes only registered user data types.
        /// </summary>
        [MoonSharpHidden]
        public static void Init() {
            UserData.RegisterType<MapLogicHelper>(InteropAccessMode.Default);            
            UserData.RegisterType<LuaMapEventHandler>(InteropAccessMode.Default);
            UserData.RegisterType<MapEventHandler>(InteropAccessMode.Default);
            UserData.RegisterType<AbilityContext>(InteropAccessMode.Default);
            UserData.RegisterType<Stats>(InteropAccessMode.Default);
            
            ScriptHelper.RegisterSimpleAction<AbilityContext>();
        }
        
        public MapEventHandler Handler(int priority, Action<AbilityContext> handlerFunc) {
            return new LuaMapEventHandler(priority, handlerFunc);
        }
    }
}
