/*
 * Stand-in for the Silverlight controls, documents, media, imaging and animation namespaces of the
 * phone. Controls keep their values and raise their events; nothing is drawn. Storyboards complete
 * at once, through the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Always true here; the platform returns false when the control cannot take focus, for
        /// instance when IsEnabled is false.
        /// </summary>
        public bool Focus() { return true; }
    }

    public class ContentControl : Control
    {
        private object content;
        private DataTemplate contentTemplate;
        private FrameworkElement shown;

        /// <summary>
        /// Shows the content through the template, with the content as the data context.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return contentTemplate; }
            set
            {
                contentTemplate = value;
                Realize();
            }
        }

        public object Content
        {
            get { return content; }
            set
            {
                object old = content;
                content = value;
                Adopt(value);
                OnContentChanged(old, value);
                Realize();
            }
        }

        protected virtual void OnContentChanged(object oldContent, object newContent)
        {
        }

        private void Realize()
        {
            shown = contentTemplate == null ? null : contentTemplate.LoadContent() as FrameworkElement;
            if (shown != null)
            {
                Adopt(shown);
                shown.DataContext = content;
            }
        }

        public override IEnumerable<object> LogicalChildren
        {
            get
            {
                if (shown != null) yield return shown;
                else if (content != null) yield return content;
            }
        }

        internal override void AddContent(object child) { Content = child; }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set { content = value; Adopt(value); }
        }

        public override IEnumerable<object> LogicalChildren
        {
            get { if (content != null) yield return content; }
        }

        internal override void AddContent(object child) { Content = (UIElement)child; }
    }

    public class ContentPresenter : FrameworkElement
    {
        private object content;

        /// <summary>
        /// Whether a LongListSelector shows an item or a group header in this container.
        /// </summary>
        public Microsoft.Phone.Controls.LongListSelectorItemKind ItemKind { get; set; }

        public object Content
        {
            get { return content; }
            set { content = value; Adopt(value); }
        }

        public override IEnumerable<object> LogicalChildren
        {
            get { if (content != null) yield return content; }
        }
    }

    public class UIElementCollection : List<UIElement>
    {
    }

    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public UIElementCollection Children { get; } = new UIElementCollection();

        public override IEnumerable<object> LogicalChildren { get { return Children; } }

        internal override void AddContent(object child)
        {
            Children.Add((UIElement)child);
            Adopt(child);
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
        public Brush Foreground { get; set; }

        /// <summary>
        /// The text is the text of the runs, as on the phone.
        /// </summary>
        public string Text
        {
            get { return string.Concat(Inlines.Select(r => r.Text)); }
            set
            {
                Inlines.Clear();
                Inlines.Add(new Run { Text = value });
            }
        }

        internal override void AddContent(object child) { Inlines.Add((Run)child); }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class Slider : Control
    {
        private double value;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 10;

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        /// <summary>
        /// Kept within Minimum and Maximum, as the phone's slider does.
        /// </summary>
        public double Value
        {
            get { return value; }
            set
            {
                double old = this.value;
                this.value = Math.Max(Minimum, Math.Min(Maximum, value));
                if (old != this.value)
                {
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, this.value));
                }
            }
        }
    }

    public class ListBoxItem : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped }

    /// <summary>
    /// Plays nothing: it keeps the source, the position and the state that playing would give.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        private Stream source;

        public Uri Source { get; set; }
        public TimeSpan Position { get; set; }
        public MediaElementState CurrentState { get; private set; }

        /// <summary>
        /// Keeps the stream: the platform reads it while it plays, so the caller keeps it open.
        /// </summary>
        public void SetSource(Stream stream)
        {
            // The platform passes through Opening, raises MediaOpened and, with AutoPlay on by
            // default, starts playing; here the state goes straight to Stopped.
            source = stream;
            Source = new Uri("stream://media", UriKind.Absolute);
            Position = TimeSpan.Zero;
            CurrentState = MediaElementState.Stopped;
        }

        /// <summary>
        /// A closed stream cannot be read, so the media fails and closes.
        /// </summary>
        public void Play()
        {
            if (source != null)
            {
                CurrentState = source.CanRead ? MediaElementState.Playing : MediaElementState.Closed;
            }
        }

        public void Pause()
        {
            CurrentState = MediaElementState.Paused;
        }

        public void Stop()
        {
            Position = TimeSpan.Zero;
            CurrentState = MediaElementState.Stopped;
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList RemovedItems { get; private set; }
        public IList AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>
    /// Named by generated page code; the phone shows no popups beyond their elements.
    /// </summary>
    public class Popup : FrameworkElement
    {
        public bool IsOpen { get; set; }
    }
}

namespace System.Windows.Documents
{
    public class Inline : DependencyObject
    {
        public Brush Foreground { get; set; }
    }

    public class Run : Inline
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Holds only Run here, while the platform's collection takes any Inline, such as LineBreak or
    /// Span; the cast in TextBlock.AddContent fails on those.
    /// </summary>
    public class InlineCollection : List<Run>
    {
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        /// <summary>
        /// The only named color here; the platform's Colors also has Black, Red and many more.
        /// </summary>
        public static Color White { get { return Color.FromArgb(0xff, 0xff, 0xff, 0xff); } }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class Projection : DependencyObject
    {
    }

    public class PlaneProjection : Projection
    {
        public double CenterOfRotationX { get; set; }
        public double RotationY { get; set; }
        public double GlobalOffsetY { get; set; }
    }

    public static class VisualTreeHelper
    {
        /// <summary>
        /// Counts logical children, whereas the platform counts visual children, which for a
        /// templated control are the elements of its template.
        /// </summary>
        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? 0 : element.LogicalChildren.OfType<DependencyObject>().Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).LogicalChildren.OfType<DependencyObject>().ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    /// <summary>
    /// Keeps where the picture comes from and its bytes; nothing is decoded.
    /// </summary>
    public class BitmapImage : ImageSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }
        public int PixelLength { get; private set; }

        public void SetSource(Stream streamSource)
        {
            var copy = new MemoryStream();
            streamSource.CopyTo(copy);
            PixelLength = (int)copy.Length;
        }
    }
}

namespace System.Windows.Media.Animation
{
    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }

    public class SineEase : IEasingFunction
    {
        /// <summary>
        /// Ease-in curve only, with no EasingMode; the platform's easing functions default to
        /// EaseOut.
        /// </summary>
        public double Ease(double normalizedTime) { return 1 - Math.Cos(normalizedTime * Math.PI / 2); }
    }

    public class QuadraticEase : IEasingFunction
    {
        /// <summary>
        /// Ease-in only: t = 0.5 gives 0.25 here, while the platform's default EaseOut gives 1 - (1
        /// - 0.5)² = 0.75.
        /// </summary>
        public double Ease(double normalizedTime) { return normalizedTime * normalizedTime; }
    }

    public class Timeline : DependencyObject
    {
        public TimeSpan? BeginTime { get; set; }
        public Duration Duration { get; set; }
        public event EventHandler Completed;

        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this() { TimeSpan = timeSpan; }
        public TimeSpan TimeSpan { get; private set; }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public IEasingFunction EasingFunction { get; set; }
    }

    /// <summary>
    /// Begin sets each animated property to its end value and completes through the dispatcher.
    /// </summary>
    public class Storyboard : Timeline
    {
        private static readonly Dictionary<Timeline, Tuple<DependencyObject, PropertyPath>> targets = new Dictionary<Timeline, Tuple<DependencyObject, PropertyPath>>();

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline element, DependencyObject value)
        {
            targets[element] = Tuple.Create(value, targets.ContainsKey(element) ? targets[element].Item2 : null);
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            targets[element] = Tuple.Create(targets.ContainsKey(element) ? targets[element].Item1 : null, path);
        }

        /// <summary>
        /// Unlike the platform, nothing runs over time: From, BeginTime, Duration and easing are
        /// ignored. Only a DoubleAnimation with To takes effect, and only when its path is a bare
        /// property name of its target, so a path such as
        /// (UIElement.Projection).(PlaneProjection.RotationY) sets nothing.
        /// </summary>
        public void Begin()
        {
            foreach (var animation in Children.OfType<DoubleAnimation>())
            {
                Tuple<DependencyObject, PropertyPath> target;
                if (animation.To.HasValue && targets.TryGetValue(animation, out target) && target.Item1 != null)
                {
                    var property = target.Item1.GetType().GetProperty(target.Item2.Path);
                    if (property != null)
                    {
                        property.SetValue(target.Item1, animation.To.Value);
                    }
                    // Once its target is dropped, the animation sets nothing on a later Begin,
                    // whereas the platform replays a storyboard each time it begins.
                    targets.Remove(animation);
                }
            }
            Deployment.Current.Dispatcher.BeginInvoke(RaiseCompleted);
        }
    }
}

namespace System.Windows.Ink
{
    /// <summary>
    /// Named by using directives of generated page code only.
    /// </summary>
    public class Stroke
    {
    }
}

namespace System.Windows.Automation
{
    /// <summary>
    /// Named by using directives of generated page code only.
    /// </summary>
    public static class AutomationProperties
    {
    }
}

namespace System.Windows.Automation.Peers
{
    /// <summary>
    /// Named by using directives of generated page code only.
    /// </summary>
    public class AutomationPeer
    {
    }
}

namespace System.Windows.Automation.Provider
{
    /// <summary>
    /// Named by using directives of generated page code only.
    /// </summary>
    public interface IInvokeProvider
    {
    }
}
