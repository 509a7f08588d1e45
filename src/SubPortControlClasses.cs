/*
 * Defines a byte message whose last data byte carries a checksum, plus a plain descriptor that
 * pairs an interface name and numeric ID with descriptions of its parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Scanalyzer 
{
    //defines a Byte Message specific to MGLSerialInterface
    public class MglMessage : ByteMessage
    {
        public MglMessage()
            : base()
        { }

        public MglMessage(int length)
            : base(length)
        { }

        public MglMessage(ByteMessage bm)
            : base(bm)
        {}

        new public MglMessage Clone()
        {
            // The cast succeeds only when the base Clone returns an MglMessage instance.
            return (MglMessage)base.Clone();
        }

        public byte CheckSum
        {
            get
            {
                // The last data byte is the checksum, so the message needs at least one byte.
                return DataBytes[DataBytes.Length - 1];
            }
            set
            {
                DataBytes[DataBytes.Length - 1] = value;
            }
        }

        public void CalcAndStoreCheckSum()
        {
            byte checksum = 0x00;
            int Length = DataBytes.Length;

            for (int i = 0; i < Length - 1; i++)
            {
                checksum += DataBytes[i];
            }

            // Negating the sum makes all bytes, checksum included, add up to zero modulo 256. For
            // example, bytes 01 02 give sum 03; 03 ^ FF = FC, plus one gives FD, and 03 + FD = 100
            // wraps to 00.
            CheckSum = (byte)((checksum ^ 0xFF) + 0x01);
        }
    }

    public class InterfaceDescriptor
    {
        public string InterfaceName;
        public System.UInt16 InterfaceID;
        public List<string> ParameterDescritions = new List<string>();
    }

}
