// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Padding, like every size, spacing, span and bounds property in these layouts, is only
    /// stored: nothing here measures or arranges children, unlike Xamarin.Forms, where a layout
    /// positions its children from these values.
    /// </summary>
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> children;

        protected Layout()
        {
            children = CreateChildren();
        }

        internal virtual ElementCollection<T> CreateChildren()
        {
            return new ElementCollection<T>(this);
        }

        public IList<T> Children
        {
            get { return children; }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return children; }
        }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public const double AutoSize = -1;
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);

        public static Rectangle GetLayoutBounds(BindableObject bindable)
        {
            return (Rectangle)bindable.GetValue(LayoutBoundsProperty);
        }

        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds)
        {
            bindable.SetValue(LayoutBoundsProperty, bounds);
        }

        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable)
        {
            return (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
        }

        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags)
        {
            bindable.SetValue(LayoutFlagsProperty, flags);
        }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

        public GridLength Height
        {
            get { return (GridLength)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

        public GridLength Width
        {
            get { return (GridLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
    }

    public sealed class RowDefinitionCollection : Collection<RowDefinition>
    {
    }

    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition>
    {
    }

    public interface IGridList<T> : IList<T> where T : View
    {
        void Add(View view, int left, int top);
    }

    // Grid.Children: Add(view, column, row) sets the view's Grid.Column and Grid.Row.
    sealed class GridChildren : ElementCollection<View>, IGridList<View>
    {
        public GridChildren(Element owner) : base(owner)
        {
        }

        public void Add(View view, int left, int top)
        {
            Grid.SetColumn(view, left);
            Grid.SetRow(view, top);
            Add(view);
        }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new ColumnDefinitionCollection());

        public new IGridList<View> Children
        {
            get { return (IGridList<View>)base.Children; }
        }

        internal override ElementCollection<View> CreateChildren()
        {
            return new GridChildren(this);
        }

        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set { SetValue(RowSpacingProperty, value); }
        }

        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        public RowDefinitionCollection RowDefinitions
        {
            get { return (RowDefinitionCollection)GetValue(RowDefinitionsProperty); }
            set { SetValue(RowDefinitionsProperty, value); }
        }

        public ColumnDefinitionCollection ColumnDefinitions
        {
            get { return (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); }
            set { SetValue(ColumnDefinitionsProperty, value); }
        }

        public static int GetRow(BindableObject bindable)
        {
            return (int)bindable.GetValue(RowProperty);
        }

        public static void SetRow(BindableObject bindable, int value)
        {
            bindable.SetValue(RowProperty, value);
        }

        public static int GetColumn(BindableObject bindable)
        {
            return (int)bindable.GetValue(ColumnProperty);
        }

        public static void SetColumn(BindableObject bindable, int value)
        {
            bindable.SetValue(ColumnProperty, value);
        }

        public static int GetRowSpan(BindableObject bindable)
        {
            return (int)bindable.GetValue(RowSpanProperty);
        }

        public static void SetRowSpan(BindableObject bindable, int value)
        {
            bindable.SetValue(RowSpanProperty, value);
        }

        public static int GetColumnSpan(BindableObject bindable)
        {
            return (int)bindable.GetValue(ColumnSpanProperty);
        }

        public static void SetColumnSpan(BindableObject bindable, int value)
        {
            bindable.SetValue(ColumnSpanProperty, value);
        }
    }

    // ContentView, Frame and ScrollView hold one child in Content.
    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => Reparent((Element)b, o, n));

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Content == null ? new Element[0] : new Element[] { Content }; }
        }

        internal static void Reparent(Element owner, object oldChild, object newChild)
        {
            if (oldChild is Element o && o.Parent == owner)
            {
                o.Parent = null;
            }
            if (newChild is Element n)
            {
                n.Parent = owner;
            }
        }
    }

    /// <summary>
    /// A Frame starts with the zero Padding inherited from Layout, unlike Xamarin.Forms, where a
    /// Frame's default padding is 20 on each side.
    /// </summary>
    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Frame), false);

        public bool IsClippedToBounds
        {
            get { return (bool)GetValue(IsClippedToBoundsProperty); }
            set { SetValue(IsClippedToBoundsProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public float CornerRadius
        {
            get { return (float)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
    }

    // Pull to refresh around its content: the phone's refresh NAME sets IsRefreshing (the app watches PropertyChanged).
    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(RefreshView), false, BindingMode.TwoWay);

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) => ContentView.Reparent((Element)b, o, n));

        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        // For the phone: the element the app last scrolled to (no layout, so no offsets).
        public Element ScrolledTo { get; private set; }

        // Nothing is laid out: the content has no size, and the phone's scroll to the end leaves ScrollY at ContentSize.Height - Height.
        public Size ContentSize { get; private set; }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }

        public event EventHandler<ScrolledEventArgs> Scrolled;

        // Called by the phone (scroll NAME): to the end, then Scrolled.
        public void SendScrolledToEnd()
        {
            ScrollY = Math.Max(0, ContentSize.Height - Height);
            Scrolled?.Invoke(this, new ScrolledEventArgs(ScrollX, ScrollY));
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Content == null ? new Element[0] : new Element[] { Content }; }
        }

        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            // Only the target is recorded and the task is already complete: ScrollX and ScrollY
            // stay as they were, Scrolled is not raised and any element is accepted, unlike
            // Xamarin.Forms, which moves the offsets, raises Scrolled and throws for an element
            // outside the ScrollView.
            ScrolledTo = element;
            return Task.CompletedTask;
        }
    }
}
