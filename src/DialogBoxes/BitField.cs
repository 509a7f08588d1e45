using System;
using System.Linq;

namespace Scanalyzer.DialogBoxes
{
    /// <summary>
    /// Wrapper class for controls that display bits from a field
    /// </summary>
    public class BitField
    {
        /// <summary>
        /// Constructor that initializes the 3 fields to needed values
        /// </summary>
        /// <param name="name">the name of the bitfield</param>
        /// <param name="mask">the correct mask for the bit field</param>
        /// <param name="code">the 2digit 16 bit hex code used to describe the bitfield</param>
        public BitField( string name , int mask , string code)
        {
            Name = name;
            Mask = mask;
            Code = code;

            // A new field always starts unchecked, whatever its mask.
            Value = false;
        }

        /// <summary>
        /// readonly field to access what the bitfields values hexcode is.
        /// </summary>
        public readonly String Code;
        /// <summary>
        /// readonly field to access what the bitfields values name is
        /// </summary>
        public readonly String Name;
        /// <summary>
        /// readonly field to access what the bitfields values mask value is
        /// </summary>
        public readonly int Mask;

        /// <summary>
        /// The boolean value of the checked state of this bitfield reference
        /// </summary>
        public Boolean Value { get; set; }
                /// <summary>
        /// The mask value must be synced to the Boolean Value of the checked state of this bitfield reference
        /// This is a property of how it is sometimes better to deal with the masking of certain bit fields
        /// rather than working with booleans.
        /// </summary>
        public int MaskValue
        {
            // Reports the whole mask when checked and 0 when unchecked, never a partial mask.
            get
            {
                if (!Value)
                    return 0x00;

                return Mask;
            }
            set
            {
                // Checked only if every bit of the mask is set in the value. For example, mask
                // 0x06 is false for 0x04 and true for 0x0E. A zero mask always reads as checked.
                Value = (value & Mask).CompareTo(Mask) == 0;
            }
        }
    }
}
