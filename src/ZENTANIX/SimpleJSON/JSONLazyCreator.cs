namespace ZENTANIX.SimpleJSON
{
    /// <summary>
    /// Stands for a missing key of its parent. Reading it gives empty values; assigning through it
    /// adds a real node under that key.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;
        private JSONClass m_Class;

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        /// <summary>
        /// The object node made on the first keyed assignment, added to the parent once.
        /// </summary>
        private JSONClass GetClass()
        {
            if (m_Class == null)
            {
                m_Class = new JSONClass();
                m_Node[m_Key] = m_Class;
            }
            return m_Class;
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                if (m_Class != null)
                    return m_Class[aKey];
                return new JSONLazyCreator(this, aKey);
            }
            set
            {
                GetClass()[aKey] = value;
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            GetClass().Add(aKey, aItem);
        }

        public override string Value
        {
            get { return string.Empty; }
            set { m_Node[m_Key] = new JSONData(value); }
        }

        public override string ToString()
        {
            return string.Empty;
        }

        public override int AsInt
        {
            get { return base.AsInt; }
            set { m_Node[m_Key] = new JSONData(value); }
        }

        public override float AsFloat
        {
            get { return base.AsFloat; }
            set { m_Node[m_Key] = new JSONData(value); }
        }

        public override double AsDouble
        {
            get { return base.AsDouble; }
            set { m_Node[m_Key] = new JSONData(value); }
        }

        public override bool AsBool
        {
            get { return base.AsBool; }
            set { m_Node[m_Key] = new JSONData(value); }
        }
    }
}
