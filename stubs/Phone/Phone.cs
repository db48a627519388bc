/*
 * Stand-in for the phone's own namespaces (Microsoft.Phone.*, Microsoft.Devices) and Silverlight
 * navigation: the frame with its back stack and page events, pages with their application bar,
 * the phone's controls (LongListSelector, Pivot, ToggleSwitch), the application service events,
 * the tasks, device facts and locale grouping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneStandIn;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Imitates the phone's navigation, controls, shell, tasks and device facts on top of the
    /// host's dispatcher and XAML loader. A Navigate or GoBack call on the frame is queued on the
    /// dispatcher. The frame then lets the current page cancel leaving, and either creates a page
    /// through XamlLoader or reuses the live page kept on the back stack. Show sets the content,
    /// runs OnNavigatedTo, raises Navigated, then raises Unloaded on the old page and Loaded on the
    /// new one.
    /// </summary>
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode)
        {
            Content = content;
            Uri = uri;
            NavigationMode = mode;
            // IsNavigationInitiator is always true in this stub; on the phone it is false when the
            // navigation comes from outside the app, such as a return from another app.
            IsNavigationInitiator = true;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public bool IsNavigationInitiator { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
        }

        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public class JournalEntry
    {
        public JournalEntry(Uri source) { Source = source; }
        public Uri Source { get; private set; }
    }

    public class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }

        public bool CanGoBack { get { return frame.CanGoBack; } }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }

        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public JournalEntry RemoveBackEntry() { return frame.RemoveBackEntry(); }
    }
}

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The root frame: it creates a page for each new navigation, keeps earlier pages on the back
    /// stack and raises the page events in the phone's order. Navigation runs through the
    /// dispatcher, as on the phone.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly List<Tuple<Uri, PhoneApplicationPage>> backStack = new List<Tuple<Uri, PhoneApplicationPage>>();

        public PhoneApplicationFrame()
        {
            NavigationService = new NavigationService(this);
            Current = this;
        }

        /// <summary>
        /// The app's frame, which the phone navigates to the start page.
        /// </summary>
        internal static PhoneApplicationFrame Current { get; private set; }

        public NavigationService NavigationService { get; private set; }
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack
        {
            get { return backStack.Select(e => new JournalEntry(e.Item1)).Reverse().ToList(); }
        }

        public event NavigatedEventHandler Navigated;

        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => NavigateNow(source));
            return true;
        }

        public void GoBack()
        {
            // With an empty back stack this GoBack does nothing, because GoBackNow just returns;
            // Silverlight's NavigationService.GoBack throws InvalidOperationException when there
            // is no entry to go back to.
            Deployment.Current.Dispatcher.BeginInvoke(() => GoBackNow());
        }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0)
            {
                return null;
            }
            var last = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return new JournalEntry(last.Item1);
        }

        private void NavigateNow(Uri source)
        {
            var oldPage = Content as PhoneApplicationPage;
            if (oldPage != null && !oldPage.LeaveFor(source, NavigationMode.New))
            {
                return;
            }
            var page = (PhoneApplicationPage)XamlLoader.CreatePage(source);
            if (oldPage != null)
            {
                backStack.Add(Tuple.Create(CurrentSource, oldPage));
            }
            Show(page, source, oldPage, NavigationMode.New);
        }

        private void GoBackNow()
        {
            if (backStack.Count == 0)
            {
                return;
            }
            var oldPage = Content as PhoneApplicationPage;
            var entry = backStack[backStack.Count - 1];
            if (oldPage != null && !oldPage.LeaveFor(entry.Item1, NavigationMode.Back))
            {
                return;
            }
            backStack.RemoveAt(backStack.Count - 1);
            Show(entry.Item2, entry.Item1, oldPage, NavigationMode.Back);
        }

        private void Show(PhoneApplicationPage page, Uri source, PhoneApplicationPage oldPage, NavigationMode mode)
        {
            CurrentSource = source;
            Content = page;
            page.Arrive(this, source, mode);
            Navigated?.Invoke(this, new NavigationEventArgs(page, source, mode));
            if (oldPage != null)
            {
                oldPage.RaiseUnloaded();
            }
            page.RaiseLoaded();
        }

        /// <summary>
        /// The hardware back key: the page may cancel it; otherwise the frame goes back, and with
        /// nothing to go back to the app closes.
        /// </summary>
        internal bool PressBack()
        {
            var page = Content as PhoneApplicationPage;
            var args = new CancelEventArgs();
            if (page != null)
            {
                page.BackKeyPress(args);
            }
            if (args.Cancel)
            {
                return true;
            }
            if (!CanGoBack)
            {
                return false;
            }
            GoBackNow();
            return true;
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        private NavigationService navigationService;

        public NavigationService NavigationService { get { return navigationService; } }
        public NavigationContext NavigationContext { get; private set; } = new NavigationContext(new Dictionary<string, string>());
        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void Arrive(PhoneApplicationFrame frame, Uri source, NavigationMode mode)
        {
            navigationService = frame.NavigationService;
            var query = new Dictionary<string, string>();
            string text = source.OriginalString;
            int mark = text.IndexOf('?');
            if (mark >= 0)
            {
                foreach (string pair in text.Substring(mark + 1).Split('&').Where(p => p.Length > 0))
                {
                    string[] parts = pair.Split(new[] { '=' }, 2);
                    query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
                }
            }
            NavigationContext = new NavigationContext(query);
            OnNavigatedTo(new NavigationEventArgs(this, source, mode));
        }

        internal bool LeaveFor(Uri target, NavigationMode mode)
        {
            var args = new NavigatingCancelEventArgs(target, mode);
            OnNavigatingFrom(args);
            if (args.Cancel)
            {
                return false;
            }
            OnNavigatedFrom(new NavigationEventArgs(this, target, mode));
            return true;
        }

        internal void BackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }
    }

    public class ItemRealizationEventArgs : EventArgs
    {
        public ItemRealizationEventArgs(ContentPresenter container) { Container = container; }
        public ContentPresenter Container { get; private set; }
    }

    public enum LongListSelectorItemKind { Item, GroupHeader }

    /// <summary>
    /// Realizes one container per item (and per group header when grouping is on) from the item
    /// template, with the item as its data context, and raises ItemRealized for it.
    /// </summary>
    public class LongListSelector : Control
    {
        private IList itemsSource;
        private object selectedItem;
        private readonly List<ContentPresenter> containers = new List<ContentPresenter>();

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public bool IsGroupingEnabled { get; set; }
        public bool HideEmptyGroups { get; set; }

        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler<ItemRealizationEventArgs> ItemRealized;
        public event EventHandler<ItemRealizationEventArgs> ItemUnrealized;

        public IList ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                Realize();
            }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                object old = selectedItem;
                selectedItem = value;
                if (!Equals(old, value))
                {
                    SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                        old == null ? new object[0] : new[] { old }, value == null ? new object[0] : new[] { value }));
                }
            }
        }

        /// <summary>
        /// The items in the order shown, without group headers.
        /// </summary>
        public IList<object> Items
        {
            get
            {
                if (itemsSource == null)
                {
                    return new List<object>();
                }
                return IsGroupingEnabled
                    ? itemsSource.Cast<IEnumerable>().SelectMany(g => g.Cast<object>()).ToList()
                    : itemsSource.Cast<object>().ToList();
            }
        }

        public IEnumerable<ContentPresenter> Containers { get { return containers; } }

        public override IEnumerable<object> LogicalChildren { get { return containers; } }

        /// <summary>
        /// Every item is realized at once whenever ItemsSource is set, whereas the phone's
        /// LongListSelector virtualizes and realizes items as they come into view. Group headers
        /// get containers here but raise no ItemRealized, unlike the phone's control.
        /// </summary>
        private void Realize()
        {
            foreach (var container in containers.ToList())
            {
                if (container.ItemKind == LongListSelectorItemKind.Item)
                {
                    ItemUnrealized?.Invoke(this, new ItemRealizationEventArgs(container));
                }
            }
            containers.Clear();
            if (itemsSource == null)
            {
                return;
            }
            if (IsGroupingEnabled)
            {
                foreach (IEnumerable group in itemsSource)
                {
                    var items = group.Cast<object>().ToList();
                    if (items.Count == 0 && HideEmptyGroups)
                    {
                        continue;
                    }
                    AddContainer(group, GroupHeaderTemplate, LongListSelectorItemKind.GroupHeader);
                    foreach (object item in items)
                    {
                        AddContainer(item, ItemTemplate, LongListSelectorItemKind.Item);
                    }
                }
            }
            else
            {
                foreach (object item in itemsSource)
                {
                    AddContainer(item, ItemTemplate, LongListSelectorItemKind.Item);
                }
            }
        }

        private void AddContainer(object item, DataTemplate template, LongListSelectorItemKind kind)
        {
            var container = new ContentPresenter { ItemKind = kind };
            container.Parent = this;
            container.DataContext = item;
            if (template != null)
            {
                container.Content = template.LoadContent();
            }
            containers.Add(container);
            if (kind == LongListSelectorItemKind.Item)
            {
                ItemRealized?.Invoke(this, new ItemRealizationEventArgs(container));
            }
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Pivot : Control
    {
        private object selectedItem;

        public Pivot()
        {
            Items = new PivotItemCollection(this);
        }

        public object Title { get; set; }
        public PivotItemCollection Items { get; private set; }
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The first item is shown until another is chosen.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem ?? (Items.Count > 0 ? Items[0] : null); }
            set
            {
                object old = SelectedItem;
                selectedItem = value;
                if (!ReferenceEquals(old, value))
                {
                    SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                        old == null ? new object[0] : new[] { old }, value == null ? new object[0] : new[] { value }));
                }
            }
        }

        public int SelectedIndex
        {
            get { return Items.IndexOf(SelectedItem); }
            set { SelectedItem = Items[value]; }
        }

        public override IEnumerable<object> LogicalChildren { get { return Items; } }

        internal override void AddContent(object child) { Items.Add(child); }

        // Once shown, the pivot selects its first item, which raises SelectionChanged.
        internal override void OnLoaded()
        {
            if (selectedItem == null && Items.Count > 0)
            {
                selectedItem = Items[0];
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(new object[0], new[] { selectedItem }));
            }
        }

        internal void OnItemsChanged()
        {
            if (selectedItem != null && !Items.Contains(selectedItem))
            {
                SelectedItem = Items.Count > 0 ? Items[0] : null;
            }
        }
    }

    public class PivotItemCollection : Collection<object>
    {
        private readonly Pivot owner;

        internal PivotItemCollection(Pivot owner) { this.owner = owner; }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
            owner.OnItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.OnItemsChanged();
        }
    }

    public class ToggleSwitch : ContentControl
    {
        private bool? isChecked = false;

        public object Header { get; set; }

        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                bool changed = isChecked != value;
                isChecked = value;
                if (changed)
                {
                    // A null IsChecked raises Unchecked in this stub; the toolkit's ToggleSwitch
                    // raises an Indeterminate event for null, and that event does not exist here.
                    if (value == true) Checked?.Invoke(this, new RoutedEventArgs());
                    else Unchecked?.Invoke(this, new RoutedEventArgs());
                }
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        double Opacity { get; set; }
        ApplicationBarMode Mode { get; set; }
        Color BackgroundColor { get; set; }
        Color ForegroundColor { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public double Opacity { get; set; } = 1.0;
        public ApplicationBarMode Mode { get; set; }
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public IList Buttons { get; } = new ArrayList();
        public IList MenuItems { get; } = new ArrayList();
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }
        public ApplicationBarMenuItem(string text) { Text = text; }

        public bool IsEnabled { get; set; } = true;
        public string Text { get; set; }
        public event EventHandler Click;

        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }

        public Uri IconUri { get; set; }
    }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; set; }
    }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    /// <summary>
    /// The application lifetime service; the phone raises its events.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void RaiseActivated(bool preserved) { Activated?.Invoke(this, new ActivatedEventArgs { IsApplicationInstancePreserved = preserved }); }
        internal void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
    }

    public static class SystemTray
    {
        private static readonly Dictionary<DependencyObject, Color> background = new Dictionary<DependencyObject, Color>();
        private static readonly Dictionary<DependencyObject, Color> foreground = new Dictionary<DependencyObject, Color>();

        /// <summary>
        /// The colors are only recorded per element and nothing reads them back; on the phone they
        /// recolor the system tray.
        /// </summary>
        public static void SetBackgroundColor(DependencyObject element, Color color) { background[element] = color; }
        public static void SetForegroundColor(DependencyObject element, Color color) { foreground[element] = color; }
    }

    /// <summary>
    /// The system tray's progress indicator; the page only creates one.
    /// </summary>
    public class ProgressIndicator
    {
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(TaskResult result) { TaskResult = result; }
        public TaskResult TaskResult { get; private set; }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            // Only prints the address; the phone's task opens it in the browser.
            Device.Print("[browser] " + Uri);
        }
    }

    /// <summary>
    /// Copies the ringtone from the app's isolated storage into the phone's ringtone folder.
    /// </summary>
    public class SaveRingtoneTask
    {
        public Uri Source { get; set; }
        public string DisplayName { get; set; }

        public event EventHandler<TaskEventArgs> Completed;

        /// <summary>
        /// The phone shows a dialog where the user may rename the ringtone or cancel. This stub
        /// copies the file straight into Device.RingtoneFolder, overwriting any file of the same
        /// name, and always reports TaskResult.OK through the dispatcher; a missing source file
        /// throws from OpenFile.
        /// </summary>
        public void Show()
        {
            string name = Source.OriginalString.Replace("isostore:", "").TrimStart('/');
            Directory.CreateDirectory(Device.RingtoneFolder);
            string target = Path.Combine(Device.RingtoneFolder, Path.GetFileName(name));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var input = store.OpenFile(name, FileMode.Open, FileAccess.Read))
            using (var output = File.Create(target))
            {
                input.CopyTo(output);
            }
            Device.Print("[ringtone] \"" + DisplayName + "\" saved to " + target);
            Deployment.Current.Dispatcher.BeginInvoke(() => Completed?.Invoke(this, new TaskEventArgs(TaskResult.OK)));
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        /// <summary>
        /// Current usage here is the managed heap size and peak usage is the process working set,
        /// so they measure different things and peak may be below current; on the phone both
        /// measure the app's memory.
        /// </summary>
        public static long ApplicationCurrentMemoryUsage { get { return GC.GetTotalMemory(false); } }
        public static long ApplicationPeakMemoryUsage { get { return Environment.WorkingSet; } }
    }
}

namespace Microsoft.Phone.Notification
{
    /// <summary>
    /// Named by a using directive of the settings page only; the phone has no push channel here.
    /// </summary>
    public class HttpNotificationChannel
    {
    }
}

namespace Microsoft.Phone.Globalization
{
    /// <summary>
    /// Groups for a culture: "#" for digits, the letters of the alphabet, and "..." for the rest.
    /// </summary>
    public class SortedLocaleGrouping
    {
        private readonly CultureInfo culture;
        private readonly List<string> groups;

        public SortedLocaleGrouping(CultureInfo culture)
        {
            this.culture = culture;
            groups = new List<string> { "#" };
            // The culture only affects lowercasing here, since every culture gets the same groups;
            // the phone builds them from the culture's own alphabet.
            for (char c = 'a'; c <= 'z'; c++)
            {
                groups.Add(c.ToString());
            }
            groups.Add("...");
        }

        public IList<string> GroupDisplayNames { get { return groups; } }

        public bool SupportsPhonetics { get { return false; } }

        public int GetGroupIndex(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return groups.Count - 1;
            }
            string first = RemoveAccents(value.Substring(0, 1)).ToLower(culture);
            if (char.IsDigit(first[0]))
            {
                return 0;
            }
            int index = groups.IndexOf(first);
            return index < 0 ? groups.Count - 1 : index;
        }

        private static string RemoveAccents(string text)
        {
            string decomposed = text.Normalize(System.Text.NormalizationForm.FormD);
            return new string(decomposed.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
        }
    }
}

namespace Microsoft.Devices
{
    public enum DeviceType { Device, Emulator }

    public static class Environment
    {
        /// <summary>
        /// Always Device in this stub, even on an emulator, where the phone's API answers Emulator.
        /// </summary>
        public static DeviceType DeviceType { get { return DeviceType.Device; } }
    }
}
