/*
 * A serializable record of a saved game's id, description and device name.
 */
using System;

namespace Elrizo.Legends.Model.Metagame
{
    [Serializable]
    public class SaveHistoryMetadata
    {
        public string saveId;
        public string description;
        public string device;
    }
}
