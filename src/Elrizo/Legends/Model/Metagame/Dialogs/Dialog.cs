using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Localization;

namespace Elrizo.Legends.Model.Metagame.Dialogs
{
    /// <summary>
    /// A running dialog: a tree of DialogNodes walked one shown line at a time. Start enters the
    /// first line; the view then calls HandleContinue for a line without responses or
    /// HandleReply with the index of a chosen response, and reads info after each step until
    /// Exit is true.
    /// </summary>
    public class Dialog
    {
        public string id;
        public DialogNode rootNode;
        public Action<Dialog> startAction;

        /// <summary>
        /// Flags the scripts set while the dialog runs; Start clears them.
        /// </summary>
        public HashSet<string> flags = new HashSet<string>();

        /// <summary>
        /// The challenge that the dialog is resolving, set by the nodes' callbacks.
        /// </summary>
        public Challenge challenge;

        public DialogDisplayInfo info = new DialogDisplayInfo();

        private DialogNode currentNode;
        private List<DialogNode> currentResponses = new List<DialogNode>();
        private bool exit;

        public Dialog(string id, DialogNode rootNode)
        {
            this.id = id;
            this.rootNode = rootNode;
            SetFlow(rootNode, rootNode.id);
        }

        public bool Exit => exit;

        public void Start()
        {
            flags.Clear();
            challenge = null;
            exit = false;
            currentNode = null;
            startAction?.Invoke(this);
            GoToNextOf(rootNode);
        }

        /// <summary>
        /// Leaves the current line and goes on to the line that follows it.
        /// </summary>
        public void HandleContinue()
        {
            if (exit || currentNode == null)
            {
                return;
            }

            var node = currentNode;
            node.onAfter?.Invoke(this, node);
            if (node.exit)
            {
                Finish();
                return;
            }

            GoToNextOf(node);
        }

        /// <summary>
        /// Chooses a response of the current line; a response that is not enabled is chosen too,
        /// as the view only offers it when forced.
        /// </summary>
        public void HandleReply(int responseIndex)
        {
            if (exit || currentNode == null)
            {
                return;
            }

            var response = currentResponses[responseIndex];
            response.onChoose?.Invoke(this, response);
            currentNode.onAfter?.Invoke(this, currentNode);
            response.onAfter?.Invoke(this, response);
            if (response.exit)
            {
                Finish();
                return;
            }

            GoToNextOf(response);
        }

        /// <summary>
        /// The line after a node: the node named by jumpTo, else the first child line whose
        /// condition holds; without one the dialog ends.
        /// </summary>
        private void GoToNextOf(DialogNode node)
        {
            DialogNode next;
            if (!string.IsNullOrEmpty(node.jumpTo))
            {
                next = FindNode(rootNode, node.jumpTo);
                if (next == null)
                {
                    throw new Exception($"Dialog {id}: node {node.jumpTo} not found");
                }
            }
            else
            {
                next = ChildrenOf(node).FirstOrDefault(child => child.type == DialogNode.DialogNodeType.Dialog && IsAvailable(child));
            }

            if (next == null)
            {
                Finish();
                return;
            }

            Enter(next);
        }

        private void Enter(DialogNode node)
        {
            currentNode = node;
            node.onEnter?.Invoke(this, node);

            currentResponses = new List<DialogNode>();
            foreach (var child in ChildrenOf(node).Where(child => child.type == DialogNode.DialogNodeType.Response))
            {
                if (!IsAvailable(child))
                {
                    continue;
                }
                child.onEnter?.Invoke(this, child);
                currentResponses.Add(child);
            }

            // Texts made with __D and its kin are shown in the current language.
            string Localized(Func<Dialog, DialogNode, string> text, DialogNode textNode)
            {
                var value = text?.Invoke(this, textNode);
                return value == null ? null : LocalizationFunctionsBase.CleanLocalizedString(value, "D");
            }

            info = new DialogDisplayInfo
            {
                mainText = Localized(node.text, node),
                mainWhoId = node.who?.Invoke(this, node),
                narrator = Localized(node.narrator, node),
                mapText = Localized(node.mapText, node),
                icon = node.icon?.Invoke(this, node),
                anim = node.anim?.Invoke(this, node),
                responses = currentResponses.Select(response => new DialogDisplayInfoResponse
                {
                    text = Localized(response.text, response),
                    whoId = response.who?.Invoke(this, response),
                    enabled = response.enabled == null || response.enabled(this, response),
                    challenge = response.challenge,
                }).ToList(),
            };
        }

        private void Finish()
        {
            exit = true;
            currentNode = null;
            currentResponses = new List<DialogNode>();
        }

        private bool IsAvailable(DialogNode node)
        {
            return node.condition == null || node.condition(this, node);
        }

        private List<DialogNode> ChildrenOf(DialogNode node)
        {
            if (node.children.Count == 0 && node.inheritFrom != null)
            {
                var parent = FindNode(rootNode, node.inheritFrom);
                if (parent != null)
                {
                    return parent.children;
                }
            }
            return node.children;
        }

        private static DialogNode FindNode(DialogNode node, string nodeId)
        {
            if (node.id == nodeId)
            {
                return node;
            }
            foreach (var child in node.children)
            {
                var found = FindNode(child, nodeId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void SetFlow(DialogNode node, string flow)
        {
            node.flow = flow;
            for (int i = 0; i < node.children.Count; i++)
            {
                SetFlow(node.children[i], flow + ":" + i);
            }
        }
    }
}
