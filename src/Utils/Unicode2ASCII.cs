/*
 * Replaces the five lowercase accented letters listed in repl with plain ASCII letters and leaves
 * every other character unchanged, uppercase forms included; e.g. "smörgås" becomes "smorgas".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RingToneMaker.Utils
{   
    class Unicode2ASCII
    {
        static Dictionary<char, char> repl = new Dictionary<char, char>()
             { 
                {'å', 'a'},
                {'ä', 'a'},
                 {'é',  'e'},
                 {'ø', 'o'},
                 {'ö', 'o'}
              };
        /// <summary>
        /// Convert a text field. Only converts the characters that appear in repl
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Convert(string input)
        {
            // Characters are mapped one by one, so the result always has the same length as the
            // input.
            var res = input.Select(c => { char d; return repl.TryGetValue(c, out d) ? d : c; });
            return new string(res.ToArray());
        }
    }
}
