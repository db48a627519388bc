/*
 * Chooses the jumper template for a group. The group keyed by the globe glyph gets
 * GlobalIndexTemplate and every other AlphaKeyGroup of ListItemMetaData gets NormalIndexTemplate.
 * Anything else goes to the base selection.
 */
using System;
using System.Windows;
using RingToneMaker.Models;
using Microsoft.Xna.Framework;

namespace RingToneMaker.Utils
{
    public class JumperTemplateSelector : IDataTemplate
    {
        /// <summary>
        /// Has to equal the glyph AlphaKeyGroup substitutes for "...", or the globe group is shown
        /// with the normal template.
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
