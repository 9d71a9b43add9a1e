using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Dialogs
{
    /// <summary>
    /// Scene objects of the map dialog book: the event description text and the balloons shown
    /// while the dialog is open.
    /// </summary>
    [Serializable]
    public class DialogOnMapConfig
    {
        public GameObject eventDescription;
        public List<GameObject> ballons = new List<GameObject>();
    }
}
