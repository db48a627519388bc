/*
 * Sorts items into alphabetical jump-list groups for a culture. One empty group is made for each
 * display name of the culture's grouping, with the "..." name shown as a globe. Each item's title
 * then picks its group by index, skipping a leading English article. Titles the grouping cannot
 * place go to the last group, and each group can then be sorted with the culture's comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Globalization;
using System.Globalization;
using RingToneMaker.Models;

namespace RingToneMaker.Utils
{
    public class AlphaKeyGroup<T> : List<T>
    {
        /// <summary>
        /// Shown in place of the "..." group name; the template selectors compare group keys
        /// against this same glyph.
        /// </summary>
        private const string GlobeGroupKey = "🌐";

        #region Constructor
        /// <summary>  
        /// Construct the AlphaKeyGroup with the specified key.  
        /// </summary>  
        /// <param name="key">The key of the AlphaKeyGroup.</param>  
        public AlphaKeyGroup(string key)
        {
            Key = key;
        }
        #endregion

        #region Public Properties
        /// <summary>  
        /// Gets the key value of the AlphaKeyGroup for display.  
        /// </summary>  
        public string Key { get; private set; }
        #endregion

        #region Private Method
        /// <summary>  
        /// Create the AlphaKeyGroups.  
        /// </summary>  
        /// <returns>The AlphaKeyGroups.</returns>  
        private static List<AlphaKeyGroup<T>> CreateGroups(SortedLocaleGrouping slg)
        {
            List<AlphaKeyGroup<T>> list = new List<AlphaKeyGroup<T>>();
            // Groups are added in GroupDisplayNames order, so a position in this list matches the
            // index that GetGroupIndex returns.
            foreach (string key in slg.GroupDisplayNames)
            {
                list.Add(new AlphaKeyGroup<T>(key
                    .Equals("...") ? AlphaKeyGroup<T>.GlobeGroupKey : key));
            }
            return list;
        }
        #endregion

        #region Public Method
        /// <summary>  
        /// Create the AlphaKeyGroups with the specified items and CultureInfo instance.  
        /// </summary>  
        /// <param name="items">The collection of items to group.</param>  
        /// <param name="ci">The CultureInfo instance.</param>  
        /// <param name="getKey">A delegate to retrieve the specified item key.</param>  
        /// <param name="sort">If true, the results are sorted.</param>  
        /// <returns>The AlphaKeyGroups.</returns>  
        public static List<AlphaKeyGroup<T>> CreateGroups(
            IEnumerable<T> items,
            CultureInfo ci,
            GetKeyDelegate getKey,
            bool sort)
        {
            //build an alpha-key group for each lets   
            SortedLocaleGrouping slg = new SortedLocaleGrouping(ci);
            List<AlphaKeyGroup<T>> list = CreateGroups(slg);

            //return the empty list of groups if there are no items to group  
            if (items == null)
            {
                return list;
            }

            //place the item in the appropriate group  
            foreach (T item in items)
            {
                int index = 0;

                // When the grouping supports phonetics, this block is skipped and index stays 0,
                // so the item goes into the first group.
                if (!slg.SupportsPhonetics)
                {
                    // The cast assumes each item is a ListItemMetaData.
                    ListItemMetaData listItem = item as ListItemMetaData;
                    string[] result = null;
                    if (listItem.ItemTitle != null)
                    {
                        result = listItem.ItemTitle.Split(' ');
                    }
                    else
                    { 
                        RingtoneMakerLogger.Log("null string");
                        // A single item with a null title makes the whole call log and return
                        // null, discarding any groups already filled.
                        return null;
                    }
                    
                    // Example: "The Beatles" splits into ["The","Beatles"], so its group comes
                    // from "Beatles" and lands under B; "Adele" or a lone "The" has one word and
                    // uses getKey instead.
                    if (result.Length == 1 || !IsStartedWithArticle(result[0]))
                    {
                        index = slg.GetGroupIndex(getKey(item));
                    }
                    else
                    {
                        index = slg.GetGroupIndex(result[1]);
                    }
 
                    if (index == -1)//nothing found; throw into custom bucket at the end  
                    {
                        index = list.Count - 1;
                    }
                }
               
                // The bounds check drops the item when the list is empty, because index would then
                // be -1.
                if (index >= 0 && index < list.Count)
                {
                    list[index].Add(item);
                }
            }

            if (sort)
            {
                foreach (AlphaKeyGroup<T> group in list)
                {
                    // Sorting uses getKey, not the word after an article, so "The Beatles" is
                    // ordered by its full key inside the B group.
                    group.Sort((c0, c1) => ci.CompareInfo.Compare(getKey(c0), getKey(c1)));
                }
            }
            return list;
        }

        private static bool IsStartedWithArticle(string firstWord)
        {
            // Matching is exact and case-sensitive against these spellings, so "tHe" is not
            // treated as an article.
            var articles = new String[] { "The", "the", "THE", "A", "a", "An", "AN", "an" };
            if (String.IsNullOrEmpty(firstWord)) { return false; }
            if (Array.IndexOf(articles, firstWord) < 0) { return false; }
            return true;
        }
        #endregion
        #region delegate

        /// <summary>  
        /// Delegate to retrieve the key from the items in the AlphaKeyGroup.  
        /// </summary>  
        /// <param name="item">The item to retrieve the key from.</param>  
        /// <returns>The key for the item.</returns>  
        public delegate string GetKeyDelegate(T item);
        #endregion
    }
}
