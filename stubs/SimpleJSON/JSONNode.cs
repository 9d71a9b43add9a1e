// Stand-in for SimpleJSON's nodes: a value or a set of named children, read by key.
using System.Collections.Generic;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly Dictionary<string, JSONNode> children = new Dictionary<string, JSONNode>();

        public virtual JSONNode this[string key]
        {
            get { return children.TryGetValue(key, out var node) ? node : null; }
            set { children[key] = value; }
        }
    }

    public class JSONData : JSONNode
    {
        readonly string value;

        public JSONData(string value) { this.value = value; }

        public JSONData() { }

        public override string ToString() => value ?? "";
    }
}
