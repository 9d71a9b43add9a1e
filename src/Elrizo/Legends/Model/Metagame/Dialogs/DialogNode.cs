using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;

namespace Elrizo.Legends.Model.Metagame.Dialogs
{
    /// <summary>
    /// One node of a dialog tree. A Dialog node is a line that is shown; its Response children are
    /// the choices offered under it, and its Dialog children follow it on continue. The Root node
    /// only holds the first lines; Custom nodes are turned into the other kinds by the loader.
    /// The text callbacks take the dialog and the node and may be null.
    /// </summary>
    public class DialogNode
    {
        public enum DialogNodeType
        {
            Root,
            Dialog,
            Response,
            Custom
        }

        public string id;
        public DialogNodeType type;

        public Func<Dialog, DialogNode, string> text;
        public Func<Dialog, DialogNode, string> mapText;
        public Func<Dialog, DialogNode, string> who;
        public Func<Dialog, DialogNode, string> narrator;
        public Func<Dialog, DialogNode, string> icon;
        public Func<Dialog, DialogNode, string> anim;

        /// <summary>
        /// A node whose condition is false is skipped; a response that is not enabled is still
        /// listed but cannot be chosen. Null means true for both.
        /// </summary>
        public Func<Dialog, DialogNode, bool> condition;
        public Func<Dialog, DialogNode, bool> enabled;

        public Action<Dialog, DialogNode> onEnter;
        public Action<Dialog, DialogNode> onChoose;
        public Action<Dialog, DialogNode> onAfter;

        /// <summary>
        /// Id of the node to go to after this one, instead of its children.
        /// </summary>
        public string jumpTo;

        /// <summary>
        /// True ends the dialog after this node.
        /// </summary>
        public bool exit;

        /// <summary>
        /// Id of a node whose children this node uses when it has none of its own.
        /// </summary>
        public string inheritFrom;

        public List<DialogNode> children = new List<DialogNode>();

        public Challenge challenge;

        /// <summary>
        /// Values that the node's callbacks keep between entering and choosing.
        /// </summary>
        public Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>
        /// The node's place in its dialog, e.g. "root:0:1" for the second child of the first line;
        /// set when the Dialog is built.
        /// </summary>
        public string flow;
    }
}
