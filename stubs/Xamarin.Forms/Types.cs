// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public enum FlowDirection
    {
        MatchParent,
        LeftToRight,
        RightToLeft
    }

    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Bold = 1,
        Italic = 2
    }

    public enum NamedSize
    {
        Default,
        Micro,
        Small,
        Medium,
        Large,
        Body,
        Header,
        Title,
        Subtitle,
        Caption
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    public enum ScrollOrientation
    {
        Vertical,
        Horizontal,
        Both,
        Neither
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill,
        Fill
    }

    public enum IndicatorShape
    {
        Circle,
        Square
    }

    public enum ClearButtonVisibility
    {
        Never,
        WhileEditing
    }

    public enum ScrollToPosition
    {
        MakeVisible,
        Start,
        Center,
        End
    }

    public enum LineBreakMode
    {
        NoWrap,
        WordWrap,
        CharacterWrap,
        HeadTruncation,
        TailTruncation,
        MiddleTruncation
    }

    public enum ScrollBarVisibility
    {
        Default,
        Always,
        Never
    }

    public enum SeparatorVisibility
    {
        Default,
        None
    }

    public enum ListViewSelectionMode
    {
        None,
        Single
    }

    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public enum ItemsLayoutOrientation
    {
        Vertical,
        Horizontal
    }

    public enum ReturnType
    {
        Default,
        Done,
        Go,
        Next,
        Search,
        Send
    }

    public enum TextType
    {
        Text,
        Html
    }

    [Flags]
    public enum SwipeDirection
    {
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8
    }

    public enum GestureStatus
    {
        Started,
        Running,
        Completed,
        Canceled
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        XProportional = 1,
        YProportional = 2,
        WidthProportional = 4,
        HeightProportional = 8,
        PositionProportional = 3,
        SizeProportional = 12,
        All = 15
    }

    public struct Color : IEquatable<Color>
    {
        // default(Color) is Color.Default: "not set, use the platform's colour".
        readonly bool isSet;

        public Color(double r, double g, double b, double a)
        {
            isSet = true;
            R = Clamp(r);
            G = Clamp(g);
            B = Clamp(b);
            A = Clamp(a);
        }

        public Color(double r, double g, double b) : this(r, g, b, 1)
        {
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public bool IsDefault
        {
            get { return !isSet; }
        }

        /// <summary>
        /// Every component of this value reads 0. In Xamarin.Forms, Color.Default reports -1 for R,
        /// G, B and A.
        /// </summary>
        public static Color Default
        {
            get { return default(Color); }
        }

        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color DarkGray = FromRgb(169, 169, 169);
        public static readonly Color WhiteSmoke = FromRgb(245, 245, 245);
        public static readonly Color Azure = FromRgb(240, 255, 255);
        public static readonly Color CadetBlue = FromRgb(95, 158, 160);
        public static readonly Color PaleTurquoise = FromRgb(175, 238, 238);
        public static readonly Color Orange = FromRgb(255, 165, 0);
        public static readonly Color OrangeRed = FromRgb(255, 69, 0);

        public static Color FromRgb(int r, int g, int b)
        {
            return FromRgba(r, g, b, 255);
        }

        public static Color FromRgb(double r, double g, double b)
        {
            return new Color(r, g, b);
        }

        public static Color FromRgba(int r, int g, int b, int a)
        {
            return new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        }

        public static Color FromRgba(double r, double g, double b, double a)
        {
            return new Color(r, g, b, a);
        }

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB; anything else gives Color.Default.
        public static Color FromHex(string hex)
        {
            // Null gives Color.Default here, where Xamarin.Forms throws. Surrounding spaces are
            // trimmed first, so " #FFF" parses to white; Xamarin.Forms does not trim and gives
            // Color.Default for it.
            if (hex == null)
            {
                return Default;
            }
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var wide = "";
                foreach (var c in hex)
                {
                    wide += new string(c, 2);
                }
                hex = wide;
            }
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
            {
                return Default;
            }
            return FromRgba((int)(v >> 16 & 255), (int)(v >> 8 & 255), (int)(v & 255), (int)(v >> 24));
        }

        public string ToHex()
        {
            if (IsDefault)
            {
                return "";
            }
            return "#" + Byte(A) + Byte(R) + Byte(G) + Byte(B);
        }

        /// <summary>
        /// Xamarin.Forms formats a colour as "[Color: A=…, R=…, G=…, B=…, Hue=…, Saturation=…,
        /// Luminosity=…]". Here it is the "#AARRGGBB" text, for example "#FFFF0000" for Red, or
        /// "Default" when unset.
        /// </summary>
        public override string ToString()
        {
            return IsDefault ? "Default" : ToHex();
        }

        public bool Equals(Color other)
        {
            return isSet == other.isSet && R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is Color c && Equals(c);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(isSet, R, G, B, A);
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Color a, Color b)
        {
            return !a.Equals(b);
        }

        static double Clamp(double v)
        {
            return v < 0 ? 0 : v > 1 ? 1 : v;
        }

        static string Byte(double v)
        {
            return ((int)Math.Round(v * 255)).ToString("X2");
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize)
        {
            return new Thickness(uniformSize);
        }

        public override string ToString()
        {
            return Left + "," + Top + "," + Right + "," + Bottom;
        }
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public static implicit operator GridLength(double absoluteValue)
        {
            return new GridLength(absoluteValue);
        }

        public override string ToString()
        {
            return IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public override string ToString()
        {
            return X + "," + Y + "," + Width + "," + Height;
        }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Font
    {
        public string FontFamily { get; private set; }
        public double FontSize { get; private set; }
        public FontAttributes FontAttributes { get; private set; }

        public static Font SystemFontOfSize(double size)
        {
            return new Font { FontSize = size };
        }

        public static Font SystemFontOfSize(NamedSize size)
        {
            return new Font { FontSize = Device.GetNamedSize(size, typeof(Label)) };
        }

        internal Font With(string family, FontAttributes attributes)
        {
            return new Font { FontFamily = family, FontSize = FontSize, FontAttributes = attributes };
        }

        public override string ToString()
        {
            return "Font " + FontFamily + " " + FontSize + " " + FontAttributes;
        }
    }

    // Maps an xmlns URI (such as the toolkit's) to a CLR namespace, for the XAML loader and the XamlG generator.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XmlnsDefinitionAttribute : Attribute
    {
        public XmlnsDefinitionAttribute(string xmlNamespace, string clrNamespace)
        {
            XmlNamespace = xmlNamespace;
            ClrNamespace = clrNamespace;
        }

        public string XmlNamespace { get; private set; }
        public string ClrNamespace { get; private set; }
        public string AssemblyName { get; set; }
    }

    public abstract class TypeConverter
    {
        public abstract object ConvertFromInvariantString(string value);
    }

    // "14", "Large", "Bold, 16", "SHR, 14": numbers and named sizes are the size, FontAttributes names the attributes, the rest the family.
    public sealed class FontTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var font = Font.SystemFontOfSize(NamedSize.Default);
            string family = null;
            var attributes = FontAttributes.None;
            foreach (var raw in (value ?? "").Split(','))
            {
                var part = raw.Trim();
                if (double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out var size))
                {
                    font = Font.SystemFontOfSize(size);
                }
                else if (Enum.TryParse<NamedSize>(part, out var named))
                {
                    font = Font.SystemFontOfSize(named);
                }
                else if (Enum.TryParse<FontAttributes>(part, out var a))
                {
                    attributes |= a;
                }
                else if (part.Length > 0)
                {
                    family = part;
                }
            }
            return font.With(family, attributes);
        }
    }

    public sealed class Keyboard
    {
        readonly string name;

        Keyboard(string name)
        {
            this.name = name;
        }

        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Url { get; } = new Keyboard("Url");
        public static Keyboard Chat { get; } = new Keyboard("Chat");
        public static Keyboard Plain { get; } = new Keyboard("Plain");

        public override string ToString()
        {
            return name;
        }
    }
}
