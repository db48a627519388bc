/*
 * Stand-in for the phone itself: starts the app as the phone does (App, Launching, the manifest's
 * start page), takes one command at a time the way a finger would, and prints the screen: the page,
 * its visible texts, list items with numbers, pivot items, app bar buttons and menu items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using PhoneStandIn;
using RingtoneMakerRuntime;

namespace PhoneHost
{
    public class ConsolePhone
    {
        private Dispatcher dispatcher;

        public bool LightTheme { get; set; }
        public bool NoDriver { get; set; }
        public string LibraryFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "PhoneLibrary");
        public TextWriter Output { get; set; } = Console.Out;
        public bool IsRunning { get; private set; }

        public PhoneApplicationFrame Frame { get { return PhoneApplicationFrame.Current; } }
        public PhoneApplicationPage Page { get { return Frame.Content as PhoneApplicationPage; } }

        /// <summary>
        /// Starts the app and shows its start page.
        /// </summary>
        public void Start()
        {
            Device.Out = Output;
            // The culture is fixed to en-US for every run, whereas a phone runs the app in the
            // language and region the user has chosen.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            // The theme comes from the LightTheme flag set before Start, whereas a phone takes it
            // from the user's theme setting and the app cannot choose it.
            Device.IsLightTheme = LightTheme;
            WindowsPhoneRuntimeComponent.DriverInstalled = !NoDriver;
            MediaDatabase.Folder = LibraryFolder;
            IsolatedStorageSettings.Reset();
            // The app reads its manifest from its install folder.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            dispatcher = Deployment.Current.Dispatcher;
            dispatcher.Clear();
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(dispatcher));

            new RingToneMaker.App();
            PhoneApplicationService.Current.RaiseLaunching();
            Frame.Navigate(new Uri("/" + StartPage(), UriKind.Relative));
            dispatcher.Run(false, false);
            IsRunning = true;
        }

        private static string StartPage()
        {
            XDocument manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
            return (string)manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage");
        }

        /// <summary>
        /// Carries out one command line; returns false when it is not understood.
        /// </summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : null;
            switch (words[0])
            {
                case "screen":
                    break;
                case "tap":
                    Find<UIElement>(arg).RaiseTap();
                    break;
                case "pick":
                    Pick(Find<LongListSelector>(arg), line.Trim().Split(new[] { ' ' }, 3)[2]);
                    break;
                case "pivot":
                    Pivot pivot = Find<Pivot>(null);
                    pivot.SelectedItem = pivot.Items.OfType<PivotItem>().First(p => p.Name == arg || string.Equals(p.Header as string, line.Trim().Substring(6), StringComparison.OrdinalIgnoreCase));
                    break;
                case "type":
                    TextBox box = Find<TextBox>(arg);
                    box.Text = rest ?? "";
                    box.RaiseKeyUp(new KeyEventArgs { Key = Key.Unknown });
                    break;
                case "key":
                    Find<UIElement>(arg).RaiseKeyUp(new KeyEventArgs { Key = (Key)Enum.Parse(typeof(Key), rest, true) });
                    break;
                case "button":
                    PressBarItem(line.Trim().Substring(7));
                    break;
                case "click":
                    Find<Button>(arg).RaiseClick();
                    break;
                case "toggle":
                    ToggleSwitch toggle = Find<ToggleSwitch>(arg);
                    toggle.IsChecked = toggle.IsChecked != true;
                    break;
                case "set":
                    object target = Find<FrameworkElement>(arg);
                    var property = target.GetType().GetProperty("Value") ?? target.GetType().GetProperty("Text");
                    property.SetValue(target, property.PropertyType == typeof(double) ? (object)double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) : rest);
                    break;
                case "back":
                    if (!Frame.PressBack())
                    {
                        Close();
                        return true;
                    }
                    break;
                case "wait":
                    dispatcher.Run(true, true);
                    break;
                case "quit":
                    Close();
                    return true;
                default:
                    return false;
            }
            dispatcher.Run(true, false);
            return true;
        }

        /// <summary>
        /// The app closes: Closing is raised and the settings store is saved, as the phone does.
        /// </summary>
        public void Close()
        {
            if (!IsRunning)
            {
                return;
            }
            PhoneApplicationService.Current.RaiseClosing();
            dispatcher.Run(false, false);
            IsolatedStorageSettings.ApplicationSettings.Save();
            IsRunning = false;
            Output.WriteLine("[phone] app closed");
        }

        private void Pick(LongListSelector list, string which)
        {
            IList<object> items = list.Items;
            int number;
            object item = int.TryParse(which, out number)
                ? items[number - 1]
                : list.Containers.Where(c => c.ItemKind == LongListSelectorItemKind.Item)
                      .First(c => Texts(c).FirstOrDefault() == which).DataContext;
            list.SelectedItem = item;
            list.RaiseTap();
        }

        private void PressBarItem(string text)
        {
            IApplicationBar bar = Page.ApplicationBar;
            if (bar == null || !bar.IsVisible)
            {
                throw new InvalidOperationException("no application bar");
            }
            var item = bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>())
                .First(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (!item.IsEnabled)
            {
                throw new InvalidOperationException(text + " is disabled");
            }
            item.RaiseClick();
        }

        /// <summary>
        /// The shown element of that name and type (the first of the type without a name).
        /// </summary>
        public T Find<T>(string name) where T : class
        {
            T found = Elements(Page, true).OfType<T>().FirstOrDefault(e => name == null || (e as FrameworkElement)?.Name == name);
            if (found == null)
            {
                throw new InvalidOperationException("nothing named " + name + " on the screen");
            }
            return found;
        }

        private static IEnumerable<object> Elements(object root, bool shownOnly)
        {
            var element = root as FrameworkElement;
            if (element == null)
            {
                yield break;
            }
            if (shownOnly && element.Visibility == Visibility.Collapsed)
            {
                yield break;
            }
            yield return element;
            IEnumerable<object> children = element.LogicalChildren;
            var pivot = element as Pivot;
            if (pivot != null && shownOnly)
            {
                children = pivot.SelectedItem == null ? new object[0] : new[] { pivot.SelectedItem };
            }
            foreach (object child in children.ToList())
            {
                foreach (object e in Elements(child, shownOnly))
                {
                    yield return e;
                }
            }
        }

        private static IEnumerable<string> Texts(object root)
        {
            return Elements(root, true).OfType<TextBlock>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t));
        }

        public string Screen()
        {
            var text = new StringBuilder();
            PhoneApplicationPage page = Page;
            text.AppendLine("== " + page.GetType().Name + " ==");
            Print(page.Content, text, "");
            IApplicationBar bar = page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                text.AppendLine("[app bar] buttons: " + string.Join(" | ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(b => b.Text))
                    + "  menu: " + string.Join(" | ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(b => b.Text)));
            }
            return text.ToString();
        }

        private static void Print(object node, StringBuilder text, string indent)
        {
            var element = node as FrameworkElement;
            if (element == null || element.Visibility == Visibility.Collapsed)
            {
                return;
            }
            string label = element.Name != null ? " " + element.Name : "";
            var brush = (element as Panel)?.Background as ImageBrush;
            if (brush != null && brush.ImageSource is BitmapImage)
            {
                text.AppendLine(indent + "[art" + label + "] " + ((BitmapImage)brush.ImageSource).UriSource);
            }
            switch (element)
            {
                case TextBlock block:
                    if (!string.IsNullOrEmpty(block.Text))
                    {
                        text.AppendLine(indent + block.Text);
                    }
                    return;
                case TextBox box:
                    text.AppendLine(indent + "[textbox" + label + "] " + box.Text);
                    return;
                case ProgressBar bar:
                    text.AppendLine(indent + "[progress" + label + "]");
                    return;
                case Image image:
                    if (image.Source != null)
                    {
                        text.AppendLine(indent + "[art" + label + "]");
                    }
                    return;
                case Slider slider:
                    text.AppendLine(indent + "[slider" + label + "] " + slider.Value + " of " + slider.Maximum);
                    return;
                case MediaElement media:
                    text.AppendLine(indent + "[media" + label + "] " + media.CurrentState + " at " + media.Position);
                    return;
                case ToggleSwitch toggle:
                    text.AppendLine(indent + "[toggle" + label + "] " + toggle.Header + " " + (toggle.IsChecked == true ? "on" : "off"));
                    return;
                case Button button:
                    text.AppendLine(indent + "[button" + label + "] " + button.Content);
                    return;
                case ListBoxItem item:
                    text.AppendLine(indent + "[item" + label + "] " + item.Content);
                    return;
                case Pivot pivot:
                    text.AppendLine(indent + "[pivot" + label + "] " + string.Join(" | ", pivot.Items.OfType<PivotItem>()
                        .Select(p => (p == pivot.SelectedItem ? "*" : "") + (p.Header ?? p.Name))));
                    Print(pivot.SelectedItem, text, indent);
                    return;
                case LongListSelector list:
                    text.AppendLine(indent + "[list" + label + "]");
                    int number = 0;
                    foreach (ContentPresenter container in list.Containers)
                    {
                        string shown = string.Join(" - ", Texts(container));
                        if (container.ItemKind == LongListSelectorItemKind.GroupHeader)
                        {
                            text.AppendLine(indent + "  " + shown);
                        }
                        else
                        {
                            bool art = Elements(container, true).OfType<Image>().Any(i => i.Source != null);
                            text.AppendLine(indent + "    " + (++number) + ". " + shown + (art ? " [art]" : ""));
                        }
                    }
                    return;
            }
            foreach (object child in element.LogicalChildren)
            {
                Print(child, text, indent);
            }
        }
    }
}
