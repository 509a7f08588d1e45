using System;

namespace Scanalyzer
{
    class ScanalyzerHelperFunctions
    {
        Logger Log;

        /// <summary>
        /// Returns the last tail_length characters; GetLast("ABCDE", 2) gives "DE".
        /// </summary>
        public String GetLast(String source, int tail_length)
        {
            Log = new Logger(this); 
            String buffer = "";
            // A null source or a tail length of zero or less is logged and gives an empty string.
            if (source != null && tail_length > 0)
            {  //Make a check to see if they are requesting less words that are allowed (or none at all).
                // A tail as long as the source or longer returns the whole source, and Substring
                // never gets a negative start.
                if (tail_length >= source.Length)
                {
                    return source;      //no sense going further to throw back what we already know.
                }

                buffer = source.Substring(source.Length - tail_length);
            }
            else
            {
                Log.Log("Error occurred in GetLast function.  Either source was null or tail_lenght was less than zero.");
            }
            return buffer;
        }

        //This support function handles both standard and Extended cases.
        public String StripHeaderAndChecksum(String s)
        {
            Log = new Logger(this);
            String answer = s;
            byte[] message;

            // Input that does not parse as hex is returned unchanged.
            if (SupportFunctions.TryHexStringToByteArray(s, out message))
            {
                if (TestPortCommandsNameSpace.TestPortCommands.InExtendedFormatMode)        //remove the header with source address and the header with new command and first address and length
                {
                    // Messages no longer than header plus checksum are returned unchanged.
                    if (message.Length > (1 + 4 + 1))
                    {
                        byte[] sub_message = new byte[message.Length - (1 + 4 + 1)];       //header 1 byte, length 2 bytes, Addres 2 bytes, and CS 1 bytes
                        // Extended mode drops bytes 0-4 and the checksum, so a 9-byte message
                        // keeps bytes 5-7.
                        for (int i = 5; i < (message.Length - 1); i++)	//don't want to include that last char, a checksum
                            sub_message[i - 5] = message[i];

                        answer = new ByteMessage(sub_message).ToSpacedString();
                    }
                }
                else                    //should be in standard mode
                {
                    if (message.Length > (1 + 1 + 1))
                    {
                        byte[] sub_message = new byte[message.Length - (1 + 1 + 1)];       //header 1 byte, length 1(16 bit...) byte, and CS 1 byte
                        // Standard mode drops bytes 0-1 and the checksum, so a 6-byte message
                        // keeps bytes 2-4.
                        for (int i = 2; i < (message.Length - 1); i++)	//don't want to include that last char, a checksum
                            sub_message[i - 2] = message[i];

                        answer = new ByteMessage(sub_message).ToSpacedString();
                    }
                }
            }

            return answer;
        }
    }
}
