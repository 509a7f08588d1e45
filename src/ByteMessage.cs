/*
 * Wraps a byte array exchanged with the AIP board and lets derived message types read and write
 * big-endian fields at fixed offsets through the protected virtual Get and Set helpers. The
 * constructors either allocate a new array, adopt the caller's array or share another message's
 * array; only Clone makes an independent copy. The Is properties classify short control replies by
 * their bytes, and CompareTo tests two messages for byte equality. Dispose only drops the array
 * reference, after which most members throw.
 */
using System;
using System.Windows.Forms;
using System.Text;


namespace Scanalyzer
{
	/// <summary>
	/// This is a base class for messages to/from the AIP board.
	/// </summary>
	public class ByteMessage: IDisposable
	{
		/// <summary>
		/// Used only by the error dialog in GetInt.
		/// </summary>
		private const MessageBoxOptions MessageBoxTopMost = (MessageBoxOptions)DefinedValues.MB_TOPMOST;

		/// <summary>
		/// Null after the default constructor or Dispose; every accessor except GetByte and
		/// ToString then throws.
		/// </summary>
		public Byte[]		DataBytes;

		/// <summary>
		/// GetInt writes to this only when it is non-null.
		/// </summary>
		private Logger Log { get; set; }

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ByteMessage()
		{	
			DataBytes	= null;
		}

		/// <summary>
		/// This constructor takes on the length of bytes.
		/// </summary>
		public ByteMessage(Int32 length)
		{	
			DataBytes	= new Byte[length];
		}

		/// <summary>
		/// Wraps the given byte array.
		/// </summary>
		public ByteMessage(Byte[] data_bytes)
		{	
			// The array is adopted, not copied, so later changes by the caller show up in this
			// message.
			DataBytes	= data_bytes;
		}

		/// <summary>
		/// This constructor is used when making a new message based upon dummy message
		/// data.
		/// </summary>
		public ByteMessage(ByteMessage im)
		{	
			// Both messages share one array, so a write through either is seen by the other; use
			// Clone for a separate copy.
			DataBytes	= im.DataBytes;
		}

		public int CompareTo(Byte[] data)
		{
			// Tests equality, not order: -1 for null or differing lengths, 1 at the first
			// differing byte, 0 when equal, so {1,2} against {1,3} and {1,3} against {1,2} both
			// give 1.
			if ((data == null) || (DataBytes == null) || (DataBytes.Length != data.Length))
				{ return -1; }

			for (int i=0; i < DataBytes.Length; i++)
			{
				if (DataBytes[i] != data[i])
				{
					return 1;
				}
			}
			return 0;
		}

		public int CompareTo(ByteMessage bm)
		{
			if (bm == null)
				return -1;

			return CompareTo(bm.DataBytes);
		}

		public bool IsCAN
		{
			// True only for a one-byte message; a longer message that starts with this byte gives
			// false.
			get	{ if ((DataBytes.Length == 1) && (DataBytes[0] == 0x18))
				  { return true; }
				  else
				  return false; }
		}
		public bool IsBEL
		{
			get	{ if ((DataBytes.Length == 1) && (DataBytes[0] == 0x07))
				  { return true; }
				  else
				  return false; }
		}
		public bool IsNAK
		{
			get	{ if ((DataBytes.Length == 1) && (DataBytes[0] == 0x15))
				  { return true; }
				  else
				  return false; }
		}
		public bool IsSYN
		{
			get	{ return ((DataBytes.Length == 1) && (DataBytes[0] == 0x16));}
		}
		public bool IsACK
		{
			// Unlike the other checks, any length passes if the first byte matches, or else the
			// exact seven-byte form below; an empty array gives false.
			get	{ if (DataBytes.Length > 0)
					{
						if (DataBytes[0] == 0x06)
						{
							return true;
						}
						if ( (DataBytes.Length == 7)
							&&
							(DataBytes[0] == 0x82)  &&  (DataBytes[1] == 0x00) &&
							(DataBytes[2] == 0x00)  &&  (DataBytes[3] == 0x00) &&
							(DataBytes[4] == 0x02)  &&  (DataBytes[5] == 0x06) &&
							(DataBytes[6] == 0x76))
						{
							return true;
						}
					}
				  return false; }
		}

		// Make a copy of this object.
		public ByteMessage Clone()
		{
			// Copies the bytes, so the clone is independent of this message.
			Byte[]	b = new Byte[DataBytes.Length];
			DataBytes.CopyTo(b, 0);
			return new ByteMessage(b);
		}

		protected virtual Byte GetByte(Int32 offset)
		{
            // The only accessor that tolerates a null array, returning zero in that case.
            if (DataBytes != null)
                return DataBytes[offset];
            else 
                return (byte)(0x00);
		}
		protected virtual void SetByte(Int32 offset, Byte value)
		{
			DataBytes[offset] = value;
		}

		protected virtual UInt16 GetUInt16(Int32 offset)
		{
			// Big-endian: bytes 0x12, 0x34 at offset give 0x1234.
			return (UInt16)( 
				(UInt16)0 
				|
				(UInt16)(DataBytes[offset + 0] << 8)  // MSB
				| 
				(DataBytes[offset + 1])				  // LSB
				);
		}

