/*
 * Transliterates lowercase Cyrillic letters to single Latin characters and back, one character at
 * a time, using one dictionary filled at construction. The forward direction looks each character
 * up as a key, while the reverse scans the values. Every value must therefore stay unique for a
 * round trip to return the original text. Case matters on the Latin side: 'e' and 'E' map back to
 * different letters.
 */
using System;
using System.Collections.Generic;

namespace com.dalvarel.spellchecker
{
    /// <summary>
    /// Cyrillic and Latin translator
    /// </summary>
    class CyrillicToLatin
    {
        /// <summary>
        /// Keys are Cyrillic letters plus four punctuation marks that map to themselves, and the
        /// values are all distinct.
        /// </summary>
        private readonly Dictionary<Char, Char> letterMap;

        /// <summary>
        /// CyrillicToLatin constructor
        /// </summary>
        internal CyrillicToLatin()
        {
            letterMap = new Dictionary<Char, Char>();
            loadMap();
        }

        /// <summary>
        /// Get key by value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private char getMapKeyByValue(Char value)
        {

            // A linear scan for each character. A character found in no value, such as an
            // uppercase Cyrillic or an unmapped Latin letter, is returned unchanged.
            foreach (KeyValuePair<Char, Char> valuePair in letterMap)
            {
                if (value.Equals(valuePair.Value))
                {
                    return valuePair.Key;
                }
            }
            return value;

        }

        /// <summary>
        /// Map is loaded
        /// </summary>
        private void loadMap()
        {
            letterMap.Add('а', 'a');
            letterMap.Add('б', 'b');
            letterMap.Add('в', 'v');
            letterMap.Add('г', 'g');
            letterMap.Add('д', 'd');
            letterMap.Add('е', 'E');
            letterMap.Add('ё', 'O');

            letterMap.Add('ж', 'j');
            letterMap.Add('з', 'z');

            letterMap.Add('и', 'i');
            letterMap.Add('й', 'I');


            letterMap.Add('к', 'k');
            letterMap.Add('л', 'l');
            letterMap.Add('м', 'm');
            letterMap.Add('н', 'n');
            letterMap.Add('о', 'o');
            letterMap.Add('ө', 'Q');

            letterMap.Add('п', 'p');
            letterMap.Add('р', 'r');
            letterMap.Add('с', 's');
            letterMap.Add('т', 't');
            letterMap.Add('у', 'u');
            letterMap.Add('ү', 'V');

            letterMap.Add('ф', 'f');
            letterMap.Add('х', 'h');
            letterMap.Add('ц', 'c');
            letterMap.Add('ч', 'C');
            letterMap.Add('ш', 'w');
            letterMap.Add('щ', 'W');

            letterMap.Add('ъ', 'X');
            letterMap.Add('ы', 'Y');
            letterMap.Add('ь', 'x');


            letterMap.Add('э', 'e');
            letterMap.Add('ю', 'U');
            letterMap.Add('я', 'y');

            // Because these map to themselves, they count as converted in cyrillicToLatin.
            letterMap.Add('-', '-');
            letterMap.Add('_', '_');
            letterMap.Add('.', '.');
            letterMap.Add(' ', ' ');

        }

        /// <summary>
        /// Convert latin to cyrillic
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        internal string latinToCyrillic(string str)
        {
            char ch;
            string result = "";

            for (int i = 0; i < str.Length; i++)
            {
                // For example, "saIn" becomes "сайн" because 'I' maps back to 'й'; an empty input
                // gives an empty string.
                ch = getMapKeyByValue(str[i]);
                result += ch.ToString();
            }
            return result;
        }


        /// <summary>
        /// Convert cyrillic to latin
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        internal string cyrillicToLatin(string str)
        {
            string result="";
            bool isComplete = false;

            for (int i = 0; i < str.Length; i++)
            {
                // Unmapped characters, including uppercase Cyrillic, are copied unchanged.
                if (letterMap.ContainsKey(str[i]))
                {
                    char ch = letterMap[str[i]];
                    result += ch.ToString();
                    isComplete = true;
                }
                else
                {
                    result += str[i].ToString();
                }
            }

            // If nothing was mapped the result is empty: "ABC" gives "", but "ABC д" gives "ABC d"
            // because the space and 'д' are in the map.
            if (!isComplete)
            {
                result = "";
            }

            return result;
        }
        
    }
}
