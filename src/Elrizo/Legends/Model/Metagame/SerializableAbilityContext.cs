/*
 * A key-value store of ints, floats and strings that implements IAbilityContext and survives Unity
 * serialization. Every getter and setter uses the datas dictionary. serializableItems is only its
 * serialized mirror: OnBeforeSerialize rebuilds it from datas, and OnAfterDeserialize reads it
 * back into a fresh dictionary. On that path, ints and floats travel as text in data, and the
 * item's Deserialize parses them back into dataInt and dataFloat. Clone and ToAbilityContext both
 * read the current datas, and Clone goes through the same text round trip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    [Serializable]
    public class SerializableAbilityContext : IAbilityContext, ISerializationCallbackReceiver
    {
        /// <summary>
        /// The authoritative runtime store. Unity does not save it, so changes reach the saved form
        /// only through OnBeforeSerialize.
        /// </summary>
        [NonSerialized] public Dictionary<string, SerializableAbilityContextItem> datas = new Dictionary<string, SerializableAbilityContextItem>();
        /// <summary>
        /// Only OnBeforeSerialize writes this list, and only OnAfterDeserialize and Clone read it.
        /// Editing it directly has no effect until the next deserialize.
        /// </summary>
        [SerializeField] public List<SerializableAbilityContextItem> serializableItems = new List<SerializableAbilityContextItem>();

        /// <summary>
        /// A missing id returns defaultValue. A present item converts from whatever type it holds,
        /// as SerializableAbilityContextItem.GetInt does.
        /// </summary>
        public int GetInt(string id, int defaultValue)
        {
            SerializableAbilityContextItem item = null;
            if (datas.TryGetValue(id, out item))
                return item.GetInt();
            return defaultValue;
        }

        public float GetFloat(string id, float defaultValue)
        {
            SerializableAbilityContextItem item = null;
            if (datas.TryGetValue(id, out item))
                return item.GetFloat();
            return defaultValue;
        }

        public object GetObject(string id, object defaultValue)
        {
            SerializableAbilityContextItem item = null;
            if (datas.TryGetValue(id, out item))
                return item.GetObject();
            return defaultValue;
        }

        public int GetInt(string id)
        {
            return GetInt(id, 0);
        }

        public float GetFloat(string id)
        {
            return GetFloat(id, 0);
        }

        public object GetObject(string id)
        {
            return GetObject(id, null);
        }

        /// <summary>
        /// Creates the item on first use. Setting a value changes the item's type, so
        /// SetFloat("hp", 2.5f) followed by SetInt("hp", 3) leaves an Int holding 3.
        /// </summary>
        public void SetInt(string id, int value)
        {
            SerializableAbilityContextItem item = null;
            if (!datas.TryGetValue(id, out item))
            {
                item = new SerializableAbilityContextItem();
                item.name = id;
                datas.Add(id, item);
            }

            item.SetInt(value);
        }

        public void SetFloat(string id, float value)
        {
            SerializableAbilityContextItem item = null;
            if (!datas.TryGetValue(id, out item))
            {
                item = new SerializableAbilityContextItem();
                item.name = id;
                datas.Add(id, item);
            }

            item.SetFloat(value);
        }

        /// <summary>
        /// Stores value.ToString(), so GetObject later returns a string. For example,
        /// SetObject("n", 5) then GetObject("n") gives "5", while GetInt("n") parses it back to 5.
        /// </summary>
        public void SetObject(string id, object value)
        {
            SerializableAbilityContextItem item = null;
            if (!datas.TryGetValue(id, out item))
            {
                item = new SerializableAbilityContextItem();
                item.name = id;
                datas.Add(id, item);
            }

            item.SetObject(value);
        }

        /// <summary>
        /// An absent id is ignored.
        /// </summary>
        public void Remove(string id)
        {
            datas.Remove(id);
        }

        public void OnBeforeSerialize()
        {
            // Items are rebuilt from scratch each time, each with data set to its text form; for
            // example, an Int of 42 becomes data "42".
            serializableItems.Clear();
            foreach (var pair in datas)
            {
                serializableItems.Add(pair.Value.Serialize(pair.Key));
            }
        }

        public void OnAfterDeserialize()
        {
            // Rebuilds datas from the list. Two items with the same name make Add throw.
            datas.Clear();

            foreach (var item in serializableItems)
            {
                datas.Add(item.name, item.Deserialize());
            }
        }

        public SerializableAbilityContext Clone()
        {
            // Refreshes serializableItems on this instance first, so the clone copies the current
            // values. The clone then parses them back, just as a loaded save would.
            this.OnBeforeSerialize();

            var clone = new SerializableAbilityContext
            {
                serializableItems = serializableItems.Select(item => item.Clone()).ToList()
            };

            clone.OnAfterDeserialize();

            return clone;
        }

        /// <summary>
        /// Writes one line per entry, for example KEY: hp - TYPE: Int - VALUE: 10.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (var pair in datas)
            {
                sb.AppendFormat("KEY: {0} - TYPE: {1} - VALUE: {2}\n", pair.Key, pair.Value.type, pair.Value.AsString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// The same listing without the type, for example hp: 10.
        /// </summary>
        public string ToStringWithoutMeta()
        {
            var sb = new StringBuilder();

            foreach (var pair in datas)
            {
                sb.AppendFormat("{0}: {1}\n", pair.Key, pair.Value.AsString());
            }

            return sb.ToString();
        }
        
        /// <summary>
        /// Copies each entry with its stored type, and Object entries pass on their string. A type
        /// value outside the three members throws ArgumentOutOfRangeException.
        /// </summary>
        public AbilityContext ToAbilityContext()
        {
            var abilityContext = new AbilityContext();
            foreach (var pair in datas)
            {
                switch (pair.Value.type)
                {
                    case SerializableAbilityContextItem.ItemType.Float:
                        abilityContext.SetFloat(pair.Key, pair.Value.GetFloat());
                        break;
                    case SerializableAbilityContextItem.ItemType.Int:
                        abilityContext.SetInt(pair.Key, pair.Value.GetInt());
                        break;
                    case SerializableAbilityContextItem.ItemType.Object:
                        abilityContext.SetObject(pair.Key, pair.Value.GetObject());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return abilityContext;
        }        
        
        /// <summary>
        /// One stored value. Which field matters depends on type: dataInt for Int, dataFloat for
        /// Float, data for Object. Serialized copies keep every type as text in data.
        /// </summary>
        [Serializable]
        public class SerializableAbilityContextItem
        {
            /// <summary>
            /// Unity saves enum fields as their integer value, so reordering or inserting members
            /// changes how existing saves are read.
            /// </summary>
            public enum ItemType
            {
                Int,
                Float,
                Object,
            }

            public string name;
            public ItemType type;

            public string data;
            /// <summary>
            /// Not saved by Unity. These fields hold a value only after a setter or Deserialize has
            /// filled them.
            /// </summary>
            [NonSerialized] public int dataInt;
            [NonSerialized] public float dataFloat;

            /// <summary>
            /// A Float is rounded with Mathf.RoundToInt, which sends halves to the even neighbour
            /// (2.5 to 2, 3.5 to 4). An Object parses data as an int, returning 0 for null and
            /// throwing FormatException for text such as "1.5".
            /// </summary>
            public int GetInt()
            {
                switch (type)
                {
                    case ItemType.Int:
                        return dataInt;
                    case ItemType.Float:
                        return Mathf.RoundToInt(dataFloat);
                    case ItemType.Object:
                    default:
                        if (this.data == null)
                            return 0;
                        return int.Parse(this.data);
                }
            }

            public float GetFloat()
            {
                switch (type)
                {
                    case ItemType.Int:
                        return dataInt;
                    case ItemType.Float:
                        return dataFloat;
                    case ItemType.Object:
                    default:
                        if (this.data == null)
                            return 0;
                        // Commas become dots before an invariant parse, so "1,5" and "1.5" both
                        // read as 1.5.
                        return float.Parse(this.data.Replace(',', '.'), CultureInfo.InvariantCulture);
                }
            }

            public object GetObject()
            {
                switch (type)
                {
                    case ItemType.Int:
                        return dataInt;
                    case ItemType.Float:
                        return dataFloat;
                    case ItemType.Object:
                    default:
                        return data;
                }
            }

            public void SetInt(int value)
            {
                // The previous data text is left as it was, but it is ignored while type is Int.
                type = ItemType.Int;
                dataInt = value;
            }

            public void SetFloat(float value)
            {
                type = ItemType.Float;
                dataFloat = value;
            }

            public void SetObject(object value)
            {
                type = ItemType.Object;
                data = value != null ? value.ToString() : null;
            }

            public string AsString()
            {
                switch (type)
                {
                    case ItemType.Int:
                        return dataInt.ToString();
                    case ItemType.Float:
                        // Uses the current culture. Deserialize accepts either decimal separator, so a
                        // save written under another culture still reads the same.
                        return dataFloat.ToString();
                    case ItemType.Object:
                    default:
                        return data;
                }
            }

            /// <summary>
            /// Makes a copy for saving under the given name, with the value in text form. dataInt
            /// and dataFloat are not carried over.
            /// </summary>
            public SerializableAbilityContextItem Serialize(string name)
            {
                return new SerializableAbilityContextItem
                {
                    name = name,
                    type = type,
                    data = AsString(),
                };
            }

            /// <summary>
            /// The inverse of Serialize: parses data back into the field its type uses. The result
            /// carries no name, because OnAfterDeserialize keys it by item.name in datas and
            /// Serialize restores the name from that key.
            /// </summary>
            public SerializableAbilityContextItem Deserialize()
            {
                var item = new SerializableAbilityContextItem
                {
                    type = type
                };

                switch (type)
                {
                    case ItemType.Int:
                        item.dataInt = int.Parse(data);
                        break;
                    case ItemType.Float:
                        item.dataFloat = float.Parse(data.Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case ItemType.Object:
                    default:
                        item.data = data;
                        break;
                }

                return item;
            }

            /// <summary>
            /// Copies all five fields, including the unsaved ones, so the copy reads the same
            /// before any deserialize.
            /// </summary>
            public SerializableAbilityContextItem Clone()
            {
                return new SerializableAbilityContextItem
                {
                    name = name,
                    type = type,
                    data = data,
                    dataInt = dataInt, 
                    dataFloat = dataFloat
                };
            }
        }
    }
}
