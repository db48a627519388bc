/*
 * Stand-in for the phone's theme resources: the values of the dark theme, or of the light theme
 * when the host runs with --light, put into every new application's resources.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PhoneStandIn
{
    /// <summary>
    /// Fills in only colour and brush resources plus the theme visibility and opacity keys, with
    /// one fixed accent for both themes. The phone also supplies font and size resources and takes
    /// its accent from the user's setting.
    /// </summary>
    internal static class Theme
    {
        // name: dark ARGB, light ARGB
        private static readonly Dictionary<string, uint[]> Colors = new Dictionary<string, uint[]>
        {
            { "Background", new uint[] { 0xff000000, 0xffffffff } },
            { "Foreground", new uint[] { 0xffffffff, 0xde000000 } },
            { "Chrome", new uint[] { 0xff1f1f1f, 0xffdddddd } },
            { "ContrastForeground", new uint[] { 0xff000000, 0xffffffff } },
            { "ContrastBackground", new uint[] { 0xffffffff, 0xde000000 } },
            { "Disabled", new uint[] { 0x66ffffff, 0x4d000000 } },
            { "Subtle", new uint[] { 0x99ffffff, 0x66000000 } },
            { "TextCaret", new uint[] { 0xff000000, 0xde000000 } },
            { "TextBox", new uint[] { 0xbfffffff, 0x26000000 } },
            { "TextBoxForeground", new uint[] { 0xff000000, 0xde000000 } },
            { "TextBoxEditBackground", new uint[] { 0xffffffff, 0x00000000 } },
            { "TextBoxEditBorder", new uint[] { 0xffffffff, 0xde000000 } },
            { "TextBoxReadOnly", new uint[] { 0x77000000, 0x2e000000 } },
            { "Semitransparent", new uint[] { 0xaa000000, 0xaadddddd } },
            { "Inactive", new uint[] { 0x33ffffff, 0x33000000 } },
            { "InverseInactive", new uint[] { 0xffcccccc, 0xffe5e5e5 } },
            { "InverseBackground", new uint[] { 0xffffffff, 0xffdddddd } },
            { "Border", new uint[] { 0xbfffffff, 0x99000000 } },
            { "Accent", new uint[] { 0xff1ba1e2, 0xff1ba1e2 } },
        };

        internal static void Fill(ResourceDictionary resources, bool light)
        {
            int i = light ? 1 : 0;
            foreach (var pair in Colors)
            {
                uint v = pair.Value[i];
                Color color = Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
                resources["Phone" + pair.Key + "Color"] = color;
                resources["Phone" + pair.Key + "Brush"] = new SolidColorBrush(color);
            }
            resources["PhoneDarkThemeVisibility"] = light ? Visibility.Collapsed : Visibility.Visible;
            resources["PhoneLightThemeVisibility"] = light ? Visibility.Visible : Visibility.Collapsed;
            resources["PhoneDarkThemeOpacity"] = light ? 0.0 : 1.0;
            resources["PhoneLightThemeOpacity"] = light ? 1.0 : 0.0;
        }
    }
}
