// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Xamarin.Forms
{
    // Text and font properties are one BindableProperty each, shared by Label, Button, Entry and SearchBar,
    // so a Label.FontSizeProperty setter also works in a Button style.
    static class TextElement
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(View), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(View), -1d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(View), null);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(View), FontAttributes.None);
        public static readonly BindableProperty CharacterSpacingProperty = BindableProperty.Create("CharacterSpacing", typeof(double), typeof(View), 0d);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(View), Color.Default);
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label), null);
        public static readonly BindableProperty TextColorProperty = TextElement.TextColorProperty;
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;
        public static readonly BindableProperty FontAttributesProperty = TextElement.FontAttributesProperty;
        public static readonly BindableProperty CharacterSpacingProperty = TextElement.CharacterSpacingProperty;
        public static readonly BindableProperty LineHeightProperty = BindableProperty.Create(nameof(LineHeight), typeof(double), typeof(Label), -1d);
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create(nameof(MaxLines), typeof(int), typeof(Label), -1);
        public static readonly BindableProperty TextTypeProperty = BindableProperty.Create(nameof(TextType), typeof(TextType), typeof(Label), TextType.Text);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Label), TextAlignment.Start);

        /// <summary>
        /// VerticalTextAlignment and Padding are plain properties in this stub, whereas
        /// Xamarin.Forms backs both with bindable properties. So no Style setter, binding or
        /// property-changed callback reaches them here, and a Label style that sets them has no
        /// effect on these two.
        /// </summary>
        public TextAlignment VerticalTextAlignment { get; set; }
        public Thickness Padding { get; set; }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public LineBreakMode LineBreakMode
        {
            get { return (LineBreakMode)GetValue(LineBreakModeProperty); }
            set { SetValue(LineBreakModeProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public double CharacterSpacing
        {
            get { return (double)GetValue(CharacterSpacingProperty); }
            set { SetValue(CharacterSpacingProperty, value); }
        }

        public double LineHeight
        {
            get { return (double)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }

        public int MaxLines
        {
            get { return (int)GetValue(MaxLinesProperty); }
            set { SetValue(MaxLinesProperty, value); }
        }

        public TextType TextType
        {
            get { return (TextType)GetValue(TextTypeProperty); }
            set { SetValue(TextTypeProperty, value); }
        }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(Button), null);

        // Run after Clicked when it can execute.
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty TextColorProperty = TextElement.TextColorProperty;
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;
        public static readonly BindableProperty FontAttributesProperty = TextElement.FontAttributesProperty;
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(Button), -1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Button), -1);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Button), default(Thickness));

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public event EventHandler Clicked;

        // Called by the phone for a tap; it does not check IsEnabled or IsVisible.
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            // The command always gets null as its parameter in this stub, because there is no
            // CommandParameter. Xamarin.Forms' Button has CommandParameter and passes it to
            // CanExecute and Execute.
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        /// <summary>
        /// This stub accepts a relative Uri, whereas Xamarin.Forms' FromUri throws
        /// ArgumentException for one.
        /// </summary>
        public static ImageSource FromUri(Uri uri)
        {
            return new UriImageSource { Uri = uri };
        }

        // An absolute http(s) address is a UriImageSource, anything else a file name.
        public static implicit operator ImageSource(string source)
        {
            if (source == null)
            {
                return null;
            }
            // Only http and https addresses become a UriImageSource in this stub. Xamarin.Forms
            // turns any absolute URI whose scheme is not file into a UriImageSource, so an address
            // with another scheme becomes a FileImageSource here.
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")
                ? FromUri(uri) : FromFile(source);
        }

        public static implicit operator ImageSource(Uri uri)
        {
            return uri == null ? null : FromUri(uri);
        }
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

        public string File
        {
            get { return (string)GetValue(FileProperty); }
            set { SetValue(FileProperty, value); }
        }

        public static implicit operator FileImageSource(string file)
        {
            return file == null ? null : new FileImageSource { File = file };
        }

        public override string ToString()
        {
            return File;
        }
    }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(UriImageSource), null);

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public override string ToString()
        {
            return Uri?.ToString();
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);
        public static readonly BindableProperty IsAnimationPlayingProperty = BindableProperty.Create(nameof(IsAnimationPlaying), typeof(bool), typeof(Image), false);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public bool IsAnimationPlaying
        {
            get { return (bool)GetValue(IsAnimationPlayingProperty); }
            set { SetValue(IsAnimationPlayingProperty, value); }
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ImageButton), Aspect.AspectFit);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(ImageButton), 0);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public event EventHandler Clicked;

        // Called by the phone for a tap; it does not check IsEnabled or IsVisible.
        public void SendClicked()
        {
            // A tap only raises Clicked in this stub. Xamarin.Forms' ImageButton also has Command
            // and CommandParameter, which this stub neither holds nor runs.
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BoxView), Color.Default);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator), false);

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }
    }

    public class IndicatorView : View
    {
        public static readonly BindableProperty IndicatorsShapeProperty = BindableProperty.Create(nameof(IndicatorsShape), typeof(IndicatorShape), typeof(IndicatorView), IndicatorShape.Circle);
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(IndicatorView), 0);
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(IndicatorView), 0);

        public IndicatorShape IndicatorsShape
        {
            get { return (IndicatorShape)GetValue(IndicatorsShapeProperty); }
            set { SetValue(IndicatorsShapeProperty, value); }
        }

        public Color IndicatorColor
        {
            get { return (Color)GetValue(IndicatorColorProperty); }
            set { SetValue(IndicatorColorProperty, value); }
        }

        public Color SelectedIndicatorColor
        {
            get { return (Color)GetValue(SelectedIndicatorColorProperty); }
            set { SetValue(SelectedIndicatorColorProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }
    }

    public class DataTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Type type)
        {
            LoadTemplate = () => Activator.CreateInstance(type);
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate;
        }

        public Func<object> LoadTemplate { get; set; }

        public object CreateContent()
        {
            try
            {
                return LoadTemplate?.Invoke();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    // An items view realises one view per item from ItemTemplate (BindingContext = the item) when ItemViews is read.
    // A template may make a View or a ViewCell (ListView): the cell is the item's root, its View is the item's view.
    // Grouped (CollectionView.IsGrouped): ItemsSource is a list of groups, each a list of items; the items are numbered
    // across the groups, and each group gets a header view from GroupHeaderTemplate (BindingContext = the group).
    public class ItemsView : View
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).ResetViews());

        List<Element> roots = new List<Element>();
        List<(int First, object Group, View Header)> headers = new List<(int, object, View)>();
        bool dirty;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public IReadOnlyList<View> ItemViews
        {
            get
            {
                Realize();
                var list = new List<View>();
                foreach (var root in roots)
                {
                    list.Add(root as View ?? ((ViewCell)root).View ?? new ContentView());
                }
                return list;
            }
        }

        // For the phone: each group, the index of its first item and its header view (none without GroupHeaderTemplate); grouped lists only.
        public IReadOnlyList<(int First, object Group, View Header)> GroupHeaders
        {
            get
            {
                Realize();
                return headers;
            }
        }

        // The items (across the groups when grouped).
        public IReadOnlyList<object> Items
        {
            get
            {
                var list = new List<object>();
                if (ItemsSource != null)
                {
                    foreach (var x in ItemsSource)
                    {
                        if (IsGroupedList && x is IEnumerable group)
                        {
                            list.AddRange(group.Cast<object>());
                        }
                        else if (!IsGroupedList)
                        {
                            list.Add(x);
                        }
                    }
                }
                return list;
            }
        }

        internal virtual bool IsGroupedList
        {
            get { return false; }
        }

        internal virtual DataTemplate HeaderTemplate
        {
            get { return null; }
        }

        // Items first (index i = item i), then the group headers.
        public override IReadOnlyList<Element> LogicalChildren
        {
            get
            {
                Realize();
                return headers.Count == 0 ? roots : roots.Concat(headers.Where(h => h.Header != null).Select(h => (Element)h.Header)).ToList();
            }
        }

        internal override IEnumerable<Element> PropagationChildren
        {
            get { return roots; }
        }

        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o)
            {
                o.CollectionChanged -= ItemsChanged;
            }
            if (newValue is INotifyCollectionChanged n)
            {
                n.CollectionChanged += ItemsChanged;
            }
            dirty = true;
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            dirty = true;
        }

        internal void ResetViews()
        {
            foreach (var v in roots)
            {
                v.Parent = null;
            }
            roots = new List<Element>();
            dirty = true;
        }

        void Realize()
        {
            if (!dirty)
            {
                return;
            }
            dirty = false;
            var old = new Dictionary<object, Element>(ReferenceEqualityComparer.Instance);
            foreach (var v in roots)
            {
                if (v.BindingContext != null)
                {
                    old.TryAdd(v.BindingContext, v);
                }
            }
            var list = new List<Element>();
            foreach (var h in headers.Where(h => h.Header != null))
            {
                h.Header.Parent = null;
            }
            headers = new List<(int, object, View)>();
            if (IsGroupedList && ItemsSource != null)
            {
                foreach (var group in ItemsSource)
                {
                    var header = HeaderTemplate?.CreateContent() as View;
                    if (header != null)
                    {
                        header.BindingContext = group;
                        header.Parent = this;
                    }
                    headers.Add((list.Count, group, header));
                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? new object[0])
                    {
                        list.Add(item != null && old.Remove(item, out var kept) ? kept : MakeRoot(item));
                    }
                }
            }
            else if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    if (item != null && old.Remove(item, out var kept))
                    {
                        list.Add(kept);
                        continue;
                    }
                    list.Add(MakeRoot(item));
                }
            }
            foreach (var v in old.Values)
            {
                v.Parent = null;
            }
            roots = list;
        }

        Element MakeRoot(object item)
        {
            Element root;
            if (ItemTemplate == null)
            {
                root = new Label { Text = item?.ToString() };
            }
            else
            {
                var content = ItemTemplate.CreateContent();
                root = content as View ?? content as ViewCell as Element
                    ?? throw new InvalidOperationException("ItemTemplate must create a View or a ViewCell, not " + content?.GetType().FullName);
            }
            root.BindingContext = item;
            root.Parent = this;
            return root;
        }

        internal object ItemAt(int index)
        {
            var items = Items;
            return index >= 0 && index < items.Count ? items[index] : null;
        }

        internal int IndexOf(object item)
        {
            return Items.ToList().FindIndex(x => Equals(x, item));
        }

        internal int Count
        {
            get { return Items.Count; }
        }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int previousPosition, int currentPosition)
        {
            PreviousPosition = previousPosition;
            CurrentPosition = currentPosition;
        }

        public int PreviousPosition { get; private set; }
        public int CurrentPosition { get; private set; }
    }

    public class CurrentItemChangedEventArgs : EventArgs
    {
        public CurrentItemChangedEventArgs(object previousItem, object currentItem)
        {
            PreviousItem = previousItem;
            CurrentItem = currentItem;
        }

        public object PreviousItem { get; private set; }
        public object CurrentItem { get; private set; }
    }

    public class CarouselView : ItemsView
    {
        // Scrolling to an item makes it the current one at once (no animation).
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            Position = index;
        }

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(o, n));
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView), typeof(IndicatorView), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).UpdateIndicator());

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public bool Loop
        {
            get { return (bool)GetValue(LoopProperty); }
            set { SetValue(LoopProperty, value); }
        }

        public IndicatorView IndicatorView
        {
            get { return (IndicatorView)GetValue(IndicatorViewProperty); }
            set { SetValue(IndicatorViewProperty, value); }
        }

        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            CurrentItem = ItemAt(Position);
            UpdateIndicator();
        }

        void OnPositionChanged(int oldPosition, int newPosition)
        {
            CurrentItem = ItemAt(newPosition);
            UpdateIndicator();
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(oldPosition, newPosition));
        }

        void OnCurrentItemChanged(object oldItem, object newItem)
        {
            int i = 0;
            if (ItemsSource != null && newItem != null)
            {
                foreach (var item in ItemsSource)
                {
                    if (Equals(item, newItem))
                    {
                        Position = i;
                        break;
                    }
                    i++;
                }
            }
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(oldItem, newItem));
        }

        void UpdateIndicator()
        {
            if (IndicatorView != null)
            {
                IndicatorView.Count = Count;
                IndicatorView.Position = Position;
            }
        }
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url)
        {
            return url == null ? null : new UrlWebViewSource { Url = url };
        }

        public static implicit operator WebViewSource(Uri url)
        {
            return url == null ? null : new UrlWebViewSource { Url = url.AbsoluteUri };
        }
    }

    public class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(UrlWebViewSource), null);

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public override string ToString()
        {
            return Url;
        }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(WebViewSource), typeof(WebView), null);

        public WebViewSource Source
        {
            get { return (WebViewSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }

    public enum WebNavigationEvent
    {
        Back = 1,
        Forward,
        NewPage,
        Refresh
    }

    public enum WebNavigationResult
    {
        Success = 1,
        Cancel,
        Timeout,
        Failure
    }

    public class WebNavigatedEventArgs : EventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result)
        {
            NavigationEvent = navigationEvent;
            Source = source;
            Url = url;
            Result = result;
        }

        public WebNavigationEvent NavigationEvent { get; private set; }
        public WebViewSource Source { get; private set; }
        public string Url { get; private set; }
        public WebNavigationResult Result { get; private set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; private set; }
        public string NewTextValue { get; private set; }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputView), null);
        public static readonly BindableProperty PlaceholderColorProperty = TextElement.PlaceholderColorProperty;
        public static readonly BindableProperty TextColorProperty = TextElement.TextColorProperty;
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputView), Keyboard.Default);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(InputView), int.MaxValue);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        // The phone's keyboard takes no more characters than this.
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public int CursorPosition { get; set; }

        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;
        public static readonly BindableProperty FontAttributesProperty = TextElement.FontAttributesProperty;
        public static readonly BindableProperty ClearButtonVisibilityProperty = BindableProperty.Create(nameof(ClearButtonVisibility), typeof(ClearButtonVisibility), typeof(Entry), ClearButtonVisibility.Never);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Entry), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Entry), TextAlignment.Center);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(Entry), ReturnType.Default);
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry), false);

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public ClearButtonVisibility ClearButtonVisibility
        {
            get { return (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); }
            set { SetValue(ClearButtonVisibilityProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public event EventHandler Completed;

        // Called by the phone for the keyboard's Enter/Done key.
        public void SendCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public event EventHandler SearchButtonPressed;

        // Called by the phone (enter NAME).
        public void SendSearchButtonPressed()
        {
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    // A command from actions (LoginViewModel's).
    public sealed class Command : System.Windows.Input.ICommand
    {
        readonly Action<object> execute;

        public Command(Action execute)
        {
            // A null action is not checked in this stub. Xamarin.Forms' Command constructor throws
            // ArgumentNullException, whereas here the failure comes only when Execute runs, as a
            // NullReferenceException.
            this.execute = p => execute();
        }

        public Command(Action<object> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Handlers are dropped, so nothing ever hears of a change. Xamarin.Forms' Command keeps
        /// them and raises the event from ChangeCanExecute, which this stub lacks.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// This gives true for every parameter. Xamarin.Forms also gives true when no canExecute
        /// delegate is given, but it has constructors that take one, which this stub lacks.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    // Brushes are held, never drawn (PrivateArea's header gradient).
    public abstract class Brush : BindableObject
    {
    }

    [ContentProperty("GradientStops")]
    public sealed class LinearGradientBrush : Brush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; } = new Point(1, 0);
        public IList<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }

    public sealed class GradientStop : Element
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(GradientStop), Color.Default);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public float Offset { get; set; }
    }
}
