/*
 * Models a tree of keyed nodes: each KeyValue holds a string key, an optional value wrapped in one
 * of three IValue types, and an optional ordered list of children that link back to their parent.
 * The wrappers convert their stored int, float or object to the other forms. KeyValue's text
 * accessors read and write the value as a string in the invariant culture. Trees are built with
 * the constructors plus SetChildren or AddChildren, searched by child key, and written out by
 * Print as quoted keys, tab-separated values and tab-indented brace blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace KVLib
{
    /// <summary>
    /// Wraps an int; FloatValue and ObjectValue widen or box the same number, and ToString tags it
    /// as (int).
    /// </summary>
    public class IntValueData : IValue
    {
        private int value;

        public IntValueData(int value)
        {
            this.value = value;
        }

        public int IntValue
        {
            get
            {
                return this.value;
            }
        }
        public float FloatValue
        {
            get
            {
                return this.value;
            }
        }
        public object ObjectValue
        {
            get
            {
                return this.value;
            }
        }

        public override string ToString()
        {
            return $"(int){value}";
        }
    }

    /// <summary>
    /// Wraps a float; IntValue truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
    /// </summary>
    public class FloatValueData : IValue
    {
        private float value;

        public FloatValueData(float value)
        {
            this.value = value;
        }

        public int IntValue
        {
            get
            {
                return (int)this.value;
            }
        }
        public float FloatValue
        {
            get
            {
                return this.value;
            }
        }
        public object ObjectValue
        {
            get
            {
                return this.value;
            }
        }

        public override string ToString()
        {
            return $"(float){value}";
        }
    }

    /// <summary>
    /// Only a string is converted to numbers, parsed in the current culture; any other object, or
    /// text that does not parse, gives 0.
    /// </summary>
    public class ObjectValueData : IValue
    {
        private object value;

        public ObjectValueData(object value)
        {
            this.value = value;
        }

        public int IntValue
        {
            get
            {
                int intValue = 0;
                if (value is string)
                {
                    int.TryParse((string)value, out intValue);
                }
                return intValue;
            }
        }
        public float FloatValue
        {
            get
            {
                float floatValue = 0f;
                if (value is string)
                {
                    float.TryParse((string)value, out floatValue);
                }
                return floatValue;
            }
        }
        public object ObjectValue
        {
            get
            {
                return value;
            }
        }

        public override string ToString()
        {
            return $"(object){value.ToString()}";
        }
    }

    /// <summary>
    /// value stays null for a key-only node, and children stays null until SetChildren or
    /// AddChildren fills it.
    /// </summary>
    public class KeyValue : IValue
    {
        private string key;
        private IValue value;

        private List<KeyValue> children = null;
        
        public KeyValue(string key)
        {
            this.key = key;
        }
        public KeyValue(string key, int value)
        {
            this.key = key;
            this.value= new IntValueData(value);
        }
        public KeyValue(string key, float value)
        {
            this.key = key;
            this.value = new FloatValueData(value);
        }
        public KeyValue(string key, object value)
        {
            this.key = key;
            this.value = new ObjectValueData(value);
        }

        /// <summary>
        /// Replaces the child list with a copy of the given sequence and points each child's Parent
        /// here; returns this so calls can chain.
        /// </summary>
        public KeyValue SetChildren(IEnumerable<KeyValue> children)
        {
            this.children = new List<KeyValue>(children);
            foreach (var child in this.children)
            {
                child.Parent = this;
            }
            return this;
        }

        /// <summary>
        /// Creates the list on first use, appends the node and sets its Parent; adding the same
        /// node twice lists it twice.
        /// </summary>
        public KeyValue AddChildren(KeyValue kv)
        {
            if(children == null)
            {
                children = new List<KeyValue>();
            }
            children.Add(kv);
            kv.Parent = this;
            return this;
        }

        public bool HasChildren()
        {
            return children != null && children.Count > 0;
        }

        /// <summary>
        /// Unlike Children, gives null when nothing was added, and hands out the live list.
        /// </summary>
        public List<KeyValue> GetChildren()
        {
            return children;
        }

        public string Key
        {
            get
            {
                return key;
            }
        }

        /// <summary>
        /// The node that holds this one as a child; null for a root.
        /// </summary>
        public KeyValue Parent { get; private set; }

        /// <summary>
        /// Never null: a node without children gives an empty sequence.
        /// </summary>
        public IEnumerable<KeyValue> Children
        {
            get
            {
                return children ?? Enumerable.Empty<KeyValue>();
            }
        }

        /// <summary>
        /// The first child with this exact key, or null when there is none.
        /// </summary>
        public KeyValue this[string childKey]
        {
            get
            {
                return children == null ? null : children.FirstOrDefault(child => child.key == childKey);
            }
        }

        /// <summary>
        /// The value as text (numbers in the invariant culture); null for a key-only node. Setting
        /// it stores the text as the node's value.
        /// </summary>
        public string Value
        {
            get
            {
                if (value == null || value.ObjectValue == null)
                {
                    return null;
                }
                return Convert.ToString(value.ObjectValue, CultureInfo.InvariantCulture);
            }
            set
            {
                // The text is wrapped in ObjectValueData, so IntValue and FloatValue then parse it
                // in the current culture, unlike GetInt and GetFloat.
                this.value = new ObjectValueData(value);
            }
        }

        public string GetString()
        {
            return Value;
        }

        /// <summary>
        /// Text is read in the invariant culture, so "0.5" means a half on every machine; text that
        /// is not a number throws.
        /// </summary>
        public float GetFloat()
        {
            return float.Parse(Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invariant-culture parse that allows surrounding whitespace and a sign but no decimal
        /// point: "12" gives 12, "1.5" throws, and a key-only node throws because Value is null.
        /// </summary>
        public int GetInt()
        {
            return int.Parse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// IntValue, FloatValue and ObjectValue forward to the stored wrapper, so they need a value
        /// to be set.
        /// </summary>
        public int IntValue
        {
            get
            {
                return value.IntValue;
            }
        }
        public float FloatValue
        {
            get
            {
                return value.FloatValue;
            }
        }
        public object ObjectValue
        {
            get
            {
                return value.ObjectValue;
            }
        }

        public string Print()
        {
            var builder = new StringBuilder();
            Print(builder, 0);
            return builder.ToString();
        }

        /// <summary>
        /// A node with children prints its key, then its children one level deeper between braces,
        /// and its own value is not printed. A leaf prints key and value.ToString() on one line, so
        /// the type tag shows: node "a" with child "b" = 5 gives "a", then {, then a tab-indented
        /// "b" with a tab and "(int)5", then }. A key-only leaf prints an empty value.
        /// </summary>
        public void Print(StringBuilder sb, int depth)
        {
            if (HasChildren())
            {
                Indent(sb, depth);

                sb.AppendFormat("\"{0}\"\n", key);

                Indent(sb, depth);
                sb.Append("{\n");
                
                foreach (var child in children)
                {
                    child.Print(sb, depth + 1);
                }

                Indent(sb, depth);
                sb.Append("}\n");
            }
            else
            {
                Indent(sb, depth);
                sb.AppendFormat("\"{0}\"\t\"{1}\"\n", key, value?.ToString());
            }
        }

        /// <summary>
        /// Appends depth tab characters; depth 0 appends nothing.
        /// </summary>
        public void Indent(StringBuilder sb, int depth)
        {
            sb.Append('\t', depth);
        }
    }
}
