/*
 * Collects quest and dialog pairs in a shared static list, then walks each dialog's node graph and
 * records one entry per narrator or text string that parses as a localization string.
 * ExtractDataForDialogs works only on pairs already added through AddDialog. While extracting, it
 * points the map manager's last quest status at each pair's quest and restores the saved quest at
 * the end. Exceptions are logged and skipped at two levels: per dialog, which leaves that pair's
 * extractedData unset, and per string, which drops only that entry.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using UnityEngine;
using static Elrizo.Localization.LocalizationFunctionsBase;

namespace Elrizo.Legends.Model.Metagame.Dialogs
{
	public class DialogFlowExtractor
	{
		[Serializable]
		public class DialogFlowData
		{
			public string key;
			public string type;
			public string flow;
			public string reference;
		}

		public class DialogFlowDataContainer
		{
			[SerializeField] public List<DialogFlowData> datas;
		}

		public class DialogFlowSourceData
		{
			public MapQuestDefinition quest;
			public Dialog dialog;
			public List<DialogFlowData> extractedData;
		}

		/// <summary>
		/// Static and shared, so entries added by every AddDialog call pile up here and are all
		/// processed by each ExtractDataForDialogs call.
		/// </summary>
		public static List<DialogFlowSourceData> dialogs = new List<DialogFlowSourceData>();

		public static void AddDialog(MapQuestDefinition mapQuestDefinition, Dialog dialog)
		{
			dialogs.Add(new DialogFlowSourceData()
			{
				quest = mapQuestDefinition,
				dialog = dialog
			});
		}

		public static void ExtractDataForDialogs()
		{
			// The current quest is saved so it can be put back after the loop, because each pass
			// below swaps in the quest of the dialog being read.
			MapQuestDefinition originalQuest = MetagameManager.instance.MapManager.LastQuestStatus.quest;

			foreach (var data in dialogs)
			{
				MetagameManager.instance.MapManager.LastQuestStatus.quest = data.quest;
				try
				{
					var list = new List<DialogFlowData>();
					Debug.Log("Dialog Flow - Quest:" + data.quest.id + " - Dialog:" + data.dialog.id);

					var dialog = data.dialog;

					var nodes = ExtractDialogNodes(dialog);
					foreach (var node in nodes)
					{
						ExtractText(list, data.quest, dialog, node, node.narrator);
						ExtractText(list, data.quest, dialog, node, node.text);
					}

					// The result is assigned only after every node succeeds, so a dialog whose
					// walk throws keeps its previous extractedData, which is null if it was never
					// extracted.
					data.extractedData = list;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			MetagameManager.instance.MapManager.LastQuestStatus.quest = originalQuest;
		}

		private static List<DialogNode> ExtractDialogNodes(Dialog dialog)
		{
			List<DialogNode> list = new List<DialogNode>();
			AddDialogNode(list, dialog.rootNode);
			return list;
		}

		private static void AddDialogNode(List<DialogNode> dialogNodes, DialogNode dialogNode)
		{
			// Depth-first pre-order walk that skips nodes already collected, so shared children
			// and cycles are visited once and cannot recurse forever; the check is a linear scan
			// of the list.
			if (dialogNodes.Contains(dialogNode))
			{
				return;
			}

			dialogNodes.Add(dialogNode);
			foreach (var child in dialogNode.children)
			{
				AddDialogNode(dialogNodes, child);
			}
		}

		private static void ExtractText(List<DialogFlowData> dialogFlowDatas, MapQuestDefinition quest, Dialog dialog, DialogNode dialogNode, Func<Dialog, DialogNode, string> stringProvider)
		{
			try
			{
				// A null provider or a null string yields no entry, and neither does a string that
				// ParseComplexString rejects.
				string narratorString = stringProvider?.Invoke(dialog, dialogNode);
				if (narratorString != null)
				{
					var complexString = ParseComplexString(narratorString);
					if (complexString != null)
					{
						// Keys starting with @auto@ in any case are replaced by the reference
						// string, so key @Auto@x with reference r1 becomes @AUTO@.r1, while other
						// keys are only lowercased, so Quest.Intro becomes quest.intro.
						string key = complexString.Value.key.ToLower().StartsWith("@auto@") ? "@AUTO@." + complexString.Value.referenceString : complexString.Value.key.ToLower();

						dialogFlowDatas.Add(new DialogFlowData()
						{
							key = key,
							reference = complexString.Value.referenceString,
							type = complexString.Value.stringContext,
							flow = dialogNode.flow
						});
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
