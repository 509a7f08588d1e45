/*
 * Turns two kinds of file into ordered lists of ByteMessage commands. A configuration text file
 * yields a ClearConfigurationArea command followed by one WriteConfig per record line, or null if
 * any record fails. A firmware binary has its leading and trailing 0xFF bytes trimmed, is padded
 * to 256-byte multiples and is cut into ProgramDevice commands whose addresses climb from the
 * first program block's start address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Scanalyzer
{
    public class FileLoader
    {
         public static List<ByteMessage> GetConfigurationFile(string Filename)
        {
            List<string> fileLines = new List<string>(File.ReadAllLines(Filename));
            List<ByteMessage> retList = new List<ByteMessage>();
            // The clear command is always first in the returned list, ahead of every record write.
            retList.Add(new TestPortCommandsNameSpace.ClearConfigurationArea(2));
            bool HeaderDone = false;
            for (int i = 0; i < fileLines.Count; i++)
                if (fileLines[i].Length > 0)
                {
                    // Lines up to and including the first one starting with '&' are header and
                    // skipped; empty lines are skipped everywhere.
                    if (HeaderDone == false)
                    {
                        if (fileLines[i][0] == '&')
                            HeaderDone = true;
                    }
                    else
                        if (fileLines[i][0] != '#')
                        {
                            // A '$' line ends the records; without one, reading runs to the file's
                            // end.
                            if (fileLines[i][0] == '$')
                                break;
                            ByteMessage msg = MakeConfigRecord(fileLines[i]);
                            // One bad record discards all records built so far.
                            if (msg == null)
                                return null;
                            retList.Add(msg);
                        }
                }
            return retList;
        }

        //We have an 8 byte Hex File here padded with 0x20 (space char) with an end character being 0x0A (LF) or 0x0D (CF)
        //Could also be terminated with Tab or space
        private static ByteMessage MakeConfigRecord(string s)
        {
            ByteMessage ret = null;
            char[] delimiterChars = { ' ', '\t' };
            try
            {
                string[] tokens = s.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                // The first token splits as 4 address chars, the last 2 as checksum, the rest as
                // data; "0010AABB5C" gives address "0010", data "AABB", checksum "5C". A
                // blank-only line or a token under 6 chars throws and yields null.
                string addrStr = tokens[0].Substring(0, 4);
                string dataStr = tokens[0].Substring(4, tokens[0].Length - 6);
                string checksumStr = tokens[0].Substring(tokens[0].Length - 2);

                UInt16 addr = SupportFunctions.HexStringToShort(addrStr);
                byte[] data = SupportFunctions.HexStringToByteArray(dataStr);
                byte checksum = SupportFunctions.HexStringToByte(checksumStr);
                ret = new TestPortCommandsNameSpace.WriteConfig(addr, data);
            }
            catch (SystemException)
            {
                ret = null;
            }
            return ret;
        }

        
        //Get a firmware file and return the proper byte messages to be sent out to the Scanner
        //Leading and trailing 0xFF bytes are trimmed before the file is broken into commands
        public static List<ByteMessage> GetFirmwareFile(BootCommandsNameSpace.InterfaceParameters IfParams, string filename)
        {
            List<byte> Flash_File = new List<byte>(File.ReadAllBytes(filename));
            // Setting i past the end stops the loop after the first cut. An all-0xFF file is left
            // untouched by both loops.
            for (int i = 0; i < Flash_File.Count; i++)
                if (Flash_File[i] != 0xFF)
                {
                    Flash_File.RemoveRange(0, i);
                    i = Flash_File.Count;
                }
            for (int i = Flash_File.Count - 1; i >= 0; i--)
                if (Flash_File[i] != 0xFF)
                {
                    Flash_File.RemoveRange(i + 1, Flash_File.Count - (i + 1));
                    i = -1;
                }
            return BreakBinFileIntoCommands(Flash_File, IfParams);
        }

        public static List<ByteMessage> BreakBinFileIntoCommands(List<byte> flash_file, BootCommandsNameSpace.InterfaceParameters IfParams)
        {
            List<ByteMessage> ret = new List<ByteMessage>();
            UInt16 WriteBlockSize = 256;
            // A 600-byte image is padded to 768 bytes, giving three 256-byte commands; an empty
            // image gives no commands.
            while (flash_file.Count % WriteBlockSize != 0)
            {
                //TI uses 0xFF to pad because 0xFF is the default erase value
                flash_file.Add(0xFF);
            }
            UInt32 startAddr = 0;
            // Takes the start address of the first block of type 0x50; if none matches, writing
            // starts at address 0.
            for (int i = 0; i <= IfParams.NumberOfBlocksInDevice; i++)
                if (IfParams.BlockType[i] == 0x50) //Program blocks
                {
                    startAddr = (UInt32)IfParams.StartAddresses[i];
                    i = IfParams.NumberOfBlocksInDevice + 1;
                    break;
                }
            int p = 0;
            while (p < flash_file.Count)
            {
                // After padding, every chunk, including the last, is exactly WriteBlockSize bytes.
                if ((p + WriteBlockSize) < flash_file.Count)
                    ret.Add(new BootCommandsNameSpace.ProgramDevice(flash_file.GetRange(p, WriteBlockSize).ToArray(), startAddr));
                else
                    ret.Add(new BootCommandsNameSpace.ProgramDevice(flash_file.GetRange(p, flash_file.Count - p).ToArray(), startAddr));
                p += WriteBlockSize;
                // A start of 0x8000 gives chunks at 0x8000, 0x8100, 0x8200.
                startAddr += WriteBlockSize;
            }
            return ret;
        }
    }
}