		protected virtual void SetUInt16(Int32 offset, UInt16 value)
		{
			DataBytes[offset + 0] = (Byte)(value >> 8); // MSB
			DataBytes[offset + 1] = (Byte)(value);		// LSB
		}
		
		protected virtual UInt32 GetInt(Int32 offset)
		{
			UInt32 u = 0;
			// An out-of-range read is caught, logged and shown in a dialog, and u is returned with
			// only the bytes read before the failure, 0 if the first read failed.
			try
			{
				u |= ((UInt32)DataBytes[offset + 0] << 24);
				u |= ((UInt32)DataBytes[offset + 1] << 16);
				u |= ((UInt32)DataBytes[offset + 2] << 8);
				u |= ((UInt32)DataBytes[offset + 3]);
			}
			catch
			{
				if (this.Log != null)
					this.Log.Error("Problem occurred in virtual protected UInt32 GetInt() after attempting to get return value from data bytes.");
				MessageBox.Show("Sorry: An unknown problem has occurred. Please restart Scanalyzer and try again.  ", "Scanner Information Problem!", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxTopMost);
			}
			return u;
		}

		protected virtual void SetInt(Int32 offset, UInt32 value) 
		{
			// Unlike GetInt, this throws when fewer than four bytes remain.
			DataBytes[offset + 0] =	(Byte)(value >> 24);
			DataBytes[offset + 1] =	(Byte)(value >> 16);
			DataBytes[offset + 2] =	(Byte)(value >>  8);
			DataBytes[offset + 3] =	(Byte)(value >>  0);
		}
		
		protected virtual UInt64 GetUInt64(Int32 offset)
		{
			return ( (UInt64)0x0 | 
				     ((UInt64)DataBytes[offset + 0] << 56) |
					 ((UInt64)DataBytes[offset + 1] << 48) |
					 ((UInt64)DataBytes[offset + 2] << 40) |
					 ((UInt64)DataBytes[offset + 3] << 32) |
					 ((UInt64)DataBytes[offset + 4] << 24) |
					 ((UInt64)DataBytes[offset + 5] << 16) |
					 ((UInt64)DataBytes[offset + 6] << 8) |
					 ((UInt64)DataBytes[offset + 7])
				   );
		}

		protected virtual void SetUInt64(Int32 offset, UInt64 value) 
		{
			DataBytes[offset + 0] =	(Byte)(value >> 56);
			DataBytes[offset + 1] =	(Byte)(value >> 48);
			DataBytes[offset + 2] =	(Byte)(value >> 40);
			DataBytes[offset + 3] =	(Byte)(value >> 32);
			DataBytes[offset + 4] =	(Byte)(value >> 24);
			DataBytes[offset + 5] =	(Byte)(value >> 16);
			DataBytes[offset + 6] =	(Byte)(value >> 8);
			DataBytes[offset + 7] =	(Byte)(value >> 0);
		}

		protected virtual Byte[] GetBytes(Int32 offset, Int32 length)
		{
			// A length of zero gives an empty array.
			Byte[]	b = new Byte[length];
			for (int i = 0; i < length; i++)
			{
				b[i] = DataBytes[offset + i];
			}
			return b;
		}

		protected virtual void SetBytes(Int32 offset, Byte[] value, Int32 length)
		{
			// Both arrays must hold at least length bytes from their starting points.
			for (int i = 0; i < length; i++)
			{
				DataBytes[offset + i] = value[i];
			}
		}

		protected virtual void SetString(Int32 offset, string value, Int32 length)
		{
			for (int i = 0; i < length; i++)
			{
				// Each char keeps only its low eight bits, and value must have at least length
				// characters, since no padding is added.
				DataBytes[offset + i] = (Byte)(value[i]);
			}
		}

		protected virtual string GetString(Int32 offset, Int32 length)
		{
			StringBuilder	sb = new StringBuilder(length);
			
			for (int i = 0; i < length; i++)
			{
				sb.Append((Char)DataBytes[offset + i]);
			}
			// NUL bytes become spaces, so a fixed-width field keeps its full length.
			sb.Replace('\0', ' ');

			return sb.ToString();
		}

		public override string ToString()
		{
			string s = "";
			if (DataBytes != null)
			{
				s = SupportFunctions.ByteArraytoHexString(DataBytes);
			}
			else 
			{
				s = "<NULL>";
			}
			return s;
		}

		public virtual string ToSpacedString()
		{	
			string s = "";
			s = SupportFunctions.ByteArraytoHexString(DataBytes);
			StringBuilder sb = new StringBuilder();
			// Emits each two-digit pair followed by a space; "0A1B" becomes "0A 1B " with a
			// trailing space.
			for (int i = 0; i + 1 < s.Length; i += 2)
			{
				sb.Append(s.Substring(i, 2));
				if (i + 1 < s.Length) sb.Append(" ");
			}
			return sb.ToString();
            
		}

		public void Dispose()  // implements IDisposable
		{
			DataBytes = null;
		}
	}

}
