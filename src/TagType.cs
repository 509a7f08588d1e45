/*
 * Kinds of tag values, from BCD and strings to ranges and bit fields.
 */
using System;
using Scanalyzer;

namespace Scanalyzer {
    public enum TagType {
        BCD, ConditionalAddon, _2Label4Flags, Enumeration, HexString, String, LabelID,
        Range, FullLabelEdit, Action, BitField
    }
}
