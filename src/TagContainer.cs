using System;

namespace Scanalyzer
{
    /// <summary>
    /// One configuration item: its tag number and its value as the big-endian bytes sent to the
    /// scanner. A null value means the tag does not exist on that interface.
    /// </summary>
    public class TagContainer
    {
        public TagContainer(ushort tagID, byte[] value)
        {
            TagID = tagID;
            Value = value;
        }

        public ushort TagID { get; private set; }
        public byte[] Value { get; private set; }

        public bool Valid
        {
            get { return Value != null; }
        }

        public TagContainer Clone()
        {
            return new TagContainer(TagID, Value == null ? null : (byte[])Value.Clone());
        }

        /// <summary>
        /// 0 when both hold the same tag and the same bytes.
        /// </summary>
        public int CompareTo(TagContainer other)
        {
            int c = TagID.CompareTo(other.TagID);
            if (c == 0)
            {
                c = String.CompareOrdinal(ToString(), other.ToString());
            }
            return c;
        }

        public override string ToString()
        {
            return TagID.ToString("X4") + ": " + (Value == null ? "(none)" : SupportFunctions.ByteArraytoHexString(Value));
        }
    }
}
