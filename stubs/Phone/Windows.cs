/*
 * Stand-in for the Silverlight core of the phone (System.Windows): elements with names, data
 * contexts, bindings and events, the application object, the dispatcher of the phone's one UI
 * thread and the message box. Nothing is drawn or laid out; the console phone prints what is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using PhoneStandIn;

namespace PhoneStandIn
{
    /// <summary>
    /// What the phone's host decides: where printed output goes, the theme, the ringtone folder.
    /// </summary>
    public static class Device
    {
        /// <summary>
        /// Elements here keep plain properties, with no dependency-property system, layout or
        /// drawing. A data context is read up the parent chain, and bindings re-read their path
        /// when an INotifyPropertyChanged source along it changes. Work given to the dispatcher
        /// runs only when Run drains the queue, not on a UI thread of its own as on the phone.
        /// </summary>
        public static TextWriter Out = Console.Out;
        public static bool IsLightTheme;
        public static string RingtoneFolder = Path.Combine(AppContext.BaseDirectory, "Ringtones");

        public static void Print(string text)
        {
            Out.WriteLine(text);
        }
    }
}

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
    }

    public struct Size
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public Size(double width, double height) : this()
        {
            Width = width; Height = height;
        }
    }

    public class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; private set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class DependencyObject
    {
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1.0;
        public Projection Projection { get; set; }
        /// <summary>
        /// Fixed at 480 by 800 whatever the element's size, whereas Silverlight sets RenderSize
        /// from the arrange pass and reports zero before layout.
        /// </summary>
        public Size RenderSize { get; set; } = new Size(480, 800);

        public event EventHandler<Input.GestureEventArgs> Tap;
        public event EventHandler<Input.KeyEventArgs> KeyUp;
        public event EventHandler<Input.ManipulationStartedEventArgs> ManipulationStarted;

        internal void RaiseTap() { Tap?.Invoke(this, new Input.GestureEventArgs()); }
        internal void RaiseKeyUp(Input.KeyEventArgs e) { KeyUp?.Invoke(this, e); }
    }

    /// <summary>
    /// Element with a name, a data context that children inherit, resources and bindings.
    /// </summary>
    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        private readonly List<Binding> bindings = new List<Binding>();
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public System.Windows.Markup.XmlLanguage Language { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public object DataContext
        {
            get { return hasDataContext ? dataContext : (Parent != null ? Parent.DataContext : null); }
            set
            {
                dataContext = value;
                hasDataContext = true;
                RefreshBindings();
            }
        }

        /// <summary>
        /// Children in the element tree, for the data context, bindings, names and the screen.
        /// </summary>
        public virtual IEnumerable<object> LogicalChildren { get { yield break; } }

        internal virtual void AddContent(object child)
        {
            throw new InvalidOperationException(GetType().Name + " takes no content");
        }

        internal void Adopt(object child)
        {
            var element = child as FrameworkElement;
            if (element != null)
            {
                element.Parent = this;
                element.RefreshBindings();
            }
        }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                object found;
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            return null;
        }

        internal void AddBinding(Binding binding)
        {
            bindings.Add(binding);
            binding.Update(this);
        }

        internal void RefreshBindings()
        {
            foreach (var binding in bindings)
            {
                binding.Update(this);
            }
            foreach (var child in LogicalChildren.OfType<FrameworkElement>().ToList())
            {
                if (!child.hasDataContext)
                {
                    child.RefreshBindings();
                }
            }
        }

        /// <summary>
        /// Loaded reaches every element of the tree, the inner ones first.
        /// </summary>
        internal void RaiseLoaded()
        {
            foreach (var child in LogicalChildren.OfType<FrameworkElement>().ToList())
            {
                child.RaiseLoaded();
            }
            OnLoaded();
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        internal virtual void OnLoaded()
        {
        }
        internal void RaiseUnloaded() { Unloaded?.Invoke(this, new RoutedEventArgs()); }

        internal object FindResource(string key)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                if (e.Resources.Contains(key))
                {
                    return e.Resources[key];
                }
            }
            return Application.Current != null && Application.Current.Resources.Contains(key) ? Application.Current.Resources[key] : null;
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        public bool Contains(object key) { return ContainsKey(key); }
    }

    /// <summary>
    /// Holds the XAML of a template; LoadContent builds a fresh element tree from it.
    /// </summary>
    public class DataTemplate
    {
        internal Func<FrameworkElement, object> Factory;

        public DependencyObject LoadContent()
        {
            return Factory == null ? null : (DependencyObject)Factory(null);
        }
    }

    public class Content
    {
        /// <summary>
        /// Always 100 here, while the phone reports the scale factor of its own screen.
        /// </summary>
        public int ScaleFactor { get; set; } = 100;
    }

    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
            Theme.Fill(Resources, Device.IsLightTheme);
        }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>
        /// Content files of the app lie in its install folder, next to the app assembly.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // Only loose files under the install folder are found here; a "/Name;component/..."
            // URI, which the phone resolves from the assembly's embedded resources, gives null.
            string path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString.TrimStart('/'));
            if (!File.Exists(path))
            {
                return null;
            }
            return new StreamResourceInfo(new MemoryStream(File.ReadAllBytes(path)), null);
        }

        /// <summary>
        /// The application lifetime objects declared in App.xaml.
        /// </summary>
        public System.Collections.IList ApplicationLifetimeObjects { get; } = new List<object>();
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Prints the text and returns OK at once without waiting; on the phone the call blocks
            // until the box is dismissed and can give Cancel with OKCancel.
            Device.Print("[message] " + caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        private XmlLanguage(string tag) { IetfLanguageTag = tag; }

        public string IetfLanguageTag { get; private set; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag) { return new XmlLanguage(ietfLanguageTag); }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The queue of the phone's one UI thread. Work posted from other threads, such as
    /// BackgroundWorker completions, arrives apart and joins the queue when the phone takes it in.
    /// </summary>
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly Queue<Action> arrivals = new Queue<Action>();
        private int pendingOperations;

        /// <summary>
        /// Returns nothing and runs nothing by itself: the action waits until Run drains the queue,
        /// whereas Silverlight returns a DispatcherOperation and its UI thread runs the work on its
        /// own.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (queue)
            {
                queue.Enqueue(a);
            }
        }

        internal void Arrive(Action a)
        {
            lock (queue)
            {
                arrivals.Enqueue(a);
                Monitor.PulseAll(queue);
            }
        }

        internal void OperationStarted() { Interlocked.Increment(ref pendingOperations); }

        internal void OperationCompleted() { Interlocked.Decrement(ref pendingOperations); }

        internal void Clear()
        {
            lock (queue)
            {
                queue.Clear();
                arrivals.Clear();
            }
        }

        /// <summary>
        /// Runs queued work until the queue is empty. With takeArrivals, work that came back from
        /// other threads runs too; with waitForBackground, the phone first waits for it to come.
        /// </summary>
        internal void Run(bool takeArrivals, bool waitForBackground)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                Action next = null;
                lock (queue)
                {
                    while (takeArrivals && arrivals.Count > 0)
                    {
                        queue.Enqueue(arrivals.Dequeue());
                    }
                    if (queue.Count > 0)
                    {
                        next = queue.Dequeue();
                    }
                    else if (waitForBackground && Volatile.Read(ref pendingOperations) > 0 && DateTime.UtcNow < deadline)
                    {
                        Monitor.Wait(queue, 50);
                        continue;
                    }
                    else
                    {
                        return;
                    }
                }
                next();
            }
        }
    }

    /// <summary>
    /// Sends posted work to the dispatcher, so completions of background work run on the UI thread.
    /// </summary>
    internal class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }

        public override void Post(SendOrPostCallback d, object state) { dispatcher.Arrive(() => d(state)); }

        public override void Send(SendOrPostCallback d, object state) { d(state); }

        public override void OperationStarted() { dispatcher.OperationStarted(); }

        public override void OperationCompleted() { dispatcher.OperationCompleted(); }

        public override SynchronizationContext CreateCopy() { return this; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        /// <summary>
        /// The contentType argument is dropped, and no ContentType property exists here, unlike the
        /// public class, which keeps it.
        /// </summary>
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; }
        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Input
{
    public enum Key { None = 0, Enter = 3, Back = 2, Space = 9, Unknown = 255 }

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; set; }
        public bool Handled { get; set; }
    }

    public class ManipulationStartedEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }

    /// <summary>
    /// A one-way binding from a path on the data context (or Source) to a property of an element.
    /// It follows INotifyPropertyChanged of the objects along the path.
    /// </summary>
    public class Binding
    {
        private readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        private FrameworkElement target;

        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        internal PropertyInfo TargetProperty { get; set; }

        internal void Update(FrameworkElement element)
        {
            target = element;
            foreach (var source in watched)
            {
                source.PropertyChanged -= OnSourceChanged;
            }
            watched.Clear();

            object value = Source ?? element.DataContext;
            if (value == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(Path) && Path != ".")
            {
                foreach (string part in Path.Split('.'))
                {
                    if (value == null)
                    {
                        // Nothing to read the path from: the target keeps its value.
                        return;
                    }
                    var notifier = value as INotifyPropertyChanged;
                    if (notifier != null)
                    {
                        notifier.PropertyChanged += OnSourceChanged;
                        watched.Add(notifier);
                    }
                    PropertyInfo property = value.GetType().GetProperty(part);
                    if (property == null)
                    {
                        return;
                    }
                    value = property.GetValue(value);
                }
            }
            if (Converter != null)
            {
                value = Converter.Convert(value, TargetProperty.PropertyType, ConverterParameter, System.Globalization.CultureInfo.CurrentCulture);
            }
            object converted;
            if (XamlLoader.TryConvert(value, TargetProperty.PropertyType, out converted))
            {
                TargetProperty.SetValue(element, converted);
            }
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || Path.Split('.').Contains(e.PropertyName))
            {
                Update(target);
            }
        }
    }
}
