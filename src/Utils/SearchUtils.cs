/*
 * Matches search text against displayed text. highlightedLetters marks which characters of a text
 * match each space-separated search word, using a culture-aware comparison that ignores case,
 * accents, kana type and width. CatchTheQuery decides whether every query word is found inside its
 * own word of the target. The two methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace RingToneMaker.Utils
{
    class SearchUtils
    {
        /// <summary>
        /// Returns one flag per character of itemText. markedCount sums the lengths of the words
        /// found, wordCount is the number of search words, and textIndex is left at the last word's
        /// match position or -1.
        /// </summary>
        public static bool[] highlightedLetters(string itemText, string searchText, out int markedCount, out int wordCount, ref int textIndex)
        {
            CompareInfo compare = CultureInfo.CurrentUICulture.CompareInfo;

            int bolded_txt_count = 0;
            string[] textArray;
            int spaceIndex = searchText.IndexOf(' ');
            
            // Splitting happens only when the first space is past index 0, so a search text that
            // starts with a space is treated as one whole word.
            if (spaceIndex > 0)
            {
                textArray = searchText.Split(' ');
            }
            else
            {
                textArray = new string[1];
                textArray[0] = searchText;
            }
            
            bool[] highlightArray = new bool[itemText.Length];

            foreach (var word in textArray)
            {
                textIndex = compare.IndexOf(itemText, word, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth);

                // While the match starts on a character that is already highlighted, the search
                // runs again from one place further right.
                while (textIndex > -1 && highlightArray[textIndex])
                    textIndex = compare.IndexOf(itemText, word, textIndex + 1, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth);

                if (textIndex > 0)
                {
                    char prev = itemText[textIndex - 1];
                    // A match preceded by a letter sits inside a word, so search again further on
                    // until a match starts a word. E.g. "Anna Nash" with "na": the first hit at 2
                    // follows 'n', the next at 5 follows a space, so characters 5 and 6 get
                    // marked.
                    while (Char.IsLetter(prev) && textIndex != -1 && textIndex+1 <itemText.Length)
                    {
                        textIndex = compare.IndexOf(itemText, word, textIndex+1, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth);
                        if (textIndex != -1) {
                            prev = itemText[textIndex - 1];
                        }
                    }

                }

                if (textIndex > -1)
                {
                    for (int i = 0; i < word.Length; i++)
                    {
                        highlightArray[textIndex + i] = true;
                        bolded_txt_count++;
                    }
                }
            }
            markedCount = bolded_txt_count;
            wordCount = textArray.Count();

            return highlightArray;
        }

        /// <summary>
        /// Lowercases both strings, then for each query word looks for a target word that is at
        /// least as long, starts with the same letter and contains it. A used target word is
        /// removed, so two query words can't share it. E.g. "Love Story" with "st lo" gives true,
        /// and with "ov" gives false.
        /// </summary>
        public static bool CatchTheQuery(string Target, string Query)
        {
            string mTarget = Target.ToLower() ;
            string mQuery = Query.ToLower();
            // Trivial case: empty query matches anything
            if (String.IsNullOrEmpty(mQuery))
                return true;

            // Another trivial case
            if (String.IsNullOrEmpty(mTarget) || mTarget.Length < mQuery.Length)
                return false;

            List<string> targetWords = new List<string>();
            List<string> queryWords = new List<string>();

            string[] targetArr = mTarget.Split(' ');
            string[] queryArr = mQuery.Split(' ');

            foreach (var s in targetArr)
            {
                if (!String.IsNullOrEmpty(s))
                    targetWords.Add(s);
            }
                
            foreach (var q in queryArr)
            {
                if (!String.IsNullOrEmpty(q))
                    queryWords.Add(q);
            }

            // A query made only of spaces passes the empty check but leaves queryWords empty, so
            // this loop is skipped and false is returned.
            for (int i = 0; i < queryWords.Count; i++)
            {
                var firstLetter = queryWords[i].Substring(0, 1);
                bool found = false;
                foreach (var t in targetWords)
                {
                    if (t.Length >= queryWords[i].Length)
                    {
                        if (t.Substring(0, 1) == firstLetter)
                        {
                            if (t.Contains(queryWords[i]))
                            {
                                if (i == queryWords.Count - 1)
                                    return true;
                                found = true;
                                targetWords.Remove(t);
                                break;
                            }
                            else
                            {
                                found = false;
                            }
                        }
                    }
                }
                if (!found)
                    return false;
            }

            // Something went wrong.
            return false;
        }
    }
}
