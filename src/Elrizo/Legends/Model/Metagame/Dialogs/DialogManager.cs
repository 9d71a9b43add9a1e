using System.Collections.Generic;

namespace Elrizo.Legends.Model.Metagame.Dialogs
{
    /// <summary>
    /// Holds the dialog being shown and loads dialog sets through its loader, which the metagame
    /// sets before use.
    /// </summary>
    public class DialogManager : IDialogManager
    {
        public IDialogHelperLoader loader;

        public Dialog CurrentDialog { get; set; }

        public void Init()
        {
            CurrentDialog = null;
        }

        public List<Dialog> LoadDialogs(string setId)
        {
            return loader.LoadDialogs(setId);
        }
    }
}
