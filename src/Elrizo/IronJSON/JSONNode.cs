using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Elrizo.IronJSON
{
    /// <summary>
    /// A node of a parsed JSON text. Reading a key that an object does not have gives a stand-in
    /// node that equals null; assigning a value through it adds the key to the object. A JSON null
    /// also equals null, so "node[key] != null" means the key holds a value.
    /// </summary>
    public abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }

        public bool IsObject
        {
            get { return Tag == JSONNodeType.Object; }
        }

        /// <summary>
        /// Only objects have keys; on other nodes reading gives null and writing does nothing.
        /// </summary>
        public virtual JSONNode this[string key]
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// The text of a value: a string as it is, a number in the invariant culture, true/false,
        /// "null"; empty for an object or an array. Setting it makes the node a string.
        /// </summary>
        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual JSONNode Remove(string key)
        {
            return null;
        }

        /// <summary>
        /// true/false in any case, or a number that is not 0; anything else reads as false.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                bool result;
                if (bool.TryParse(Value, out result))
                {
                    return result;
                }
                return AsDouble != 0;
            }
            set { SetPrimitive(JSONNodeType.Boolean, value ? "true" : "false"); }
        }

        public virtual int AsInt
        {
            get { return (int)AsDouble; }
            set { SetPrimitive(JSONNodeType.Number, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public virtual float AsFloat
        {
            get { return (float)AsDouble; }
            set { SetPrimitive(JSONNodeType.Number, value.ToString("R", CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// Whole numbers are read exactly, beyond the precision of a double.
        /// </summary>
        public virtual long AsLong
        {
            get
            {
                long result;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                return (long)AsDouble;
            }
        }

        private double AsDouble
        {
            get
            {
                double result;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                return 0;
            }
        }

        /// <summary>
        /// Turns the node into a bool or number holding this text; only value nodes can.
        /// </summary>
        protected virtual void SetPrimitive(JSONNodeType tag, string text)
        {
        }

        /// <summary>
        /// Compact JSON text of the node.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal abstract void Write(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string text)
        {
            sb.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string text)
        {
            return text == null ? new JSONValue(JSONNodeType.NullValue, "null") : new JSONValue(JSONNodeType.String, text);
        }

        private static bool IsNullLike(object node)
        {
            return node == null || node is JSONLazyCreator
                || (node is JSONValue && ((JSONValue)node).Tag == JSONNodeType.NullValue);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = IsNullLike(a);
            bool bNull = IsNullLike(b);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// A string, number, boolean or null.
    /// </summary>
    public class JSONValue : JSONNode
    {
        private JSONNodeType tag;
        private string text;

        public JSONValue(JSONNodeType tag, string text)
        {
            this.tag = tag;
            this.text = text;
        }

        public override JSONNodeType Tag
        {
            get { return tag; }
        }

        public override string Value
        {
            get { return text; }
            set
            {
                tag = value == null ? JSONNodeType.NullValue : JSONNodeType.String;
                text = value ?? "null";
            }
        }

        protected override void SetPrimitive(JSONNodeType newTag, string newText)
        {
            tag = newTag;
            text = newText;
        }

        internal override void Write(StringBuilder sb)
        {
            if (tag == JSONNodeType.String)
            {
                WriteString(sb, text);
            }
            else
            {
                sb.Append(text);
            }
        }
    }

    /// <summary>
    /// Keys keep the order in which they were added.
    /// </summary>
    public class JSONObject : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Object; }
        }

        public override JSONNode this[string key]
        {
            get
            {
                int index = IndexOf(key);
                return index >= 0 ? members[index].Value : new JSONLazyCreator(this, key);
            }
            set
            {
                JSONNode node = value;
                if (ReferenceEquals(node, null))
                {
                    node = new JSONValue(JSONNodeType.NullValue, "null");
                }
                int index = IndexOf(key);
                if (index >= 0)
                {
                    members[index] = new KeyValuePair<string, JSONNode>(key, node);
                }
                else
                {
                    members.Add(new KeyValuePair<string, JSONNode>(key, node));
                }
            }
        }

        public override JSONNode Remove(string key)
        {
            int index = IndexOf(key);
            if (index < 0)
            {
                return null;
            }
            var removed = members[index].Value;
            members.RemoveAt(index);
            return removed;
        }

        private int IndexOf(string key)
        {
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].Key == key)
                {
                    return i;
                }
            }
            return -1;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < members.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, members[i].Key);
                sb.Append(':');
                members[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Array; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>
    /// What an object gives for a key it does not have. It equals null; the first value set
    /// through it adds the key to the object.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode owner;
        private readonly string key;
        private JSONValue created;

        public JSONLazyCreator(JSONNode owner, string key)
        {
            this.owner = owner;
            this.key = key;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.None; }
        }

        public override string Value
        {
            get { return ReferenceEquals(created, null) ? "" : created.Value; }
            set { Create().Value = value; }
        }

        public override bool AsBool
        {
            get { return ReferenceEquals(created, null) ? false : created.AsBool; }
            set { Create().AsBool = value; }
        }

        public override int AsInt
        {
            get { return ReferenceEquals(created, null) ? 0 : created.AsInt; }
            set { Create().AsInt = value; }
        }

        public override float AsFloat
        {
            get { return ReferenceEquals(created, null) ? 0 : created.AsFloat; }
            set { Create().AsFloat = value; }
        }

        private JSONValue Create()
        {
            if (ReferenceEquals(created, null))
            {
                created = new JSONValue(JSONNodeType.NullValue, "null");
                owner[key] = created;
            }
            return created;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
