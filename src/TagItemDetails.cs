using System;
using System.Collections.Generic;

namespace Scanalyzer
{
    /// <summary>
    /// One configuration item of the master settings file: its number, type, size, access, the
    /// products it belongs to, its master value and its default on every interface, and the rules
    /// a value must keep.
    /// </summary>
    public class TagItemDetails
    {
        private static Logger Log = new Logger("TagItemDetails");

        private readonly UInt64 Min = UInt64.MinValue;
        private readonly UInt64 Max = UInt64.MaxValue;

        /// <summary>
        /// tagStringTableOffsets maps interface names to interface numbers. Tag 1 (the interface
        /// tag, first in the file) fills it from its values; every tag then gets a default container
        /// for each of those interfaces, with a null value where the file gives it no default.
        /// </summary>
        public TagItemDetails(TagStrings tagStrings, ref Dictionary<string, UInt16> tagStringTableOffsets)
        {
            TagDetails = tagStrings;
            TagID = SupportFunctions.HexStringToShort(tagStrings.id);
            Length = UInt16.Parse(tagStrings.length);
            ProductMask = SupportFunctions.HexStringToShort(tagStrings.products.Replace("0x", ""));
            IsScaleTag = tagStrings.scale == "true";
            // The file writes 2Label4Flags; an enum name cannot start with a digit.
            TagType = (TagType)Enum.Parse(typeof(TagType), Char.IsDigit(tagStrings.type[0]) ? "_" + tagStrings.type : tagStrings.type);
            AccessSealed = tagStrings.access == "sealed";
            AccessCentralized = tagStrings.access == "centralized";
            if (tagStrings.min != null) Min = UInt64.Parse(tagStrings.min);
            if (tagStrings.max != null) Max = UInt64.Parse(tagStrings.max);

            if (TagID == 1)
            {
                foreach (KeyValuePair<string, string> v in tagStrings.Values)
                {
                    tagStringTableOffsets[v.Key] = SupportFunctions.HexStringToShort(v.Value);
                }
            }
            DefaultInterfaceValues = new Dictionary<UInt16, TagContainer>();
            foreach (KeyValuePair<string, UInt16> inf in tagStringTableOffsets)
            {
                string hex = null;
                if (!tagStrings.Defaults.TryGetValue(inf.Key, out hex))
                {
                    tagStrings.Defaults.TryGetValue("", out hex);
                }
                DefaultInterfaceValues[inf.Value] = new TagContainer(TagID, hex == null ? null : SupportFunctions.HexStringToByteArray(hex));
            }
            MasterValue = new TagContainer(TagID, tagStrings.master == null ? null : SupportFunctions.HexStringToByteArray(tagStrings.master));

            string search = tagStrings.name + " " + tagStrings.desc + " " + TagID.ToString("X4");
            foreach (KeyValuePair<string, List<string>> cat in tagStrings.GeneralAndSubCategories)
            {
                search += " " + cat.Key + " " + String.Join(" ", cat.Value);
            }
            SearchString = search.ToUpper();
        }

        public UInt16 TagID { get; private set; }
        public UInt16 ProductMask { get; private set; }
        public bool IsScaleTag { get; private set; }
        public TagType TagType { get; private set; }
        public TagStrings TagDetails { get; private set; }

        /// <summary>
        /// Interface number to this tag's default there; Value is null where the tag does not exist.
        /// </summary>
        public Dictionary<UInt16, TagContainer> DefaultInterfaceValues { get; private set; }

        /// <summary>
        /// The tag-wide value the media defines.
        /// </summary>
        public TagContainer MasterValue { get; private set; }

        /// <summary>
        /// Name, description, number and categories, upper case.
        /// </summary>
        public string SearchString { get; private set; }

        public bool AccessSealed { get; private set; }
        public bool AccessCentralized { get; private set; }

        /// <summary>
        /// Value size in bytes.
        /// </summary>
        public UInt16 Length { get; private set; }

        /// <summary>
        /// True when tc holds a value this tag accepts: its own tag number and exactly Length
        /// bytes; with checkValues also one of the enumeration values, a number within the range,
        /// or decimal digits for BCD. A missing value passes only with allowEmpty. The reason for
        /// a refusal is logged.
        /// </summary>
        public bool ValidateTagItem(TagContainer tc, bool allowEmpty, bool checkValues)
        {
            if (tc.TagID != TagID)
            {
                Log.Log("{0}: not a value of this tag", TagDetails.name);
                return false;
            }
            if (tc.Value == null)
            {
                return allowEmpty;
            }
            if (tc.Value.Length != Length)
            {
                Log.Log("{0}: {1} bytes given, {2} expected", TagDetails.name, tc.Value.Length, Length);
                return false;
            }
            if (!checkValues)
            {
                return true;
            }
            string hex = SupportFunctions.ByteArraytoHexString(tc.Value);
            switch (TagType)
            {
                case TagType.Enumeration:
                    if (!TagDetails.Values.ContainsValue(hex))
                    {
                        Log.Log("{0}: {1} is not one of its values", TagDetails.name, hex);
                        return false;
                    }
                    break;
                case TagType.Range:
                    UInt64 v = UInt64.Parse(SupportFunctions.ByteArrayToIntString(tc.Value));
                    if (v < Min || v > Max)
                    {
                        Log.Log("{0}: {1} is outside {2}..{3}", TagDetails.name, v, Min, Max);
                        return false;
                    }
                    break;
                case TagType.BCD:
                    foreach (char c in hex)
                    {
                        if (c > '9')
                        {
                            Log.Log("{0}: {1} is not BCD", TagDetails.name, hex);
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Splits the bytes of the configuration blocks read from a scanner into tags. The blocks
        /// hold records [tag hi][tag lo][n][n value bytes] one after the other; the bytes end, or
        /// tag FFFF (erased memory) ends them.
        /// </summary>
        public static List<TagContainer> MakeTagsFromBlockRead(List<byte> bytes)
        {
            List<TagContainer> tags = new List<TagContainer>();
            int i = 0;
            while (i + 3 <= bytes.Count)
            {
                UInt16 tag = (UInt16)((bytes[i] << 8) | bytes[i + 1]);
                int n = bytes[i + 2];
                if (tag == 0xFFFF || i + 3 + n > bytes.Count)
                {
                    break;
                }
                tags.Add(new TagContainer(tag, bytes.GetRange(i + 3, n).ToArray()));
                i += 3 + n;
            }
            return tags;
        }
    }
}
