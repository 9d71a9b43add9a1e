using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;

namespace Elrizo.Legends.Model.Metagame.Dialogs
{
    /// <summary>
    /// What the dialog views show for the current node: its text, who says it (a cinematic id),
    /// the narrator's text, the text the map shows instead of mainText, the icon and the speaker's
    /// animation named by the node, and the responses offered, in the order that HandleReply
    /// indexes.
    /// </summary>
    public class DialogDisplayInfo
    {
        public string mainText;
        public string mainWhoId;
        public string narrator;
        public string mapText;
        public string icon;
        public string anim;
        public List<DialogDisplayInfoResponse> responses = new List<DialogDisplayInfoResponse>();
    }

    public class DialogDisplayInfoResponse
    {
        public string text;
        public string whoId;
        public bool enabled;
        public Challenge challenge;
    }
}
