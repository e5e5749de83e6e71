/*
 * Leaf JSON value stored as a string. Its tag records whether it is text or a number, which
 * decides whether ToJSON quotes it. Serialize writes the value as the first of int, float, double
 * or bool whose conversion reproduces the stored text exactly, and as plain text otherwise.
 */
namespace ZENTANIX.SimpleJSON
{
    using System;
    using System.IO;
    using System.Text;

    public class JSONData : JSONNode
    {
        private string m_Data;
        public JSONData(string aData)
        {
            m_Data = aData;
            Tag = JSONBinaryTag.Value;
        }
        public JSONData(float aData)
        {
            AsFloat = aData;
        }
        public JSONData(double aData)
        {
            AsDouble = aData;
        }
        public JSONData(bool aData)
        {
            AsBool = aData;
        }
        public JSONData(int aData)
        {
            AsInt = aData;
        }

        public override string Value
        {
            get { return m_Data; }
            set
            {
                m_Data = value;
                Tag = JSONBinaryTag.Value;
            }
        }

        /// <summary>
        /// ToString always quotes, even numbers; only ToJSON writes numbers bare.
        /// </summary>
        public override string ToString()
        {
            return "\"" + JSONNode.Escape(m_Data) + "\"";
        }
        public override string ToString(string aPrefix)
        {
            return "\"" + JSONNode.Escape(m_Data) + "\"";
        }


        /// <summary>
        /// Int, float and double tags are appended unquoted, and plain text is quoted and escaped.
        /// Any other tag, including BoolValue, throws NotSupportedException.
        /// </summary>
        public override StringBuilder ToJSON(int prefix, StringBuilder builder = null)
        {
            if (builder == null) builder = new StringBuilder(4096);
            switch (Tag)
            {
                case JSONBinaryTag.IntValue:
                case JSONBinaryTag.DoubleValue:
                case JSONBinaryTag.FloatValue:
                    builder.Append(m_Data);
                    break;
                case JSONBinaryTag.Value:
                    builder.AppendFormat("\"{0}\"", JSONNode.Escape(m_Data));
                    break;
                default:
                    throw new NotSupportedException("This shouldn't be here: " + Tag.ToString());
            }
            return builder;
        }

        /// <summary>
        /// Round-trip test: a scratch node is set through AsInt, and if its text equals this text
        /// the value is written as an int. For example, "5" matches at the int step, "5.5" fails it
        /// and is tried next as a float, and "abc" falls through to plain text.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            var tmp = new JSONData("");

            tmp.AsInt = AsInt;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.IntValue);
                aWriter.Write(AsInt);
                return;
            }
            tmp.AsFloat = AsFloat;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.FloatValue);
                aWriter.Write(AsFloat);
                return;
            }
            tmp.AsDouble = AsDouble;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.DoubleValue);
                aWriter.Write(AsDouble);
                return;
            }

            tmp.AsBool = AsBool;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.BoolValue);
                aWriter.Write(AsBool);
                return;
            }
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }
}
