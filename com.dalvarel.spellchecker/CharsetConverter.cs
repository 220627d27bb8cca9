/*
 * Maps characters that still hold single-byte codes to Unicode code points, one character in and
 * one out, so the length is kept. It also reports whether a string contains any such code.
 * checkWin2Char and convertChar share the 192-to-255 range and the special codes, so a change to
 * one must be mirrored in the other.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace com.dalvarel.spellchecker
{
    class CharsetConverter
    {
        internal static string win2utf8(string txt)
        {
            StringBuilder resultBuilder = new StringBuilder();

            foreach(char c in txt)
            {
                resultBuilder.Append(convertChar(c));
            }

            return resultBuilder.ToString();
        }
		
		internal static bool checkWin2(String txt)
        {
            foreach (char c in txt)
            {
                if(checkWin2Char(c))
                {
                    return true;
                }
            }

            return false;
        }
		
		private static bool checkWin2Char(char ch)
        {
            int charCode = ch;

            List<int> specialCodes = new List<int> { 184, 168, 175, 191, 170, 186, 1111, 1031, 1108, 1028 };

            if (256 > charCode && charCode > 191)
            {
                return true;
            }

            if (specialCodes.Contains(charCode))
            {
                return true;
            }

            return false;
        }

        private static char convertChar(char ch)
        {
            int charCode = ch;
           

            // Six codes below 192 jump straight to targets above 255, so the shift below skips
            // them.
            switch(charCode)
            {
                case 184:charCode = 1105;break;
                case 168:charCode = 1025; break;
                case 175:charCode = 1198; break;
                case 191:charCode = 1199; break;
                case 170:charCode = 1256; break;
                case 186:charCode = 1257; break;         
            }

            if (256 > charCode && charCode > 191)
            {
                // 192 becomes 1040, and 255 becomes 1103.
                charCode = charCode + 848;
            }

            // No shifted value exceeds 1103, so this switch only changes characters that arrived
            // already holding one of these four codes.
            switch (charCode)
            {
                case 1111: charCode = 1199; break;
                case 1031: charCode = 1198; break;
                case 1108: charCode = 1257; break;
                case 1028: charCode = 1256; break;
            }

            return (char)charCode;
        }

    }
}
