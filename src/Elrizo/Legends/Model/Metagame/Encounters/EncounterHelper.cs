using UnityEngine;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.View.Game.Core;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Game.Factories.Encounter2D;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Core.Encounter2D;
using MoonSharp.Interpreter;
using System.Collections.Generic;
using Elrizo.Core;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Abilities.LuaParser;
using Elrizo.Legends.Model.Game.Gameboard;
using Elrizo.Legends.Model.Game.Scripting;
using Elrizo.Legends.Model.Game.Voice;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Common.Geometry;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Core.Encounter2D.HelperFX;
using Elrizo.Legends.View.Game.Core.Encounter2D.Pathing;
using Elrizo.Legends.View.Game.Encounter2D.Managers;
using Elrizo.Legends.View.Game.FX;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.Model.Metagame.Encounters {
	public class EncounterHelper {

		public IScriptManager scriptManager;

		/// <summary>
		/// Types must be registered with MoonSharp before scripts can pass or receive them, so this
		/// must run before any encounter script is loaded.
		/// </summary>
		public void Init() {
			scriptManager.LoadScripts("Balance/EncounterDefinitions");

			//Register stuff to use in the Juice Scripting
			UserData.RegisterType<EncounterLogic>(InteropAccessMode.Default);
			UserData.RegisterType<Cinematic>(InteropAccessMode.Default);
			UserData.RegisterType<CinematicItem>(InteropAccessMode.Default);
			UserData.RegisterType<EncounterHelper>(InteropAccessMode.Default);
			UserData.RegisterType<CinematicHelper>(InteropAccessMode.Default);
			UserData.RegisterType<UnitGroup>(InteropAccessMode.Default);
			UserData.RegisterType<DG.Tweening.Ease>(InteropAccessMode.Default); //Easing
			UserData.RegisterType<UnitViewComponent>(InteropAccessMode.Default);
			UserData.RegisterType<CinematicIdsComponent>(InteropAccessMode.Default);
			UserData.RegisterType<Vector3>(InteropAccessMode.Default);
			UserData.RegisterType<Vector2>(InteropAccessMode.Default);
			UserData.RegisterType<Unit>(InteropAccessMode.Default);
			UserData.RegisterType<UnityEngine.GameObject>(InteropAccessMode.Default);
			UserData.RegisterType<UnityEngine.Transform>(InteropAccessMode.Default);
			UserData.RegisterType<View.Game.Adventure.ClickInteractiveComponent>(InteropAccessMode.Default);
			UserData.RegisterType<AbilityContext>(InteropAccessMode.Default);
			UserData.RegisterType<ExoSkeleton.ExoSkeletonData>(InteropAccessMode.Default);
			UserData.RegisterType<Elrizo.Battlechest.Common.Game.Gameboard.GameHexGridItemData>(InteropAccessMode.Default);
			UserData.RegisterType<Battlechest.Common.Hexes.HexGridItem<Battlechest.Common.Game.Gameboard.GameHexGridItemData>>(InteropAccessMode.Default);
			UserData.RegisterType<FXMegaController>(InteropAccessMode.Default);
			UserData.RegisterType<FXMegaComponent>(InteropAccessMode.Default);

			// These register conversions so Lua functions can be passed where C# expects delegates
			// of these exact signatures.
			ScriptHelper.RegisterSimpleFunc<Color>();
			ScriptHelper.RegisterSimpleFunc<UnitViewComponent>();
			ScriptHelper.RegisterSimpleFunc<Vector3>();
			ScriptHelper.RegisterSimpleFunc<bool>();
			ScriptHelper.RegisterSimpleFunc<float>();
			ScriptHelper.RegisterSimpleFunc<Unit>();
			ScriptHelper.RegisterSimpleFunc<List<Unit>>();
			ScriptHelper.RegisterSimpleFunc<List<Vector3>>();
			ScriptHelper.RegisterSimpleFunc<string>();
			ScriptHelper.RegisterSimpleFunc<List<UnitViewComponent>>();
			ScriptHelper.RegisterSimpleFunc<List<string>>();
			ScriptHelper.RegisterSimpleFunc<List<UnityEngine.GameObject>>();
			ScriptHelper.RegisterSimpleFunc<UnityEngine.GameObject>();
			ScriptHelper.RegisterSimpleAction();
			ScriptHelper.RegisterSimpleAction<UnityEngine.GameObject>();
			ScriptHelper.RegisterSimpleFunc<Cinematic>();
			ScriptHelper.RegisterSimpleAction<AbilityContext>();
			ScriptHelper.RegisterSimpleAction<UnitViewComponent>();
			

			ScriptHelper.RegisterSimpleFunc<Dictionary<string, System.Action<AbilityContext>>>();
			ScriptHelper.RegisterDictionary<string, System.Func<AbilityContext>>();
			UserData.RegisterType<AbilitiesLuaHelper>(InteropAccessMode.Default);
			// Runs after AbilitiesLuaHelper is registered, which keeps it in line with the rule
			// that a type is registered before use.
			AbilitiesLuaHelper.Init();
		}

		/// <summary>
		/// Falls back to missingName when the requested script does not exist. Localization still
		/// uses the requested name, so text lookups keep their intended key.
		/// </summary>
		public EncounterLogic LoadEncounterLogic(string name, string missingName) {
            try {
                Script script = CreateScript();

                string path = name;
                if (!scriptManager.ScriptExists(name)) {
                    path = missingName;
                }

                //adding loc function here rather than right after creating because this is a thing that is very likely to get overwritten
                SetupLocalizationFunctions(script, name);
				
                // The chunk must return an object convertible to EncounterLogic, normally made
                // through encounterHelper.CreateEncounterLogic.
                DynValue encounterLogic = script.DoFile(path, null, scriptManager.GetDebugScriptPath(path));
                return encounterLogic.ToObject<EncounterLogic>();
            } catch (ScriptRuntimeException ex) {
                // The decorated message carries the Lua source location; the exception is then
                // rethrown to the caller.
                Debug.LogErrorFormat("Lua Exception: {0}",ex.DecoratedMessage);
                throw ex;
            }
			
		}

		/// <summary>
		/// Each call gives a fresh script with its own helper instances, so globals set in one
		/// encounter do not leak into another.
		/// </summary>
		public Script CreateScript() {
			Script script = ScriptManager.CreateScript();
            scriptManager.DebuggerAttachToScript(script, "encounterScripts");

            var encounterHelperLuaObject = new EncounterHelperLua();
			script.Globals["encounterHelper"] = encounterHelperLuaObject;

			var cinematicHelper = new CinematicHelper();
			script.Globals["cinematicHelper"] = cinematicHelper;

			script.Globals["UnitGroup"] = UserData.CreateStatic<UnitGroup>();
			script.Globals["Ease"] = UserData.CreateStatic<DG.Tweening.Ease>();
            AbilitiesLuaHelper abilitiesLuaHelperObject = new AbilitiesLuaHelper();
            script.Globals["abilitiesHelper"] = abilitiesLuaHelperObject;

            script.Globals["Color"] = UserData.CreateStatic<UnityEngine.Color>();

			return script;
		}

		private void SetupLocalizationFunctions(Script script, string name) {
            Localization.LocalizationFunctionsCombat locFunctions = new Localization.LocalizationFunctionsCombat(name);
            // Exposed to Lua as __C(int, string), bound to the name of this encounter.
            script.Globals["__C"] = (System.Func<int, string, string>) locFunctions.__C; // combat only text
        }

		public class EncounterHelperLua {

            public EncounterLogic CreateEncounterLogic() {
                return new EncounterLogic();
			}
        }
    }
}
