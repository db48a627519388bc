/*
 * Forces dark theme colours onto an app running in the light theme. ThemeManager holds a fixed
 * table of theme resource names and values. When the phone is not already dark, ApplyTheme writes
 * each value into the application's "Phone" resources through ThemeValue, then paints the root
 * frame and the system tray of the current page and of every later page. CreateApplicationBar
 * builds matching bars only after that has happened, and the applied flag limits the work to one
 * run.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using System.Windows.Controls;

namespace RingToneMaker.Utils
{
    /// <summary>
    /// 判断当前状态是否是处于Dark或者Light,并切对相应的颜色值,
    /// 取值参考：
    /// http://msdn.microsoft.com/zh-cn/library/windowsphone/develop/hh202916.aspx
    /// </summary>
    public class ThemeValue
    {
        /// <summary>
        /// Either a Color, applied through the matching Color and Brush resources, or any other
        /// object, which replaces the resource under the plain key.
        /// </summary>
        private object value;

        public ThemeValue(object value)
        {
            this.value = value;
        }

        public void ApplyValue(string prefix)
        {
            // The dictionary key becomes the resource name, so "Background" targets
            // PhoneBackgroundColor and PhoneBackgroundBrush, and "DarkThemeOpacity" targets
            // PhoneDarkThemeOpacity.
            string key = "Phone" + prefix;
            if (value is Color)
            {

                if (Application.Current.Resources[key + "Color"] != null)
                {
                    // Color is a struct, so c is an unboxed copy. The new channels reach the UI
                    // only when c is assigned to the existing brush, while the key+"Color" entry
                    // keeps its old value. If either resource is missing, that step is skipped.
                    var c = (Color)Application.Current.Resources[key + "Color"];
                    c.A = ((Color)value).A;
                    c.B = ((Color)value).B;
                    c.G = ((Color)value).G;
                    c.R = ((Color)value).R;
                    if (Application.Current.Resources[key + "Brush"] != null)
                    {
                        var b = (SolidColorBrush)Application.Current.Resources[key + "Brush"];
                        b.Color = c;
                    }
                }
            }
            else
            {
                // Remove comes first because Add rejects a key that is already present.
                Application.Current.Resources.Remove(key);
                Application.Current.Resources.Add(key, value);
            }
        }

        public object GetValue()
        {
            return this.value;
        }
    }



    /// <summary>
    /// 主题管理工具类。
    /// 目标：该类的所有APIs应该只在app的启动过程中处理一次就可以了，不需要去调用。
    /// API注释参考微软给的Metro Style Sample的代码。
    /// 从微软示例程序中拷贝的一个类，http://code.msdn.microsoft.com/wpapps/Guide-for-developing-Metro-ef0738ca/
    /// </summary>
    public static class ThemeManager
    {
        //颜色字典
        private static Dictionary<string, ThemeValue> valueAndColorDict;
        //是否已笑应用到
        private static bool applied;
        /// <summary>
        /// Colours are written as 0xAARRGGBB and split by UIntToColor. The last four entries are a
        /// Visibility and doubles, so they take the non-colour path in ApplyValue.
        /// </summary>
        static ThemeManager()
        {
            valueAndColorDict = new Dictionary<string, ThemeValue>();
            valueAndColorDict["Background"] = new ThemeValue(UIntToColor(0xff000000));
            valueAndColorDict["Foreground"] = new ThemeValue(UIntToColor(0xffffffff));
            valueAndColorDict["Chrome"] = new ThemeValue(UIntToColor(0xff1f1f1f));
            valueAndColorDict["ContrastForeground"] = new ThemeValue(UIntToColor(0xff000000));
            valueAndColorDict["ContrastBackground"] = new ThemeValue(UIntToColor(0xffffffff));
            valueAndColorDict["Disabled"] = new ThemeValue(UIntToColor(0x66ffffff));
            valueAndColorDict["Subtle"] = new ThemeValue(UIntToColor(0x99ffffff));
            valueAndColorDict["TextCaret"] = new ThemeValue(UIntToColor(0xff000000));
            valueAndColorDict["TextBox"] = new ThemeValue(UIntToColor(0xbfffffff));
            valueAndColorDict["TextBoxForeground"] = new ThemeValue(UIntToColor(0xff000000));
            valueAndColorDict["TextBoxEditBackground"] = new ThemeValue(UIntToColor(0xffffffff));
            valueAndColorDict["TextBoxEditBorder"] = new ThemeValue(UIntToColor(0xffffffff));
            valueAndColorDict["TextBoxReadOnly"] = new ThemeValue(UIntToColor(0x77000000));
            valueAndColorDict["Semitransparent"] = new ThemeValue(UIntToColor(0xaa000000));
            valueAndColorDict["Inactive"] = new ThemeValue(UIntToColor(0x33ffffff));
            valueAndColorDict["InverseInactive"] = new ThemeValue(UIntToColor(0xffcccccc));
            valueAndColorDict["InverseBackground"] = new ThemeValue(UIntToColor(0xffffffff));
            valueAndColorDict["Border"] = new ThemeValue(UIntToColor(0xbfffffff));
            valueAndColorDict["DarkThemeVisibility"] = new ThemeValue(Visibility.Visible);
            valueAndColorDict["LightThemeVisibility"] = new ThemeValue(Visibility.Collapsed);
            valueAndColorDict["DarkThemeOpacity"] = new ThemeValue(1.0);
            valueAndColorDict["LightThemeOpacity"] = new ThemeValue(0.0);
        }
    
        //应用黑色主题
        public static void ApplyTheme()
        {
            // applied is set only when the theme was actually written. On a dark phone it stays
            // false, every call re-checks the opacity, and CreateApplicationBar returns plain
            // bars.
            if (applied)
            {
                return;
            }
            if (!IsDarkThemeAlready())
            {
                // dark theme 才需要改变主题色
                foreach (string key in valueAndColorDict.Keys)
                {
                    valueAndColorDict[key].ApplyValue(key);
                }
                ApplyThemeToPage();
                applied = true;
            }
        }

        //通过不断的获取顶层的Page来设置颜色
        private static void ApplyThemeToPage()
        {
            // When RootVisual is missing or is a Canvas, the method re-queues itself on the
            // dispatcher and retries on each pass until another root element is set.
            UIElement element = Application.Current.RootVisual;
            if (element != null && !(element is Canvas))
            {
                //这种情况下到了状态改变的界面，可以直接改颜色并且响应状态改变
                Control control = element as Control;
                if (control != null)
                {
                    control.Background = new SolidColorBrush((Color)valueAndColorDict["Background"].GetValue());
                }
                // The Navigated handler is attached only once, since applied prevents a second
                // run. It recolours the system tray of each page navigated to, and the current
                // page is handled right after.
                PhoneApplicationFrame frame = element as PhoneApplicationFrame;
                if (frame != null)
                {
                    //当状态栏的UI改变时，修改背景和前景色
                    frame.Navigated += (s, e) =>
                    {
                        PhoneApplicationPage navigatedPage = e.Content as PhoneApplicationPage;
                        if (navigatedPage != null)
                        {
                            SetSystemComponentsColor(navigatedPage);
                        }
                    };
                    PhoneApplicationPage page = (frame.Content as PhoneApplicationPage);
                    SetSystemComponentsColor(page);
                }
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ApplyThemeToPage();
                });
            }
        }

        //修改系统栏的颜色
        private static void SetSystemComponentsColor(PhoneApplicationPage page)
        {
            if (page != null)
            {
                SystemTray.SetBackgroundColor(page, (Color)valueAndColorDict["Background"].GetValue());
                SystemTray.SetForegroundColor(page, (Color)valueAndColorDict["Foreground"].GetValue());
            }
        }

        ///
        /// 如果手机是DarkTheme
        //
        private static bool IsDarkThemeAlready()
        {
            // Exactly 1.0, the value the table gives for dark, counts as the dark theme; the cast
            // throws if the resource is missing or is not a double.
            double opacity = (double)Application.Current.Resources["PhoneDarkThemeOpacity"];
            return opacity == 1.0;
        }

        /// <summary>
        /// 创建ApplicationBar
        /// </summary>
        /// <returns></returns>
        public static ApplicationBar CreateApplicationBar()
        {
            ApplicationBar bar = new ApplicationBar();
            // Bars take the theme colours only when ApplyTheme changed the theme; otherwise the
            // system defaults are kept.
            if (applied)
            {
                bar.BackgroundColor = (Color)valueAndColorDict["Chrome"].GetValue();
                bar.ForegroundColor = (Color)valueAndColorDict["Foreground"].GetValue();
                bar.Opacity = 0.99;
            }
            return bar;
        }

        private static Color UIntToColor(uint argb)
        {
            // Each channel is masked and shifted down into a byte; e.g. 0x66ffffff gives A=0x66
            // and R=G=B=0xff.
            return Color.FromArgb((byte)((argb & 0xff000000) >> 24),
                (byte)((argb & 0xff0000) >> 16),
                (byte)((argb & 0xff00) >> 8),
                (byte)((argb & 0xff) >> 0));
        }

    }
}
