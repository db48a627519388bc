/*
 * Gives the layout direction for the current UI culture: right-to-left when it is a specific
 * culture whose parent is "ar", and left-to-right otherwise.
 */
using Microsoft.Phone.Controls;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace RingToneMaker.Models
{
    public class FlowDirectionHelper
    {
        public FlowDirection FlowDirection
        {
            get
            {
                CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
                // The neutral "ar" culture itself fails this check and gets left-to-right.
                if (ci.IsNeutralCulture == false)
                {
 
                    switch (ci.Parent.Name)
                    {
                        case "ar":
                        return FlowDirection.RightToLeft;
                    }
                }
                return FlowDirection.LeftToRight;
            }
        }
    }
}
