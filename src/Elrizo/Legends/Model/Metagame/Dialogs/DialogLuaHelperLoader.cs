/*
 * Builds dialog trees from Lua dialog scripts run through MoonSharp. Init loads the dialog
 * definition scripts and registers the types and delegate shapes that scripts exchange with C#.
 * LoadDialogs then runs one set's script in a fresh interpreter and exposes a Helper as the
 * "dialogs" global. The Helper's CreateDialog calls turn nested Lua tables into DialogNode trees.
 * Custom nodes get their callbacks wrapped, so that challenge objects, dice throwing, reward
 * execution and map events happen around the script's own callbacks. Parse errors are wrapped
 * again at each tree level with a colon-separated breadcrumb of child indexes, and the whole chain
 * of messages is logged before the error is rethrown.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using MoonSharp.Interpreter;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Dialogs {
    /// <summary>
    /// Init should run before LoadDialogs, so that the types scripts receive are registered, and
    /// scriptManager must be assigned before either call.
    /// </summary>
    public class DialogLuaHelperLoader : IDialogHelperLoader {
        /// <summary>
        /// Provides script loading, existence checks, the debugger hookup and debug paths; nothing
        /// here assigns it, so it has to be set from outside before Init.
        /// </summary>
        public IScriptManager scriptManager;
        public void Init() {
            scriptManager.LoadScripts("Balance/DialogDefinitions");

            // Registration lets scripts use members of these types when they receive them as
            // userdata; DialogNodeType is also exposed below as the DialogType global.
            UserData.RegisterType<Helper>(InteropAccessMode.Default);
            UserData.RegisterType<Dialog>(InteropAccessMode.Default);
            UserData.RegisterType<DialogNode.DialogNodeType>(InteropAccessMode.Default);
            UserData.RegisterType<DiceChallenge>(InteropAccessMode.Default);
            UserData.RegisterType<ResultProvider>(InteropAccessMode.Default);

            // The type arguments match delegate shapes that TableValue later converts Lua
            // functions into, such as the dice requirements function and the rewards and
            // rewardsParams callbacks.
            ScriptHelper.RegisterSimpleFunc<Dialog, bool>();
            ScriptHelper.RegisterSimpleFunc<Dialog, string>();
            ScriptHelper.RegisterSimpleAction<Dialog>();
            ScriptHelper.RegisterSimpleFunc<string, bool>();
            ScriptHelper.RegisterSimpleFunc<Func<string, bool>, bool>();
            ScriptHelper.RegisterSimpleFunc<Dialog, DialogNode, ResultProvider>();
            ScriptHelper.RegisterSimpleFunc<Dialog, DialogNode, Dictionary<string, object>>();
        }
        
        public List<Dialog> LoadDialogs(string setId) {
            try {
                // A set without a script yields an empty list rather than an error.
                if (!scriptManager.ScriptExists(setId)) {
                    return new List<Dialog>();
                }
                // Each call gets its own script, so globals set while loading one dialog set do
                // not carry over into another.
                var script = ScriptManager.CreateScript();
                scriptManager.DebuggerAttachToScript(script, "dialogScripts");
                var helper = new Helper();
                script.Globals["dialogs"] = helper;
                var cinematicHelper = new CinematicHelper();
                script.Globals["cinematicHelper"] = cinematicHelper;
                script.Globals["UnitGroup"] = UserData.CreateStatic<UnitGroup>();
                script.Globals["DialogType"] = UserData.CreateStatic<DialogNode.DialogNodeType>();
                // The script's return value must convert to List<Dialog>; the Dialog objects come
                // from the script's calls to CreateDialog on the dialogs global.
                var value = script.DoFile(setId,null,scriptManager.GetDebugScriptPath(setId));
                return value.ToObject<List<Dialog>>();
            } catch (ScriptRuntimeException e) {
                Debug.LogErrorFormat("Lua Exception: {0}", e.DecoratedMessage);
                throw e;
            }
        }

        /// <summary>
        /// Instance handed to scripts as the dialogs global; its public methods are what scripts
        /// call, while the private ones do the table parsing.
        /// </summary>
        public class Helper {
            /// <summary>
            /// Overload for dialogs without a start action.
            /// </summary>
            public Dialog CreateDialog(string id, Table table) {
                return CreateDialog(id, null, table);
            }
            
            /// <summary>
            /// The table is a list of top-level nodes, and each one becomes a child of a synthetic
            /// Root node with id "root".
            /// </summary>
            public Dialog CreateDialog(string id, Action<Dialog> startAction, Table table) {
                try {
                    DialogNode rootNode = new DialogNode();
                    rootNode.type = DialogNode.DialogNodeType.Root;
                    rootNode.id = "root";
                    rootNode.children = new List<DialogNode>();
                    // Children are numbered in the order table.Values yields them, so the second
                    // top-level node gets breadcrumb root:1 and its first child gets root:1:0.
                    var idx = 0;
                    foreach (var value in table.Values) {
                        rootNode.children.Add(CreateNode(value.Table,"root:"+idx));
                        idx++;
                    }
                    return new Dialog(id,rootNode) {startAction = startAction};
                } catch (Exception e) {
                    var errorMessages = new StringBuilder();
                    for (var ex = e; ex != null; ex = ex.InnerException) {
                        errorMessages.AppendLine(ex.Message);
                    }
                    Debug.LogErrorFormat("Error while loading dialog \n{0}",errorMessages.ToString());
                    throw e;
                }
            }

            private DialogNode CreateNode(Table table,string breadcrumb) {
                try {
                    DialogNode node = new DialogNode();
	                // The type is read first because it decides which parser fills in the rest of
	                // the node.
	                node.type = TableValue<DialogNode.DialogNodeType>(table, "type");
	                if (node.type == DialogNode.DialogNodeType.Custom) {
		                return CreateCustomNode(node, table, breadcrumb);
	                }
                    ParseDefaultNode(node, table, breadcrumb);
	                return node;
                } catch (Exception ex) {
                    throw new DialogParseException("Error loading dialog node: " + breadcrumb, breadcrumb, ex);
                }
            }

            /// <summary>
            /// Missing keys leave strings and callbacks null, exit falls back to false and
            /// inheritFrom to null. Each child entry must itself be a table; otherwise parsing
            /// stops with this node's breadcrumb.
            /// </summary>
            private void ParseDefaultNode(DialogNode node, Table table, String breadcrumb) {
                node.id = TableValue<string>(table, "id");
                node.text = TableValue<Func<Dialog, DialogNode, string>>(table, "text");
                node.mapText = TableValue<Func<Dialog, DialogNode, string>>(table, "mapText");
                node.who = TableValue<Func<Dialog, DialogNode, string>>(table, "who");
                node.narrator = TableValue<Func<Dialog, DialogNode, string>>(table, "narrator");
                node.icon = TableValue<Func<Dialog, DialogNode, string>>(table, "icon");
                node.condition = TableValue<Func<Dialog, DialogNode, bool>>(table, "condition");
                node.enabled = TableValue<Func<Dialog, DialogNode, bool>>(table, "enabled");
                node.onChoose = TableValue<Action<Dialog, DialogNode>>(table, "onChoose");
                node.jumpTo = TableValue<string>(table, "jumpTo");
                node.onEnter = TableValue<Action<Dialog, DialogNode>>(table, "onEnter");
                node.onAfter = TableValue<Action<Dialog, DialogNode>>(table, "onAfter");
                node.anim = TableValue<Func<Dialog, DialogNode, string>>(table, "anim");
                node.exit = TableValue<bool>(table, "exit", false);
                node.inheritFrom = TableValue<string>(table, "inheritFrom", null);

                var children = TableValue<Table>(table, "children", null);
                node.children = new List<DialogNode>();
                if (children != null) {
                    var idx = 0;
                    foreach (var child in children.Values) {
                        if (child.Table == null) {
                            throw new DialogParseException("Error parsing childrens in node " + breadcrumb,breadcrumb);
                        }
                        node.children.Add(CreateNode(child.Table,breadcrumb+":"+idx));
                        idx++;
                    }
                }
            }

	        /// <summary>
	        /// Custom nodes need a subtype string. It selects one of four builders, and any other
	        /// value fails with the subtype named in the message.
	        /// </summary>
	        private DialogNode CreateCustomNode(DialogNode node, Table table, string breadcrumb) {
		        string subType = TableValue<string>(table, "subtype");
		        if (subType == null) {
			        throw new DialogParseException("Error getting subtype in custom node: " + breadcrumb,breadcrumb);
		        }
		        switch (subType) {
			        case "diceChallenge" : {
				        return CreateDiceChallengeNode(node, table, breadcrumb);
			        }
			        case "rewards" : {
				        return CreateRewardDialog(node, table, breadcrumb);
			        }
			        case "item" : {
				        return CreateRequiredItemDialog(node, table, breadcrumb);
			        }
			        case "loot" : {
				        return CreateRequiredLootDialog(node, table, breadcrumb);
			        }
		        }
		        throw new DialogParseException("Error getting unknown subtype: " + subType + " in custom node: "+breadcrumb,breadcrumb);
	        }
	        
	        
	        /// <summary>
	        /// Builds a two-step chain: this Response node offers the challenge, and its only
	        /// child, node2, throws the dice and reports the outcome. The table's jumpTo, onAfter
	        /// and children go to node2, not to this node.
	        /// </summary>
	        public DialogNode CreateDiceChallengeNode(DialogNode node, Table table, string breadcrumb) {
		        node.type = DialogNode.DialogNodeType.Response;
		        node.id = TableValue<string>(table, "id");
		        node.text = TableValue<Func<Dialog,DialogNode,string>>(table, "text");
		        node.who = (dialog, dialogNode) => "mapCinematicId";
		        node.condition = TableValue<Func<Dialog,DialogNode,bool>>(table, "condition");
		        var customOnChoose = TableValue<Action<Dialog, DialogNode>>(table, "onChoose");
		        var customOnEnter = TableValue<Action<Dialog, DialogNode>>(table, "onEnter");
		        var customOnEnabled = TableValue<Func<Dialog, DialogNode, bool>>(table, "enabled");
		        // challengeTable is null when the key is missing; the reads below then fail and
		        // surface as a parse error keyed by requirements.
		        var challengeTable = TableValue<Table>(table, "challenge");
		        var requirementsFunc = TableValue<Func<Func<string,bool>,bool>>(challengeTable, "requirements");
		        // Success faces of each kind of die; the heroes' stats say how many dice they throw.
		        var regularSides = TableValue<int>(challengeTable, "regularSides");
		        var gloriousSides = TableValue<int>(challengeTable, "gloriousSides");
		        var doomSides = TableValue<int>(challengeTable, "doomSides");
		        // A new DiceChallenge is built on every entry, so each visit starts from fresh
		        // state, and the script's onEnter sees a challenge on which PreCalc has already
		        // run.
		        node.onEnter = (dialog, dialogNode) => {
			        DiceChallenge challenge = new DiceChallenge() {
				        requirementFunc = requirementsFunc,
				        regularSides = regularSides,
				        gloriousSides = gloriousSides,
				        doomSides = doomSides,
			        };
			        dialogNode.challenge = challenge;
			        challenge.PreCalc();
			        if (customOnEnter != null) {
				        customOnEnter(dialog, dialogNode);
			        }
		        };
		        // Copying the node's challenge onto the dialog is what lets node2, which reads
		        // dialog.challenge, find it.
		        node.onChoose = (dialog, dialogNode) => {
			        dialog.challenge = dialogNode.challenge;
			        if (customOnChoose != null) {
				        customOnChoose(dialog, dialogNode);
			        }	
		        };
		        // The cast expects onEnter to have already stored a DiceChallenge on this node.
		        // The option is disabled when no hero contributes, and otherwise defers to the
		        // script's enabled callback if there is one.
		        node.enabled = (dialog,dialogNode) => !((DiceChallenge) dialogNode.challenge).heroesContributing.IsEmpty() &&
                                                (customOnEnabled == null || customOnEnabled(dialog, dialogNode));
		        var node2 = new DialogNode();
		        node2.type = DialogNode.DialogNodeType.Dialog;
		        // Calc is handed to the spawner as a callback rather than called here, so the
		        // results are filled in by the spawner's call.
		        node2.onEnter = (dialog, dialogNode) => {
			        var challenge = (DiceChallenge) dialog.challenge;
			        MonoSingleton<DiceSpawner>.Instance.SpawnAndThrowDices(challenge, () => {
				        challenge.Calc();
			        });
		        };
		        node2.text =  (dialog, dialogNode) => {
			        return LocalizationManager.instance.LocalizeString("DICE_CHALLENGE_TEXT");
		        };
		        node2.who = (dialog, dialogNode) => "mapCinematicId";
		        var onAfterCustom = TableValue<Action<Dialog, DialogNode>>(table, "onAfter");
		        // Map handlers receive the count of successful dice and whether Result equals
		        // "success"; for example, three dice with two successes report numberOfSuccess 2.
		        // The dice are cleared before the script's onAfter runs.
		        node2.onAfter =  (dialog, dialogNode) => {
			        var challenge = (DiceChallenge) dialog.challenge;
			        AbilityContext context = new AbilityContext();
			        context.SetObject("numberOfSuccess", challenge.diceResults.Count(diceResult => diceResult.success));
			        context.SetObject("challengeSuccess", challenge.Result == "success");
			        MetagameManager.instance.MapManager.DispatchEventToAllHandlers("diceChallengeCompleted", context);
			        MonoSingleton<DiceSpawner>.Instance.ClearDicesFromBillboard();
			        if (onAfterCustom != null) {
				        onAfterCustom(dialog, dialogNode);
			        }
		        };
		        node2.jumpTo = TableValue<string>(table, "jumpTo");
		        var children = TableValue<Table>(table, "children", null);
		        node2.children = new List<DialogNode>();
		        if (children != null) {
			        var idx = 0;
			        foreach (var child in children.Values) {
				        if (child.Table == null) {
					        throw new DialogParseException("Error parsing childrens in node " + breadcrumb,breadcrumb);
				        }
				        node2.children.Add(CreateNode(child.Table,breadcrumb+":"+idx));
				        idx++;
			        }
		        }
		        // Whatever children this node had is replaced, leaving node2 as its only child.
		        node.children = new List<DialogNode>() {node2};
		        return node;
	        }
	        
	        /// <summary>
	        /// Reward node of type Dialog: on entry, the script's rewards callback supplies a
	        /// ResultProvider whose results are held on the dialog, and on leaving, those results
	        /// are executed.
	        /// </summary>
	        public DialogNode CreateRewardDialog(DialogNode node, Table table, string breadcrumb) {
		        node.type = DialogNode.DialogNodeType.Dialog;
		        node.id = TableValue<string>(table, "id");
		        node.text = TableValue<Func<Dialog,DialogNode,string>>(table, "text");
		        node.who = (dialog,dialogNode) => "mapCinematicId";
		        node.condition = TableValue<Func<Dialog,DialogNode,bool>>(table, "condition");
		        node.exit = TableValue<bool>(table, "exit", false);
		        node.jumpTo = TableValue<string>(table, "jumpTo");
		        node.enabled = TableValue<Func<Dialog, DialogNode, bool>>(table, "enabled");
		        node.onChoose = TableValue<Action<Dialog, DialogNode>>(table, "onChoose");
		        var customOnAfter = TableValue<Action<Dialog, DialogNode>>(table, "onAfter");
		        var customOnEnter = TableValue<Action<Dialog, DialogNode>>(table, "onEnter");
		        var rewardsFunc = TableValue<Func<Dialog, DialogNode, ResultProvider>>(table, "rewards");
		        var rewardsParamsFunc = TableValue<Func<Dialog, DialogNode, Dictionary<String, object>>>(table, "rewardsParams");
		        // Without rewardsParams, the provider gets an empty parameter dictionary.
		        if (rewardsParamsFunc == null) {
			        rewardsParamsFunc = (dialog, dialogNode) => new Dictionary<string, object>();
		        }
		        node.onEnter = (dialog, dialogNode) => {
			        ResultProvider provider = rewardsFunc(dialog, dialogNode);
			        Dictionary<string, object> parameters = rewardsParamsFunc(dialog, dialogNode);
			        List<Result> results = provider.Get(parameters);
			        // The results are computed once on entry and kept on dialog.challenge, so
			        // onAfter executes this same list rather than asking the provider again.
			        dialog.challenge = new RewardChallengeProxy() { results = results };
			        if (customOnEnter != null) {
				        customOnEnter(dialog, dialogNode);
			        }
		        };
		        node.onAfter = (dialog, dialogNode) => {
			        // Results run before the script's onAfter, and dialog.challenge is cleared
			        // only afterwards, so the script's onAfter can still read the proxy.
			        foreach (var result in (dialog.challenge as RewardChallengeProxy).results) {
				        result.Execute();
			        }
			        if (customOnAfter != null) {
				        customOnAfter(dialog, dialogNode);
			        }

			        dialog.challenge = null;
		        };
		        // This replaces the text read from the table, so a reward node always shows empty
		        // text.
		        node.text = (dialog, dialogNode) => "";
		        var children = TableValue<Table>(table, "children", null);
		        node.children = new List<DialogNode>();
		        if (children != null) {
			        var idx = 0;
			        foreach (var child in children.Values) {
				        if (child.Table == null) {
					        throw new DialogParseException("Error parsing childrens in node " + breadcrumb,breadcrumb);
				        }
				        node.children.Add(CreateNode(child.Table,breadcrumb+":"+idx));
				        idx++;
			        }
		        }
		        return node;
	        }
	        
	        
	        /// <summary>
	        /// Starts from a normally parsed node, then wraps its onEnter, enabled and onChoose,
	        /// keeping the script's versions as the inner calls.
	        /// </summary>
	        public DialogNode CreateRequiredItemDialog(DialogNode node, Table table, string breadcrumb) {
		        ParseDefaultNode(node, table,breadcrumb);
		        node.type = DialogNode.DialogNodeType.Response;
		        // The item function takes no arguments and is called again on every entry, so its
		        // answer can differ between visits.
		        var itemFunc = table.TableValue<Func<string>>("item");
		        var customOnEnter = node.onEnter;
		        node.onEnter = (dialog, dialogNode) => {
			        var item = itemFunc();
			        dialogNode.data["item"] = item;
			        dialogNode.challenge = new RequiredItemChallenge() {itemId = item};
			        if (customOnEnter != null) {
				        customOnEnter(dialog,dialogNode);
			        }
		        };
		        var customEnabled = node.enabled;
		        // Reads the item that onEnter stored, so it relies on onEnter having run for this
		        // node. The option needs the item in the inventory and, if the script gave one,
		        // its own enabled check to pass.
		        node.enabled = (dialog, dialogNode) => {
			        string item = (string) dialogNode.data["item"];
			        return MetagameManager.instance.InventoryManager.HasItemInInventory(item) && (customEnabled == null || customEnabled(dialog, dialogNode));
		        };
		        var customOnChoose = node.onChoose;
		        // The usedItemInChallenge event is dispatched before the script's onChoose runs.
		        node.onChoose = (dialog,dialogNode) => {
			        AbilityContext context = new AbilityContext();
			        string itemId = (string) dialogNode.data["item"];
			        context.SetObject("itemId",itemId);
			        MetagameManager.instance.MapManager.DispatchEventToAllHandlers("usedItemInChallenge",context);
			        customOnChoose?.Invoke(dialog,dialogNode);
		        };
		        return node;
	        }


	        /// <summary>
	        /// Same wrapping as the item node, but the requirement is an amount of guild loot and
	        /// onChoose is left as the script gave it.
	        /// </summary>
	        public DialogNode CreateRequiredLootDialog(DialogNode node,Table table, string breadcrumb) {
		        ParseDefaultNode(node, table,breadcrumb);
		        node.type = DialogNode.DialogNodeType.Response;
		        var amountFunc = table.TableValue<Func<int>>("amount");
		        var customOnEnter = node.onEnter;
		        node.onEnter = (dialog, dialogNode) => {
			        var amount = amountFunc();
			        // The amount is stored on the node built here, which the closure captures,
			        // rather than on the dialogNode argument.
			        node.data["loot"] = amount;
			        dialogNode.challenge = new RequiredLootChallenge(){amount = amount};
			        if (customOnEnter != null) {
				        customOnEnter(dialog,dialogNode);
			        }
		        };
		        var customEnabled = node.enabled;
		        // Enabled when the guild's loot is at least the amount: with an amount of 50, loot
		        // of 50 passes and loot of 49 does not.
		        node.enabled = (dialog, dialogNode) => {
			        int amount = (int) node.data["loot"];
			        return MetagameManager.instance.GuildManager.GetLoot() >= amount && (customEnabled == null || customEnabled(dialog, dialogNode));
		        };
		        return node;
	        }

	        
	        /// <summary>
	        /// A nil entry yields default(T): null for strings, tables and callbacks, false for
	        /// bool and 0 for int. Conversion failures are rethrown as DialogParseException
	        /// carrying the key.
	        /// </summary>
	        T TableValue<T>(Table table, string key) {
		        T value = default(T);
                try {
                    var dynValue = table.Get(key);
                    if (dynValue.Type == DataType.Nil) return default(T);
                    value = dynValue.ToObject<T>();
                } catch (Exception e) {
                    throw new DialogParseException("Error getting table value " + key, key, e);
                }

                return value;
	        }
	        
	        /// <summary>
	        /// Same as the overload above, except that a nil entry yields defaultValue instead of
	        /// default(T).
	        /// </summary>
	        T TableValue<T>(Table table, string key,T defaultValue) {
                try {
                    var dynValue = table.Get(key);
                    if (dynValue.Type == DataType.Nil) return defaultValue;
                    return dynValue.ToObject<T>();
                } catch (Exception e) {
                    throw new DialogParseException("Error getting table value " + key, key, e);
                }
	        }

            /// <summary>
            /// Scripts reach these flag helpers through the dialogs global, passing the Dialog
            /// their callbacks received. SetFlag and RemoveFlag return whatever Add and Remove on
            /// dialog.flags report.
            /// </summary>
            public bool HasFlag(Dialog dialog,string flagKey) {
                return dialog.flags.Contains(flagKey);
            }

            public bool SetFlag(Dialog dialog, string flagKey) {
                return dialog.flags.Add(flagKey);
            }

            public bool RemoveFlag(Dialog dialog, string flagKey) {
                return dialog.flags.Remove(flagKey);
            }

            /// <summary>
            /// data holds the breadcrumb of the failing node or the key that could not be read,
            /// alongside the message.
            /// </summary>
            private class DialogParseException : Exception {
                public string data;
                public DialogParseException(string message, string data) : this(message, data, null) {
                    this.data = data;
                }
                public DialogParseException(string message, string data, Exception innerException) : base(message, innerException) {
                    this.data = data;
                }
            }
        }
    }
}
