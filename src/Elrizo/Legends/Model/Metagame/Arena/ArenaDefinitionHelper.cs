/*
 * Serves arena combat id lists and definitions either from a JSON resource or from the editor
 * loaders, depending on READ_FROM_JSON. The JSON path parses the ArenaDefinitions text asset into
 * a static cache. Each public entry point fills that cache before querying it.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Arena
{
	public class ArenaDefinitionHelper
	{
		public const string LEVEL_SAVES_FOLDER_ROOT = "Assets/_LevelEditorStuff/Saves/_WIP/Roguelike/Arena/";
		public const string LEVEL_SAVES_COMBAT_FOLDER = "Assets/_LevelEditorStuff/Saves/_WIP/Roguelike/Arena/Dev/";

		public const string ARENA_DEFINITIONS_JSON_FILENAME = "ArenaDefinitions";

		public static readonly List<string> Categories = new List<string>() {"Combats", "Dev", "WIP"};

		/// <summary>
		/// True in built players and false in the editor; because it is a mutable static, it can be
		/// changed at runtime to force either path.
		/// </summary>
		public static bool READ_FROM_JSON = !Application.isEditor;

		private static ArenaDefinitionInfos infos;
		
		public static List<string> LoadCombatCandidates(string category = "Combats")
		{
			if (READ_FROM_JSON)
			{
				LoadInfosJson();
				return LoadCombatCandidatesFromJson(category);
			}
			else
			{
				return LoadCombatCandidatesFromEditor(category);
			}
		}

		public static ArenaDefinitionInfo LoadData(string combatId)
		{
			if (READ_FROM_JSON)
			{
				LoadInfosJson();
				return LoadDataFromJson(combatId);
			}
			else
			{
				return LoadDataFromEditor(combatId);
			}
		}

		public static void LoadInfosJson()
		{
			// After the first parse, the cache is reused for the rest of the session.
			if (infos != null)
			{
				return;
			}

			// Comments are stripped from the text before JsonUtility parses it.
			infos = JsonUtility.FromJson<ArenaDefinitionInfos>(Util.StripComments(ResourcesWrapper.Load<TextAsset>(ARENA_DEFINITIONS_JSON_FILENAME).text));
		}

		private static List<string> LoadCombatCandidatesFromJson(string category)
		{
			var list = infos.infos;
			// A null category returns every combat id; otherwise only definitions whose category
			// matches exactly are returned.
			if (category != null)
			{
				list = list.Where(info => info.category == category).ToList();
			}

			return list.Select(info => info.combatId).ToList();
		}

		private static ArenaDefinitionInfo LoadDataFromJson(string combatId)
		{
			// Returns null when no definition has the given id.
			return infos.infos.FirstOrDefault(info => info.combatId == combatId);
		}

		#region Editor Methods

		public static ArenaDefinitionInfo LoadDataFromEditor(string combatId)
		{
			return null;
		}

		public static List<string> LoadCombatCandidatesFromEditor(string category)
		{
			return null;
		}

		#endregion Editor Methods
	}
}
