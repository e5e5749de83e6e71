/*
 * JSON object node backed by a string-keyed dictionary, with lookup by key or position, removal,
 * compact and indented text output, and a binary form. Reading a missing key returns a placeholder
 * built from this node and the key rather than null, while positional access out of range returns
 * null. Positions follow the dictionary's enumeration order, and every output uses the same order.
 */
namespace ZENTANIX.SimpleJSON
{
    using System;
    using System.IO;
    using System.Text;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class JSONClass : JSONNode, IEnumerable
    {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
        public JSONClass()
        {
        }

        /// <summary>
        /// For a missing key the getter returns a JSONLazyCreator, and the read itself adds no
        /// entry.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                if (m_Dict.ContainsKey(aKey))
                    return m_Dict[aKey];
                else
                    return new JSONLazyCreator(this, aKey);
            }
            set
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = value;
                else
                    m_Dict.Add(aKey, value);
            }
        }
        /// <summary>
        /// Uses ElementAt, so each access is linear in Count. The setter replaces the value at that
        /// position and ignores out-of-range indexes.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return null;

                return m_Dict.ElementAt(aIndex).Value;
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return;
                string key = m_Dict.ElementAt(aIndex).Key;
                m_Dict[key] = value;
            }
        }
        public override int Count
        {
            get { return m_Dict.Count; }
        }
        /// <summary>
        /// Null or empty keys get a fresh GUID string, so every keyless item is kept as its own
        /// entry. A repeated key replaces its value instead of throwing as Dictionary.Add would.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (!string.IsNullOrEmpty(aKey))
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = aItem;
                else
                    m_Dict.Add(aKey, aItem);
            }
            else
                m_Dict.Add(Guid.NewGuid().ToString(), aItem);
        }
        public override JSONNode Remove(string aKey)
        {
            if (!m_Dict.ContainsKey(aKey))
                return null;
            JSONNode tmp = m_Dict[aKey];
            m_Dict.Remove(aKey);
            return tmp;
        }
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return null;
            var item = m_Dict.ElementAt(aIndex);
            m_Dict.Remove(item.Key);
            return item.Value;
        }
        /// <summary>
        /// Removes the first entry whose value compares equal to aNode with ==. When none matches,
        /// First throws and the catch returns null.
        /// </summary>
        public override JSONNode Remove(JSONNode aNode)
        {
            try
            {
                var item = m_Dict.Where(k => k.Value == aNode).First();
                m_Dict.Remove(item.Key);
                return aNode;
            }
            catch
            {
                return null;
            }
        }
        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                    yield return N.Value;
            }
        }
        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                yield return N;
        }

        /// <summary>
        /// The comma test relies on length: after "{" the text exceeds two characters only once an
        /// entry has been written, so {"a":"1" gets ", " before the next entry.
        /// </summary>
        public override string ToString()
        {
            string tmp = "{";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += "\"" + JSONNode.Escape(N.Key) + "\":" + N.Value.ToString();
            }
            tmp += "}";
            return tmp;
        }

        /// <summary>
        /// Same test, starting from "{ " (length 2) with a threshold of 3. Each entry goes on its
        /// own line, indented by the prefix plus three spaces, and children receive that longer
        /// prefix.
        /// </summary>
        public override string ToString(string aPrefix)
        {
            string tmp = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += "\"" + JSONNode.Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "}";
            return tmp;
        }
        /// <summary>
        /// Indents entries by (prefix + 1) * 2 spaces, so prefix 0 gives two spaces. Children get
        /// prefix + 1 and the shared builder, so all output lands in one StringBuilder.
        /// </summary>
        public override StringBuilder ToJSON(int prefix, StringBuilder builder = null)
        {
            if (builder == null) builder = new StringBuilder(4096);
            var prefixString = new string(' ', (prefix + 1) * 2);
            builder.Append("{ ");
            int i = 0;
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (i != 0)
                    builder.Append(", ");
                ++i;
                builder.Append("\n" + prefixString);
                builder.AppendFormat("\"{0}\": ", JSONNode.Escape(N.Key));
                N.Value.ToJSON(prefix + 1, builder);
            }
            builder.Append("\n" + prefixString + "}");
            return builder;
        }

        /// <summary>
        /// Writes the Class tag byte, then the entry count, then each key string followed by its
        /// value's own serialized form.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (string K in m_Dict.Keys)
            {
                aWriter.Write(K);
                m_Dict[K].Serialize(aWriter);
            }
        }
    }
}
