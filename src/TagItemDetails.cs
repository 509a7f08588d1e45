using System.Collections.Generic;
namespace Scanalyzer
{
    public class TagItemDetails
    {
        public TagItemDetails(TagStrings tagStrings, ref Dictionary<string, ushort> tagStringTableOffsets) { TagDetails = tagStrings; }
        public ushort TagID { get; private set; }
        public ushort ProductMask { get; private set; }
        public bool IsScaleTag { get; private set; }
        public TagType TagType { get; private set; }
        public TagStrings TagDetails { get; private set; }
        public Dictionary<ushort, TagContainer> DefaultInterfaceValues { get; private set; }
        public TagContainer MasterValue { get; private set; }
        public string SearchString { get; private set; }
        public bool AccessSealed { get; private set; }
        public bool AccessCentralized { get; private set; }
        public ushort Length { get; private set; }
        public bool ValidateTagItem(TagContainer tc, bool flag1, bool flag2) { return false; }
        public static List<TagContainer> MakeTagsFromBlockRead(List<byte> bytes) { return new List<TagContainer>(); }
    }
}
