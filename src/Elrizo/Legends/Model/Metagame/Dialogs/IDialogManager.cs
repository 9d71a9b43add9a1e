    /*
     * Declares two interfaces that each load the list of dialogs for a set by its id; the
     * manager's interface also holds the dialog in progress, which callers read and replace
     * through CurrentDialog.
     */
    using System.Collections.Generic;
    using Elrizo.Legends.Model.Metagame.Encounters;
    using Elrizo.Legends.Model.Metagame.Heroes;
    using Elrizo.Legends.Services;
    using Elrizo.Legends.View.Map;
    using Elrizo.Legends.View.Utils.Random;
    using UnityEngine;
    using Elrizo.Legends.View.Utils;
    using Elrizo.Legends.Model.Metagame.Game;
    using Elrizo.Legends.Model.Metagame.Arena;

    namespace Elrizo.Legends.Model.Metagame.Dialogs
    {
        public interface
            IDialogHelperLoader
        {
            List<Dialog> LoadDialogs(string setId);
        }

        public interface
        IDialogManager
        {
            Dialog CurrentDialog {
                get; set;
            }

            List<Dialog> LoadDialogs(string setId);
        }
    }
