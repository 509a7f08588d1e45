namespace Scanalyzer
{
    public class TagContainer
    {
        public TagContainer(ushort tagID, byte[] value) { TagID = tagID; Value = value; }
        public ushort TagID { get; private set; }
        public byte[] Value { get; private set; }
        public bool Valid { get { return Value != null; } }
        public TagContainer Clone() { return new TagContainer(TagID, (byte[])Value.Clone()); }
        public int CompareTo(TagContainer other) { return TagID.CompareTo(other.TagID); }
    }
}
