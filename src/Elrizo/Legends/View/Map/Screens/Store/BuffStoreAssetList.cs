using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.View.Map.Screens.Store
{
    /// <summary>
    /// This ScriptableObject class groups a shared number of optional values with no dependencies in common
    /// to populate list and item panels.
    /// </summary>
    [CreateAssetMenu(fileName = nameof(BuffStoreAssetList), menuName = "Elrizo/Legends/BuffStoreAssetList")]
    public class BuffStoreAssetList : ScriptableObject
    {
        [Serializable]
        public struct NameValue
        {
            public string key;
            public BuffStoreAsset value;
        }
        public List<NameValue> items;

        /// <summary>
        /// Linear search returning the first entry whose key matches; duplicate keys after the
        /// first are never reached, and defaultValue comes back when nothing matches.
        /// </summary>
        public BuffStoreAsset Find(string key, BuffStoreAsset defaultValue)
        {
            foreach (var nameValue in items)
            {
                if (key == nameValue.key)
                    return nameValue.value;
            }

            return defaultValue;
        }
    }
}
