/*
 * Recognises a scanner reply that is exactly one control byte in hex text: each method deletes all
 * spaces and compares the remainder ordinally with one two-digit code, returning false otherwise.
 */
using System;

namespace Scanalyzer
{
    class CheckScannerHexResponse
    {
        public bool isENQ(String response)
        {
            // Case-sensitive exact match, so " 0 5 " passes but "0505" or "5" fails; a null
            // response throws in Replace.
            if (!String.Equals(response.Replace(" ", ""), "05"))
                return false;

            return true;
        }

        public bool isACK(String response)
        {
            if (!String.Equals(response.Replace(" ", ""), "06"))
                return false;

            return true;
        }

        public bool isCAN(String response)
        {
            if (!String.Equals(response.Replace(" ", ""), "18"))
                return false;

            return true;
        }

        public bool isBEL(String response)
        {
            if (!String.Equals(response.Replace(" ", ""), "07"))
                return false;

            return true;
        }

        /// <summary>
        /// Static, unlike the four methods above, so it needs no instance.
        /// </summary>
        public static bool isNAK(String response)
        {
            if (!String.Equals(response.Replace(" ", ""), "15"))
                return false;

            return true;
        }
		
		public static bool isSYN(String response)
		{
			if (!String.Equals(response.Replace(" ", ""), "16"))
				return false;
			
			return true;
		}
    }
}
