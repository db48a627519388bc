/*
 * Picks the jump-list index template for a group. The globe-keyed group gets GlobalIndexTemplate
 * and any other AlphaKeyGroup of ListItemMetaData gets NormalIndexTemplate. Any other item falls
 * back to the base selection.
 */
using System;
using System.Windows;
using RingToneMaker.Models;
using Microsoft.Xna.Framework;

namespace RingToneMaker.Utils
{
    public class GroupIndexTemplateSelector : IDataTemplate
    {
        /// <summary>
        /// Must match the globe glyph in AlphaKeyGroup exactly, or the globe group gets the normal
        /// template.
        /// </summary>
        private readonly string GlobeGroupKey = "🌐";
        public DataTemplate NormalIndexTemplate { get; set; }

        public DataTemplate GlobalIndexTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var group = item as AlphaKeyGroup<ListItemMetaData>;
            if (group != null)
            {
                if (group.Key.Equals(GlobeGroupKey))
                {
                    return GlobalIndexTemplate;
                }
                else
                {
                    return NormalIndexTemplate;
                }

            }
            return base.SelectTemplate(item, container);
        }

    }
}
