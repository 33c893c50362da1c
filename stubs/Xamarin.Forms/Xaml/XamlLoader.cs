// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = null)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }

        public XamlParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public static class Extensions
    {
        // Builds the tree of the embedded XAML whose x:Class is callingType onto view.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            // This stub finds the XAML by parsing every embedded .xaml resource of the calling
            // type's assembly and matching the root element's x:Class, and it always builds the
            // tree at run time by reflection. Xamarin.Forms instead maps the type to its resource
            // through the assembly's XamlResourceId attributes.
            var entry = XamlResources.FindByClass(callingType)
                ?? throw new XamlParseException("No embedded XAML resource of " + callingType.Assembly.GetName().Name + " has x:Class=\"" + callingType.FullName + "\"");
            XamlLoader.Load(view, entry);
            return view;
        }
    }

    // The embedded .xaml resources of each assembly, indexed once by x:Class.
    internal static class XamlResources
    {
        public const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";

        internal sealed class Entry
        {
            public Assembly Assembly;
            public string ResourceName;
            public string Path;
            public string Class;
            public XDocument Doc;
        }

        static readonly Dictionary<Assembly, List<Entry>> index = new Dictionary<Assembly, List<Entry>>();

        static List<Entry> Index(Assembly assembly)
        {
            lock (index)
            {
                if (index.TryGetValue(assembly, out var list))
                {
                    return list;
                }
                list = new List<Entry>();
                if (!assembly.IsDynamic)
                {
                    foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        var entry = new Entry { Assembly = assembly, ResourceName = name, Path = name.Replace('\\', '/') };
                        using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                        {
                            try
                            {
                                entry.Doc = XDocument.Parse(reader.ReadToEnd(), LoadOptions.SetLineInfo);
                            }
                            catch (XmlException e)
                            {
                                throw new XamlParseException(name + ": " + e.Message, e);
                            }
                        }
                        entry.Class = (string)entry.Doc.Root.Attribute(XName.Get("Class", X2009));
                        list.Add(entry);
                    }
                }
                index[assembly] = list;
                return list;
            }
        }

        public static Entry FindByClass(Type type)
        {
            return Index(type.Assembly).FirstOrDefault(e => e.Class == type.FullName);
        }

        // "Themes/X.xaml": exact resource path, else relative to the referencing file, else any path ending so (shortest first).
        public static Entry FindByPath(Assembly assembly, string source, string relativeTo)
        {
            var path = source.Split(';')[0].Replace('\\', '/').TrimStart('/');
            var list = Index(assembly);
            var found = list.FirstOrDefault(e => string.Equals(e.Path, path, StringComparison.OrdinalIgnoreCase));
            if (found == null && relativeTo != null && relativeTo.Contains('/'))
            {
                var dir = relativeTo.Substring(0, relativeTo.LastIndexOf('/') + 1);
                found = list.FirstOrDefault(e => string.Equals(e.Path, dir + path, StringComparison.OrdinalIgnoreCase));
            }
            return found ?? list.Where(e => e.Path.EndsWith("/" + path, StringComparison.OrdinalIgnoreCase)).OrderBy(e => e.Path.Length).FirstOrDefault();
        }
    }

    // String and value conversions used by the loader, bindings, styles and dynamic resources.
    internal static class XamlConvert
    {
        public static bool TryTo(object value, Type type, out object result)
        {
            try
            {
                result = To(value, type);
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        public static object To(object value, Type type)
        {
            if (type == typeof(object) || (value != null && type.IsInstanceOfType(value)))
            {
                return value;
            }
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            if (underlying != null)
            {
                return To(value, underlying);
            }
            if (value is string s)
            {
                return FromString(s, type);
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            var op = FindImplicit(type, value.GetType());
            if (op != null)
            {
                return op.Invoke(null, new[] { value });
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException("Cannot convert " + value.GetType().Name + " to " + type.Name);
        }

        public static object FromString(string s, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object))
            {
                return s;
            }
            var t = s.Trim();
            if (type == typeof(bool))
            {
                return bool.Parse(t);
            }
            if (type == typeof(double))
            {
                if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                {
                    return d;
                }
                // Any double text that does not parse as a number is read here as a NamedSize and
                // sized for Label, whatever the property or the target element. Xamarin.Forms
                // applies named sizes only through FontSizeConverter on font-size properties, and
                // sizes them for the target element's type.
                return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), t, true), typeof(Label));
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, t, true);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(t, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Color))
            {
                return t.StartsWith("#") ? Color.FromHex(t) : Named(type, t);
            }
            if (type == typeof(Thickness))
            {
                var n = Numbers(t);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1])
                    : n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3]) : throw new FormatException("Cannot convert \"" + t + "\" to Thickness");
            }
            if (type == typeof(Rectangle))
            {
                // AutoSize (the view's own size) is AbsoluteLayout.AutoSize.
                var n = Numbers(System.Text.RegularExpressions.Regex.Replace(t, @"\bAutoSize\b", "-1"));
                return n.Length == 4 ? new Rectangle(n[0], n[1], n[2], n[3]) : throw new FormatException("Cannot convert \"" + t + "\" to Rectangle");
            }
            if (type == typeof(GridLength))
            {
                if (string.Equals(t, "Auto", StringComparison.OrdinalIgnoreCase))
                {
                    return GridLength.Auto;
                }
                if (t.EndsWith("*"))
                {
                    return new GridLength(t.Length == 1 ? 1 : double.Parse(t.Substring(0, t.Length - 1), CultureInfo.InvariantCulture), GridUnitType.Star);
                }
                return new GridLength(double.Parse(t, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Font))
            {
                return new FontTypeConverter().ConvertFromInvariantString(t);
            }
            if (type == typeof(Point))
            {
                var n = Numbers(t);
                return n.Length == 2 ? new Point(n[0], n[1]) : throw new FormatException("Cannot convert \"" + t + "\" to Point");
            }
            if (type == typeof(Uri))
            {
                return new Uri(t, UriKind.RelativeOrAbsolute);
            }
            var op = FindImplicit(type, typeof(string));
            if (op != null)
            {
                return op.Invoke(null, new object[] { t });
            }
            return Named(type, t);
        }

        // A public static field or property of the type itself: LayoutOptions.FillAndExpand, Keyboard.Text, Color.White.
        static object Named(Type type, string name)
        {
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.FieldType == type && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return f.GetValue(null);
                }
            }
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (p.PropertyType == type && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return p.GetValue(null);
                }
            }
            throw new FormatException("Cannot convert \"" + name + "\" to " + type.Name);
        }

        static double[] Numbers(string s)
        {
            return s.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
        }

        static MethodInfo FindImplicit(Type to, Type from)
        {
            foreach (var start in new[] { to, from })
            {
                for (var t = start; t != null; t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                        {
                            return m;
                        }
                    }
                }
            }
            return null;
        }
    }

    // Builds an element tree from XAML onto an existing root (see DESIGN.md "XAML").
    internal sealed class XamlLoader
    {
        const string XF = "http://xamarin.com/schemas/2014/forms";
        const string X2009 = XamlResources.X2009;
        const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly Dictionary<string, Type> xTypes = new Dictionary<string, Type>
        {
            { "String", typeof(string) }, { "Object", typeof(object) }, { "Boolean", typeof(bool) }, { "Char", typeof(char) },
            { "Int32", typeof(int) }, { "Int64", typeof(long) }, { "Single", typeof(float) }, { "Double", typeof(double) },
            { "Decimal", typeof(decimal) }, { "TimeSpan", typeof(TimeSpan) }, { "DateTime", typeof(DateTime) }, { "Uri", typeof(Uri) }
        };

        static readonly Dictionary<string, Type> clrTypes = new Dictionary<string, Type>();

        // Value of an OnPlatform that has neither Android nor Default: the property is left alone.
        static readonly object NoValue = new object();

        sealed class RawString
        {
            public string Value;
        }

        sealed class Member
        {
            public string Name;
            public BindableProperty Bindable;
            public PropertyInfo Property;
            public EventInfo Event;
        }

        readonly object root;
        readonly XamlResources.Entry file;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        readonly List<Action> deferred = new List<Action>();
        readonly List<object> scopes;

        XamlLoader(object root, XamlResources.Entry file, List<object> scopes)
        {
            this.root = root;
            this.file = file;
            this.scopes = scopes;
        }

        public static void Load(object root, XamlResources.Entry file)
        {
            var loader = new XamlLoader(root, file, new List<object>());
            loader.Populate(root, file.Doc.Root);
            loader.Finish(root);
        }

        void Finish(object top)
        {
            foreach (var action in deferred)
            {
                action();
            }
            if (top is Element e)
            {
                e.NameScope = new NameScope(names);
            }
        }

        object Create(XElement el)
        {
            var ns = el.Name.NamespaceName;
            var name = el.Name.LocalName;
            if (ns == XF && name == "OnPlatform")
            {
                return OnPlatform(el);
            }
            if (ns == XF && name == "DataTemplate")
            {
                return Template(el);
            }
            var type = ResolveType(el, ns, name) ?? throw Error(el, "Type " + name + " not found in xmlns " + ns);
            if (type == typeof(string))
            {
                return el.Value;
            }
            if (!el.HasElements && el.Value.Trim().Length > 0 && ContentPropertyName(type) == null)
            {
                return Convert(el, el.Value, type);
            }
            object obj;
            try
            {
                var args = el.Element(XName.Get("Arguments", X2009));
                if (args != null)
                {
                    obj = Activator.CreateInstance(type, args.Elements().Select(Create).ToArray());
                }
                else if (type == typeof(Style))
                {
                    var target = (string)el.Attribute("TargetType") ?? throw Error(el, "Style needs a TargetType");
                    obj = new Style(ResolveTypeName(el, target) ?? throw Error(el, "Type " + target + " not found"));
                }
                else
                {
                    obj = Activator.CreateInstance(type, true);
                }
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            Populate(obj, el);
            return obj;
        }

        void Populate(object obj, XElement el)
        {
            scopes.Add(obj);
            try
            {
                // Resources first, so that StaticResource in the element's own attributes finds them.
                foreach (var child in el.Elements().Where(IsResources).ToList())
                {
                    SetPropertyElement(obj, child);
                }
                var attributes = el.Attributes().Where(a => !a.IsNamespaceDeclaration);
                if (obj is Setter)
                {
                    attributes = attributes.OrderBy(a => a.Name.LocalName == "Property" ? 0 : 1);
                }
                foreach (var a in attributes.ToList())
                {
                    SetAttribute(obj, el, a);
                }
                string text = null;
                foreach (var node in el.Nodes())
                {
                    if (node is XElement child)
                    {
                        if (child.Name == XName.Get("Arguments", X2009) || IsResources(child))
                        {
                            continue;
                        }
                        if (child.Name.LocalName.Contains('.'))
                        {
                            SetPropertyElement(obj, child);
                        }
                        else
                        {
                            AddContent(obj, child, Create(child));
                        }
                    }
                    else if (node is XText t && !string.IsNullOrWhiteSpace(t.Value))
                    {
                        text += t.Value;
                    }
                }
                if (text != null)
                {
                    var cp = ContentPropertyName(obj.GetType()) ?? throw Error(el, obj.GetType().Name + " takes no text content");
                    SetMember(obj, el, cp, text.Trim(), el.Name.NamespaceName);
                }
            }
            finally
            {
                scopes.RemoveAt(scopes.Count - 1);
            }
        }

        static bool IsResources(XElement e)
        {
            return e.Name.LocalName.EndsWith(".Resources");
        }

        void SetAttribute(object obj, XElement el, XAttribute a)
        {
            var ns = a.Name.NamespaceName;
            var name = a.Name.LocalName;
            if (ns == X2009 || ns == X2006)
            {
                if (name == "Name")
                {
                    RegisterName(obj, a.Value);
                }
                return;
            }
            if (ns.Length > 0 && ns != XF && !ns.StartsWith("clr-namespace:") && !ns.StartsWith("using:"))
            {
                return;
            }
            if (obj is Style && name == "TargetType")
            {
                return;
            }
            if (obj is Setter setter && name == "Property")
            {
                setter.Property = SetterProperty(el, a.Value);
                return;
            }
            if (obj is ResourceDictionary rd && name == "Source")
            {
                LoadSource(rd, el, a.Value);
                return;
            }
            SetMember(obj, el, name, a.Value, ns.Length > 0 ? ns : el.GetDefaultNamespace().NamespaceName);
        }

        void SetPropertyElement(object obj, XElement child)
        {
            var member = ResolveMember(obj, child, child.Name.NamespaceName, child.Name.LocalName);
            // A property element naming no known member is logged and skipped in this stub, where
            // Xamarin.Forms throws a XamlParseException.
            if (member == null)
            {
                Warn(child, obj.GetType().Name + " has no property " + child.Name.LocalName);
                return;
            }
            var items = child.Elements().ToList();
            if (items.Count == 0)
            {
                if (child.Value.Trim().Length > 0)
                {
                    Assign(obj, child, member, child.Value.Trim());
                }
                return;
            }
            if (items.Count == 1)
            {
                Assign(obj, items[0], member, Create(items[0]));
                return;
            }
            foreach (var item in items)
            {
                AddToCollection(Current(obj, member) ?? throw Error(item, member.Name + " is not a collection"), item, Create(item));
            }
        }

        void AddContent(object obj, XElement child, object value)
        {
            if (obj is ResourceDictionary rd)
            {
                AddResource(rd, child, value);
                return;
            }
            var cp = ContentPropertyName(obj.GetType());
            if (cp != null)
            {
                var member = ResolveMember(obj, child, null, cp) ?? throw Error(child, "No content property " + cp);
                Assign(obj, child, member, value);
                return;
            }
            AddToCollection(obj, child, value);
        }

        void SetMember(object obj, XElement el, string name, object value, string ownerNs)
        {
            var member = ResolveMember(obj, el, ownerNs, name);
            // An attribute that names no property, bindable property or event is only logged as a
            // warning and skipped here, while Xamarin.Forms throws a XamlParseException for it.
            if (member == null)
            {
                Warn(el, obj.GetType().Name + " has no property '" + name + "'; skipped");
                return;
            }
            Assign(obj, el, member, value);
        }

        // Owner.Prop is an own member when obj is an Owner, else an attached property (static OwnerProp + "Property" field).
        Member ResolveMember(object obj, XElement el, string ownerNs, string name)
        {
            var type = obj.GetType();
            var prop = name;
            int dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(el, ownerNs ?? el.GetDefaultNamespace().NamespaceName, name.Substring(0, dot));
                prop = name.Substring(dot + 1);
                if (owner == null)
                {
                    return null;
                }
                if (!owner.IsInstanceOfType(obj))
                {
                    var attached = FindBindable(owner, prop);
                    return attached == null || !(obj is BindableObject) ? null : new Member { Name = name, Bindable = attached };
                }
            }
            var member = new Member
            {
                Name = prop,
                Bindable = obj is BindableObject ? FindBindable(type, prop) : null,
                Property = BindingExpression.FindProperty(type, prop),
                Event = type.GetEvent(prop)
            };
            return member.Bindable == null && member.Property == null && member.Event == null ? null : member;
        }

        static BindableProperty FindBindable(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.FieldType == typeof(BindableProperty))
                {
                    return (BindableProperty)f.GetValue(null);
                }
            }
            return null;
        }

        static Type MemberType(object obj, Member m)
        {
            if (obj is Setter setter && m.Name == "Value")
            {
                return setter.Property?.ReturnType ?? typeof(object);
            }
            return m.Bindable?.ReturnType ?? m.Property?.PropertyType ?? typeof(object);
        }

        object Current(object obj, Member m)
        {
            if (m.Bindable != null)
            {
                return ((BindableObject)obj).GetValue(m.Bindable);
            }
            return m.Property?.GetValue(obj);
        }

        void Assign(object obj, XElement el, Member m, object value)
        {
            if (value is string s)
            {
                if (s.StartsWith("{}"))
                {
                    value = s.Substring(2);
                }
                else if (s.StartsWith("{"))
                {
                    value = Evaluate(el, s);
                    if (value is RawString raw)
                    {
                        Assign(obj, el, m, raw.Value);
                        return;
                    }
                    if (value == NoValue)
                    {
                        return;
                    }
                }
                else if (m.Event != null && m.Bindable == null && m.Property == null)
                {
                    Hook(obj, el, m.Event, s);
                    return;
                }
                else
                {
                    var type = MemberType(obj, m);
                    // A plain string given to an Element-typed property is taken here as an x:Name
                    // reference and resolved after the whole tree is built. Xamarin.Forms does not
                    // read a plain string that way and needs {x:Reference} for it.
                    if (typeof(Element).IsAssignableFrom(type) && !typeof(ImageSource).IsAssignableFrom(type))
                    {
                        // A reference by x:Name, set once the whole tree exists.
                        deferred.Add(() => Set(obj, el, m, names.TryGetValue(s, out var target) ? target : throw Error(el, "No element named " + s)));
                        return;
                    }
                    value = Convert(el, s, type);
                }
            }
            if (value is Binding binding)
            {
                if (m.Bindable == null)
                {
                    throw Error(el, m.Name + " is not a bindable property");
                }
                ((BindableObject)obj).SetBinding(m.Bindable, binding);
                return;
            }
            if (value is DynamicResource dynamic && !(obj is Setter))
            {
                if (m.Bindable == null)
                {
                    throw Error(el, m.Name + " is not a bindable property");
                }
                ((BindableObject)obj).SetDynamic(m.Bindable, dynamic.Key, false);
                return;
            }
            Set(obj, el, m, value);
        }

        // Assign a built value, or add it to the member's collection when it is not of the member's type.
        void Set(object obj, XElement el, Member m, object value)
        {
            var type = MemberType(obj, m);
            if (obj is Setter setter && m.Name == "Value" && !(value is DynamicResource) && !XamlConvert.TryTo(value, type, out _))
            {
                // Kept as written; applying the style skips it.
                Warn(el, "Setter value " + value + " does not fit " + setter.Property);
                setter.Value = value;
                return;
            }
            if (value is DynamicResource || value == null || type.IsInstanceOfType(value) || XamlConvert.TryTo(value, type, out _))
            {
                var converted = value is DynamicResource ? value : XamlConvert.To(value, type);
                if (m.Bindable != null)
                {
                    ((BindableObject)obj).SetValue(m.Bindable, converted);
                    return;
                }
                if (m.Property != null && m.Property.CanWrite)
                {
                    m.Property.SetValue(obj, converted);
                    return;
                }
            }
            var current = Current(obj, m);
            if (current == null || value == null)
            {
                throw Error(el, "Cannot assign " + value?.GetType().Name + " to " + m.Name);
            }
            AddToCollection(current, el, value);
        }

        void AddToCollection(object collection, XElement el, object value)
        {
            if (collection is ResourceDictionary rd)
            {
                AddResource(rd, el, value);
                return;
            }
            var adds = collection.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(mi => mi.Name == "Add" && mi.GetParameters().Length == 1).ToList();
            foreach (var add in adds)
            {
                if (add.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                {
                    add.Invoke(collection, new[] { value });
                    return;
                }
            }
            foreach (var add in adds)
            {
                if (XamlConvert.TryTo(value, add.GetParameters()[0].ParameterType, out var converted))
                {
                    add.Invoke(collection, new[] { converted });
                    return;
                }
            }
            throw Error(el, "Cannot add " + value?.GetType().Name + " to " + collection.GetType().Name);
        }

        void AddResource(ResourceDictionary rd, XElement el, object value)
        {
            var key = (string)el.Attribute(XName.Get("Key", X2009));
            if (key != null)
            {
                rd.Add(key, value);
            }
            else if (value is Style style)
            {
                rd.Add(style);
            }
            else if (value is ResourceDictionary merged)
            {
                rd.MergedDictionaries.Add(merged);
            }
            else
            {
                throw Error(el, "Resources in ResourceDictionary require a x:Key attribute");
            }
        }

        void RegisterName(object obj, string name)
        {
            if (!(obj is Element))
            {
                var p = obj.GetType().GetProperty("Name");
                if (p != null && p.PropertyType == typeof(string) && p.CanWrite)
                {
                    p.SetValue(obj, name);
                    return;
                }
            }
            names[name] = obj;
            if (obj is Element e && e.StyleId == null)
            {
                e.StyleId = name;
            }
        }

        void Hook(object obj, XElement el, EventInfo ev, string methodName)
        {
            MethodInfo method = null;
            for (var t = root.GetType(); t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == methodName && mi.GetParameters().Length == 2);
            }
            if (method == null)
            {
                throw Error(el, "No method " + methodName + " on " + root.GetType().FullName + " for event " + ev.Name);
            }
            ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, method));
        }

        // Setter Property="Name" (on the enclosing Style's TargetType or element) or "Owner.Name".
        BindableProperty SetterProperty(XElement el, string name)
        {
            Type owner = typeof(VisualElement);
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                if (scopes[i] is Style style)
                {
                    owner = style.TargetType;
                    break;
                }
                if (scopes[i] is BindableObject b)
                {
                    owner = b.GetType();
                    break;
                }
            }
            var prop = name;
            int dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                owner = ResolveTypeName(el, name.Substring(0, dot)) ?? throw Error(el, "Type " + name.Substring(0, dot) + " not found");
                prop = name.Substring(dot + 1);
            }
            return FindBindable(owner, prop) ?? throw Error(el, owner.Name + " has no bindable property " + prop);
        }

        void LoadSource(ResourceDictionary rd, XElement el, string source)
        {
            var entry = XamlResources.FindByPath(file.Assembly, source, file.Path)
                ?? throw Error(el, "No embedded XAML for ResourceDictionary Source=\"" + source + "\"");
            ResourceDictionary loaded;
            if (entry.Class != null)
            {
                var type = FindClrType(entry.Class, null) ?? throw Error(el, "Type " + entry.Class + " not found");
                try
                {
                    loaded = (ResourceDictionary)Activator.CreateInstance(type, true);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            else
            {
                loaded = new ResourceDictionary();
                Load(loaded, entry);
            }
            rd.Source = new Uri(source, UriKind.RelativeOrAbsolute);
            rd.MergedInstance = loaded;
            ResourceDictionary.Changed();
        }

        object OnPlatform(XElement el)
        {
            var typeName = (string)el.Attribute(XName.Get("TypeArguments", X2009));
            var type = typeName == null ? typeof(object) : ResolveTypeName(el, typeName) ?? throw Error(el, "Type " + typeName + " not found");
            foreach (var on in el.Elements().Where(e => e.Name.LocalName == "On"))
            {
                var platforms = ((string)on.Attribute("Platform") ?? "").Split(',').Select(p => p.Trim());
                // This stub always picks the Android entry, then Default, whatever platform is
                // running. Xamarin.Forms picks the entry by Device.RuntimePlatform, and the
                // element builds an OnPlatform<T> that converts to the chosen value, rather than
                // giving the value itself.
                if (platforms.Contains(Device.Android))
                {
                    var v = on.Attribute("Value");
                    if (v != null)
                    {
                        return Value(on, v.Value, type);
                    }
                    var child = on.Elements().FirstOrDefault();
                    return child == null ? null : XamlConvert.To(Create(child), type);
                }
            }
            var def = el.Attribute("Default");
            if (def != null)
            {
                return Value(el, def.Value, type);
            }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        object Value(XElement el, string s, Type type)
        {
            if (!s.StartsWith("{"))
            {
                return Convert(el, s, type);
            }
            var v = Evaluate(el, s);
            return v is RawString raw ? Convert(el, raw.Value, type) : XamlConvert.To(v, type);
        }

        // A DataTemplate keeps its XML and builds a fresh tree (with its own names) for each CreateContent().
        object Template(XElement el)
        {
            var body = el.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains('.'));
            var snapshot = scopes.ToList();
            return new DataTemplate(() =>
            {
                if (body == null)
                {
                    return null;
                }
                var loader = new XamlLoader(root, file, snapshot.ToList());
                var content = loader.Create(body);
                loader.Finish(content);
                return content;
            });
        }

        object Evaluate(XElement el, string markup)
        {
            ParseMarkup(markup, out var name, out var positional, out var named);
            string ns;
            int colon = name.IndexOf(':');
            if (colon > 0)
            {
                ns = el.GetNamespaceOfPrefix(name.Substring(0, colon))?.NamespaceName;
                name = name.Substring(colon + 1);
            }
            else
            {
                ns = el.GetDefaultNamespace().NamespaceName;
            }
            if (name.EndsWith("Extension"))
            {
                name = name.Substring(0, name.Length - "Extension".Length);
            }
            if (ns == X2009 || ns == X2006)
            {
                switch (name)
                {
                    case "Null":
                        return null;
                    case "Static":
                        return StaticMember(el, positional ?? named["Member"]);
                    case "Type":
                        return ResolveTypeName(el, positional ?? named["TypeName"]);
                }
            }
            else if (ns == XF)
            {
                switch (name)
                {
                    case "Binding":
                        var binding = new Binding { Path = positional };
                        foreach (var kv in named)
                        {
                            var p = typeof(Binding).GetProperty(kv.Key) ?? throw Error(el, "Binding has no " + kv.Key + " in the stand-in");
                            p.SetValue(binding, kv.Value.StartsWith("{") ? Evaluate(el, kv.Value) : Convert(el, kv.Value, p.PropertyType));
                        }
                        return binding;
                    case "StaticResource":
                        return FindStatic(el, positional ?? named["Key"]);
                    case "DynamicResource":
                        return new DynamicResource(positional ?? named["Key"]);
                    case "OnPlatform":
                        // As with the element form, only the Android value or Default is read
                        // here. Xamarin.Forms' OnPlatformExtension also reads iOS, UWP and its
                        // other platform properties and picks the one for the running platform.
                        if (named.TryGetValue(Device.Android, out var v) || named.TryGetValue("Default", out v))
                        {
                            return new RawString { Value = v };
                        }
                        return NoValue;
                    case "DataTemplate":
                        var typeName = positional ?? named["TypeName"];
                        return new DataTemplate(() => Activator.CreateInstance(ResolveTypeName(el, typeName)
                            ?? throw new XamlParseException(file.Path + ": DataTemplate type " + typeName + " not found")));
                }
            }
            // Every markup extension not matched above throws in this stub. Xamarin.Forms also
            // provides others, such as x:Reference, x:Array, OnIdiom and TemplateBinding.
            throw Error(el, "Markup extension {" + name + "} is not supported by the stand-in");
        }

        // "{Name positional, Key=Value, Key='quoted, value', Key={Nested ...}}"
        static void ParseMarkup(string markup, out string name, out string positional, out Dictionary<string, string> named)
        {
            var inner = markup.Trim();
            inner = inner.Substring(1, inner.Length - 2).Trim();
            int end = 0;
            while (end < inner.Length && !char.IsWhiteSpace(inner[end]))
            {
                end++;
            }
            name = inner.Substring(0, end);
            positional = null;
            named = new Dictionary<string, string>();
            var rest = inner.Substring(end);
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i <= rest.Length; i++)
            {
                char c = i < rest.Length ? rest[i] : ',';
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                    continue;
                }
                if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '{')
                {
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    parts.Add(rest.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            foreach (var part in parts.Where(p => p.Length > 0))
            {
                int eq = part.IndexOf('=');
                int brace = part.IndexOfAny(new[] { '{', '\'', '"' });
                if (eq > 0 && (brace < 0 || eq < brace))
                {
                    named[part.Substring(0, eq).Trim()] = Unquote(part.Substring(eq + 1).Trim());
                }
                else
                {
                    positional = Unquote(part);
                }
            }
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && (s[0] == '\'' || s[0] == '"') && s[s.Length - 1] == s[0] ? s.Substring(1, s.Length - 2) : s;
        }

        // Resources of the objects being built (innermost first), then the root's parents, then the Application.
        object FindStatic(XElement el, string key)
        {
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                var rd = scopes[i] as ResourceDictionary ?? (scopes[i] as Element)?.LocalResources;
                if (rd != null && rd.TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            if (root is BindableObject b && b.TryFindResource(key, out var found))
            {
                return found;
            }
            throw Error(el, "StaticResource not found for key " + key);
        }

        object StaticMember(XElement el, string member)
        {
            int dot = member.LastIndexOf('.');
            var type = ResolveTypeName(el, member.Substring(0, dot)) ?? throw Error(el, "Type of " + member + " not found");
            var name = member.Substring(dot + 1);
            var f = type.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (f != null)
            {
                return f.GetValue(null);
            }
            var p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return p != null ? p.GetValue(null) : throw Error(el, "No static member " + member);
        }

        object Convert(XElement el, string s, Type type)
        {
            try
            {
                return XamlConvert.FromString(s, type);
            }
            catch (Exception e) when (!(e is XamlParseException))
            {
                throw Error(el, "Cannot convert \"" + s + "\" to " + type.Name + ": " + e.Message);
            }
        }

        static string ContentPropertyName(Type type)
        {
            return type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
        }

        Type ResolveTypeName(XElement el, string qualified)
        {
            int colon = qualified.IndexOf(':');
            if (colon < 0)
            {
                return ResolveType(el, el.GetDefaultNamespace().NamespaceName, qualified);
            }
            var ns = el.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            return ns == null ? null : ResolveType(el, ns.NamespaceName, qualified.Substring(colon + 1));
        }

        Type ResolveType(XElement el, string ns, string name)
        {
            if (ns == XF)
            {
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + name);
            }
            if (ns == X2009 || ns == X2006)
            {
                return xTypes.TryGetValue(name, out var x) ? x : null;
            }
            if (ns.StartsWith("clr-namespace:") || ns.StartsWith("using:"))
            {
                var parts = ns.Substring(ns.IndexOf(':') + 1).Split(';');
                string assembly = parts.Skip(1).Select(p => p.Trim()).Where(p => p.StartsWith("assembly=")).Select(p => p.Substring(9)).FirstOrDefault();
                return FindClrType(parts[0].Trim() + "." + name, assembly);
            }
            foreach (var definition in XmlnsDefinitions(ns))
            {
                var type = FindClrType(definition.ClrNamespace + "." + name, definition.AssemblyName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        // The [assembly: XmlnsDefinition] attributes for a URI xmlns, in the loaded assemblies and those the XAML's assembly references.
        List<XmlnsDefinitionAttribute> XmlnsDefinitions(string ns)
        {
            foreach (var an in file.Assembly.GetReferencedAssemblies())
            {
                try
                {
                    Assembly.Load(an);
                }
                catch (Exception)
                {
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetCustomAttributes<XmlnsDefinitionAttribute>())
                .Where(d => d.XmlNamespace == ns).ToList();
        }

        // NS.T in any loaded assembly; loads the named assembly and the root assembly's references when missing.
        Type FindClrType(string fullName, string assemblyName)
        {
            lock (clrTypes)
            {
                if (clrTypes.TryGetValue(fullName, out var cached))
                {
                    return cached;
                }
            }
            var type = Search(fullName);
            if (type == null)
            {
                var toLoad = file.Assembly.GetReferencedAssemblies().ToList();
                if (assemblyName != null)
                {
                    toLoad.Insert(0, new AssemblyName(assemblyName));
                }
                foreach (var an in toLoad)
                {
                    try
                    {
                        Assembly.Load(an);
                    }
                    catch (Exception)
                    {
                    }
                }
                type = Search(fullName);
            }
            if (type != null)
            {
                lock (clrTypes)
                {
                    clrTypes[fullName] = type;
                }
            }
            return type;
        }

        Type Search(string fullName)
        {
            var t = file.Assembly.GetType(fullName);
            if (t != null)
            {
                return t;
            }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!a.IsDynamic && (t = a.GetType(fullName)) != null)
                {
                    return t;
                }
            }
            return null;
        }

        XamlParseException Error(XElement el, string message)
        {
            return new XamlParseException(Where(el) + ": " + message);
        }

        void Warn(XElement el, string message)
        {
            Log.Warning("Xaml", Where(el) + ": " + message);
        }

        string Where(XElement el)
        {
            var li = (IXmlLineInfo)el;
            return file.Path + "(" + li.LineNumber + "," + li.LinePosition + ")";
        }
    }
}
