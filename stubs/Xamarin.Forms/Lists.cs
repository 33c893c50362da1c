// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get { return view; }
            set
            {
                ContentView.Reparent(this, view, value);
                view = value;
            }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return view == null ? new Element[0] : new Element[] { view }; }
        }

        // The row's context actions (long press; the phone's menu LIST INDEX TEXT); they take the row's BindingContext.
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();

        internal override IEnumerable<Element> PropagationChildren
        {
            get { return base.PropagationChildren.Concat(ContextActions); }
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; private set; }
        public object Item { get; private set; }
        public int ItemIndex { get; private set; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex)
        {
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Item { get; private set; }
        public int ItemIndex { get; private set; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; private set; }
        public int SelectedItemIndex { get; private set; }
    }

    // Items come from ItemTemplate (a ViewCell, or a View); Footer (a view) follows them.
    public class ListView : ItemsView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ListView), Color.Default);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ContentView.Reparent((Element)b, o, n));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ListViewSelectionMode SelectionMode
        {
            get { return (ListViewSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public bool HasUnevenRows
        {
            get { return (bool)GetValue(HasUnevenRowsProperty); }
            set { SetValue(HasUnevenRowsProperty, value); }
        }

        public int RowHeight
        {
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        public SeparatorVisibility SeparatorVisibility
        {
            get { return (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); }
            set { SetValue(SeparatorVisibilityProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public Color SeparatorColor
        {
            get { return (Color)GetValue(SeparatorColorProperty); }
            set { SetValue(SeparatorColorProperty, value); }
        }

        public object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        // Raised by the phone's scroll NAME for the last item only (nothing is laid out, so nothing else "appears").
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

        // Called by the phone (scroll NAME): the last item comes into view.
        public void SendLastItemAppearing()
        {
            int count = Count;
            if (count > 0)
            {
                ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(ItemAt(count - 1), count - 1));
            }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Footer is View footer ? base.LogicalChildren.Concat(new[] { footer }).ToList() : base.LogicalChildren; }
        }

        internal override IEnumerable<Element> PropagationChildren
        {
            get { return Footer is View footer ? base.PropagationChildren.Concat(new[] { footer }) : base.PropagationChildren; }
        }

        // Called by the phone for a tap on item index: it becomes the selected item (unless selection is off), then ItemTapped.
        public void SendItemTapped(int index)
        {
            var item = ItemAt(index);
            if (SelectionMode != ListViewSelectionMode.None)
            {
                SelectedItem = item;
            }
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        void OnSelectedItemChanged(object item)
        {
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, item == null ? -1 : IndexOf(item)));
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        {
            PreviousSelection = previousSelection;
            CurrentSelection = currentSelection;
        }

        public IReadOnlyList<object> PreviousSelection { get; private set; }
        public IReadOnlyList<object> CurrentSelection { get; private set; }
    }

    // How a CollectionView places its items; only held. XAML writes it as "VerticalList", "HorizontalList", "VerticalGrid, N" or "HorizontalGrid, N".
    public abstract class ItemsLayout : BindableObject
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation)
        {
            Orientation = orientation;
        }

        public ItemsLayoutOrientation Orientation { get; set; }

        public static implicit operator ItemsLayout(string text)
        {
            // Names are matched by prefix and suffix only: a first part starting with "Horizontal"
            // is horizontal and anything else vertical, so "DiagonalList" gives a vertical
            // LinearItemsLayout, while Xamarin.Forms accepts only the exact names. A span that is
            // not a number makes int.Parse throw FormatException.
            var parts = text.Split(',').Select(p => p.Trim()).ToArray();
            var orientation = parts[0].StartsWith("Horizontal") ? ItemsLayoutOrientation.Horizontal : ItemsLayoutOrientation.Vertical;
            if (parts[0].EndsWith("Grid"))
            {
                return new GridItemsLayout(parts.Length > 1 ? int.Parse(parts[1]) : 1, orientation);
            }
            if (parts[0].EndsWith("List"))
            {
                return new LinearItemsLayout(orientation);
            }
            throw new FormatException("Cannot convert \"" + text + "\" to ItemsLayout");
        }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public LinearItemsLayout() : base(ItemsLayoutOrientation.Vertical)
        {
        }

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        /// <summary>
        /// ItemSpacing here, like Span and the grid spacings, is a plain property, unlike
        /// Xamarin.Forms, where these are bindable properties.
        /// </summary>
        public double ItemSpacing { get; set; }
    }

    public class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout() : this(1, ItemsLayoutOrientation.Vertical)
        {
        }

        public GridItemsLayout(ItemsLayoutOrientation orientation) : this(1, orientation)
        {
        }

        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation)
        {
            // Any span is kept, zero or below included ("VerticalGrid, 0" gives Span 0), unlike
            // Xamarin.Forms, which rejects a span less than 1.
            Span = span;
        }

        public int Span { get; set; }
        public double VerticalItemSpacing { get; set; }
        public double HorizontalItemSpacing { get; set; }
    }

    public class CollectionView : ItemsView
    {
        // For the phone: the item index last scrolled to (-1: none); the screen shows it.
        public int ScrolledTo { get; private set; } = -1;

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            // Only the index is recorded: groupIndex, position and animate are ignored and nothing
            // moves, unlike Xamarin.Forms, where they choose the group and where the item lands.
            ScrolledTo = index;
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CollectionView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CollectionView)b).OnSelectedItemChanged(o, n));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(CollectionView), SelectionMode.None);
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(ItemsLayout), typeof(CollectionView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Vertical));
        public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(CollectionView), false,
            propertyChanged: (b, o, n) => ((CollectionView)b).ResetViews());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(CollectionView), null,
            propertyChanged: (b, o, n) => ((CollectionView)b).ResetViews());

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public ItemsLayout ItemsLayout
        {
            get { return (ItemsLayout)GetValue(ItemsLayoutProperty); }
            set { SetValue(ItemsLayoutProperty, value); }
        }

        public bool IsGrouped
        {
            get { return (bool)GetValue(IsGroupedProperty); }
            set { SetValue(IsGroupedProperty, value); }
        }

        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }

        internal override bool IsGroupedList
        {
            get { return IsGrouped; }
        }

        internal override DataTemplate HeaderTemplate
        {
            get { return GroupHeaderTemplate; }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void OnSelectedItemChanged(object oldItem, object newItem)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                oldItem == null ? new object[0] : new[] { oldItem }, newItem == null ? new object[0] : new[] { newItem }));
        }
    }
}
