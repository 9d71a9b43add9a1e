using System.Collections.Generic;
using System.Text;

namespace Elrizo.Legends.Utils.KeyValues
{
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
                // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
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
                // Only string values are parsed. Any other object, or text that fails to parse,
                // yields 0.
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
                    // float.TryParse without a culture uses the current culture, so "1.5" may fail
                    // where the decimal separator is a comma.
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

    public class KeyValue : IValue
    {
        private string key;
        private IValue value;

        private List<KeyValue> children = null;
        
        /// <summary>
        /// A key-only node has no value, so IntValue, FloatValue and ObjectValue throw on it. It is
        /// meant to hold children.
        /// </summary>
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

        public KeyValue SetChildren(IEnumerable<KeyValue> children)
        {
            // Copies the sequence, replacing any earlier children.
            this.children = new List<KeyValue>(children);
            return this;
        }

        public KeyValue AddChildren(KeyValue kv)
        {
            if(children == null)
            {
                children = new List<KeyValue>();
            }
            children.Add(kv);
            return this;
        }

        public bool HasChildren()
        {
            return children != null && children.Count > 0;
        }

        public List<KeyValue> GetChildren()
        {
            // Returns the live list, or null if no children were ever added.
            return children;
        }

        public string Key
        {
            get
            {
                return key;
            }
        }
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

        public void Print(StringBuilder sb, int depth)
        {
            // When children exist, the node's own value is not printed.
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
                // A leaf prints as its key, a tab, then its value with a type tag, such as "hp"
                // followed by "(int)5".
                sb.AppendFormat("\"{0}\"\t\"{1}\"\n", key, value.ToString());
            }
        }

        public void Indent(StringBuilder sb, int depth)
        {
            sb.Append('\t', depth);
        }
    }
}
