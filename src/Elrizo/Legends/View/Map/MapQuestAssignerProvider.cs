/*
 * Builds a quest assigner from a JSON text asset under ASSIGNER_FOLDER in Resources, with comments
 * stripped. The JSON's "type" field is read, but every value, including the "fromScene" default
 * used when no asset exists, yields MapQuestAssignerPerNodeList. That assigner receives the JSON,
 * which may be null, and GetJSON for loading further files.
 */
using System.IO;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapQuestAssignerProvider
    {
        public const string ASSIGNER_FOLDER = "Balance/QuestsAssigners";

        public MapQuestAssigner Create(string id)
        {
            var stringType = "fromScene";
            string json = null;
            json = GetJSON(id);
            if (json != null)
            {
                stringType = JsonUtility.FromJson<TypeContainer>(json).type;
            }

            switch (stringType)
            {
                case "perNodeList":
                default:
                    return new MapQuestAssignerPerNodeList(json, this.GetJSON);
            }
        }

        public string GetJSON(string name)
        {
            // Returns null when no asset exists under that name.
            var current = ResourcesWrapper.Load<TextAsset>(Path.Combine(ASSIGNER_FOLDER, name));
            if (current != null)
            {
                var filteredText = Util.StripComments(current.text);
                return filteredText;
            }
            return null;
        }

        [System.Serializable]
        private class TypeContainer
        {
            public string type;
        }
    }
}
