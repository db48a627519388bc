/*
 * Stand-in for the phone's XAML parser behind Application.LoadComponent: reads a page's XAML from
 * the app assembly, creates its elements, sets attributes, hooks events to the component's
 * methods, registers x:Name for FindName and sets up {Binding}, {StaticResource} and
 * DataTemplates. Layout attributes that the stand-in elements do not have are skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Handles far fewer cases than the phone's parser: attributes naming a member the type lacks,
    /// attached properties and text it cannot convert are passed over without error, so the element
    /// keeps its default. The phone's parser applies attached properties and fails the load with a
    /// XamlParseException on unknown members. Errors raised here are InvalidOperationException.
    /// </summary>
    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Documents",
            "System.Windows.Media", "System.Windows.Media.Imaging", "System.Windows.Media.Animation"
        };

        internal static Assembly AppAssembly
        {
            get { return Application.Current.GetType().Assembly; }
        }

        private static XElement ReadXaml(string path)
        {
            string name = path.TrimStart('/');
            int component = name.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0)
            {
                name = name.Substring(component + ";component/".Length);
            }
            int query = name.IndexOf('?');
            if (query >= 0)
            {
                name = name.Substring(0, query);
            }
            using (Stream stream = AppAssembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("No XAML resource " + name);
                }
                return XDocument.Load(stream).Root;
            }
        }

        /// <summary>
        /// Creates the page a navigation URI names, through its XAML's x:Class.
        /// </summary>
        internal static object CreatePage(Uri source)
        {
            XElement root = ReadXaml(source.OriginalString);
            string className = (string)root.Attribute(X + "Class");
            Type type = AppAssembly.GetType(className, true);
            return Activator.CreateInstance(type);
        }

        internal static void Load(object component, Uri resourceLocator)
        {
            XElement root = ReadXaml(resourceLocator.OriginalString);
            var names = new Dictionary<string, object>();
            var element = component as FrameworkElement;
            if (element != null)
            {
                element.NameScope = names;
            }
            Fill(component, root, component, names, element);
        }

        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> candidates;
            if (ns == Presentation)
            {
                candidates = PresentationNamespaces;
            }
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                candidates = new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] };
            }
            else
            {
                throw new InvalidOperationException("Unknown XAML namespace " + ns);
            }
            foreach (string candidate in candidates)
            {
                foreach (Assembly assembly in new[] { typeof(XamlLoader).Assembly, AppAssembly })
                {
                    Type type = assembly.GetType(candidate + "." + name.LocalName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            throw new InvalidOperationException("Unknown XAML element " + name);
        }

        private static object Create(XElement node, object component, Dictionary<string, object> names, FrameworkElement parent)
        {
            Type type = ResolveType(node.Name);
            if (type == typeof(DataTemplate))
            {
                XElement content = node.Elements().FirstOrDefault();
                return new DataTemplate
                {
                    Factory = p => content == null ? null : Create(content, component, new Dictionary<string, object>(), p ?? parent)
                };
            }
            object instance = Activator.CreateInstance(type);
            Fill(instance, node, component, names, parent);
            return instance;
        }

        /// <summary>
        /// Sets attributes, property elements and content on an element that already exists.
        /// </summary>
        private static void Fill(object instance, XElement node, object component, Dictionary<string, object> names, FrameworkElement parent)
        {
            var element = instance as FrameworkElement;
            if (element != null && element.Parent == null && !ReferenceEquals(instance, parent))
            {
                element.Parent = parent;
            }
            FrameworkElement scope = element ?? parent;

            string name = (string)node.Attribute(X + "Name") ?? (string)node.Attribute("Name");
            if (name != null)
            {
                names[name] = instance;
                if (element != null)
                {
                    element.Name = name;
                }
            }

            foreach (XAttribute attribute in node.Attributes())
            {
                // Attached properties such as Grid.Row, whose names hold a dot, are dropped here,
                // while the phone's parser applies them to the element.
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X || attribute.Name.LocalName == "Name" || attribute.Name.LocalName.Contains('.'))
                {
                    continue;
                }
                SetMember(instance, attribute.Name.LocalName, attribute.Value, component, scope);
            }

            foreach (XElement child in node.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot > 0)
                {
                    SetPropertyElement(instance, local.Substring(dot + 1), child, component, names, scope);
                    continue;
                }
                object value = Create(child, component, names, scope);
                if (instance is Application)
                {
                    continue;
                }
                ((FrameworkElement)instance).AddContent(value);
            }
        }

        private static void SetPropertyElement(object instance, string propertyName, XElement node, object component, Dictionary<string, object> names, FrameworkElement scope)
        {
            PropertyInfo property = instance.GetType().GetProperty(propertyName);
            if (property == null)
            {
                // Layout only (row definitions and the like): the stand-in has no such property.
                return;
            }
            object current = property.GetValue(instance);
            foreach (XElement child in node.Elements())
            {
                object value = Create(child, component, names, scope);
                var dictionary = current as ResourceDictionary;
                if (dictionary != null)
                {
                    dictionary[(string)child.Attribute(X + "Key") ?? value.GetType().Name] = value;
                }
                else if (current is IList && !(value is IList) && property.PropertyType != typeof(object))
                {
                    ((IList)current).Add(value);
                }
                else
                {
                    property.SetValue(instance, value);
                }
            }
        }

        private static void SetMember(object instance, string memberName, string text, object component, FrameworkElement scope)
        {
            Type type = instance.GetType();
            EventInfo eventInfo = type.GetEvent(memberName);
            if (eventInfo != null)
            {
                MethodInfo handler = component.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (handler == null)
                {
                    throw new InvalidOperationException("No handler " + text + " for " + memberName);
                }
                eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, handler));
                return;
            }
            PropertyInfo property = type.GetProperty(memberName);
            if (property == null || !property.CanWrite)
            {
                // A member the type lacks is skipped silently, so a misspelt attribute leaves no
                // trace, unlike the phone, which throws a XamlParseException.
                return;
            }
            string trimmed = text.Trim();
            if (trimmed.StartsWith("{Binding", StringComparison.Ordinal))
            {
                Binding binding = ParseBinding(trimmed, scope);
                binding.TargetProperty = property;
                ((FrameworkElement)instance).AddBinding(binding);
                return;
            }
            if (trimmed.StartsWith("{StaticResource", StringComparison.Ordinal))
            {
                property.SetValue(instance, Lookup(trimmed, scope));
                return;
            }
            object value;
            if (TryConvert(text, property.PropertyType, out value))
            {
                property.SetValue(instance, value);
            }
        }

        private static object Lookup(string markup, FrameworkElement scope)
        {
            string key = markup.Trim('{', '}').Substring("StaticResource".Length).Trim();
            object value = scope != null ? scope.FindResource(key) : Application.Current.Resources[key];
            if (value == null)
            {
                throw new InvalidOperationException("No resource " + key);
            }
            return value;
        }

        /// <summary>
        /// {Binding Path[, Converter={StaticResource k}][, Source={StaticResource k}]}
        /// </summary>
        private static Binding ParseBinding(string markup, FrameworkElement scope)
        {
            var binding = new Binding();
            string body = markup.Substring("{Binding".Length, markup.Length - "{Binding".Length - 1).Trim();
            foreach (Match part in Regex.Matches(body, @"\s*(\w+=)?(\{[^}]*\}|[^,]+)"))
            {
                string key = part.Groups[1].Value.TrimEnd('=');
                string value = part.Groups[2].Value.Trim();
                // Keys other than Path, Converter, ConverterParameter and Source, such as Mode or
                // ElementName, fall through and are ignored. As a result, every binding reads
                // one-way from the data context or Source, unlike Silverlight, which honours them.
                switch (key)
                {
                    case "":
                    case "Path":
                        binding.Path = value;
                        break;
                    case "Converter":
                        binding.Converter = (IValueConverter)Lookup(value, scope);
                        break;
                    case "ConverterParameter":
                        binding.ConverterParameter = value;
                        break;
                    case "Source":
                        binding.Source = Lookup(value, scope);
                        break;
                }
            }
            return binding;
        }

        /// <summary>
        /// Converts XAML text or a bound value to a property's type; false when it cannot.
        /// </summary>
        internal static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return !target.IsValueType || target != type;
            }
            if (target.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            if (target == typeof(string) || target == typeof(object))
            {
                result = value.ToString();
                return true;
            }
            var text = value as string;
            if (text == null)
            {
                return false;
            }
            try
            {
                if (target.IsEnum)
                {
                    result = Enum.Parse(target, text, true);
                }
                else if (target == typeof(double) || target == typeof(int) || target == typeof(bool))
                {
                    result = Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
                }
                else if (target == typeof(Thickness))
                {
                    double[] v = text.Split(',', ' ').Where(s => s.Length > 0).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    result = v.Length == 1 ? new Thickness(v[0], v[0], v[0], v[0])
                        : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
                }
                else if (target == typeof(Uri))
                {
                    result = new Uri(text, UriKind.RelativeOrAbsolute);
                }
                else if (target == typeof(ImageSource))
                {
                    result = new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    // Any other target type gives false, so text such as a colour name for a Brush
                    // property leaves the property at its default, whereas the phone's parser
                    // converts it.
                    return false;
                }
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
