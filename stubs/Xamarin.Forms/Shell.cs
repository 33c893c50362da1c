// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    // Shell -> ShellItem (TabBar) -> ShellSection (one per tab) -> ShellContent -> the page, created on first show.
    [ContentProperty("Items")]
    public class Shell : Page
    {
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty NavBarHasShadowProperty = BindableProperty.CreateAttached("NavBarHasShadow", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(Shell), null,
            propertyChanged: (b, o, n) => ContentView.Reparent(b as Element, o, b is Element ? n : null));
        public static readonly new BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.CreateAttached("ForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TitleColorProperty = BindableProperty.CreateAttached("TitleColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.CreateAttached("DisabledColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty UnselectedColorProperty = BindableProperty.CreateAttached("UnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarBackgroundColorProperty = BindableProperty.CreateAttached("TabBarBackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarForegroundColorProperty = BindableProperty.CreateAttached("TabBarForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarUnselectedColorProperty = BindableProperty.CreateAttached("TabBarUnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarTitleColorProperty = BindableProperty.CreateAttached("TabBarTitleColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(ShellItem), typeof(Shell), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => PageTree.Invalidate());

        readonly ElementCollection<ShellItem> items;

        public Shell()
        {
            items = new ElementCollection<ShellItem>(this, () =>
            {
                if (CurrentItem == null || !items.Contains(CurrentItem))
                {
                    CurrentItem = items.FirstOrDefault();
                }
            });
        }

        public static Shell Current
        {
            get { return Application.Current?.MainPage as Shell; }
        }

        public IList<ShellItem> Items
        {
            get { return items; }
        }

        public ShellItem CurrentItem
        {
            get { return (ShellItem)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        // The shown page of the current tab: the top of its stack; creates the tab's page on first use (exceptions propagate).
        public Page CurrentPage
        {
            get { return CurrentItem?.CurrentItem?.CurrentPage; }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return items; }
        }

        protected override bool OnBackButtonPressed()
        {
            var section = CurrentItem?.CurrentItem;
            if (section == null)
            {
                return false;
            }
            if (section.CurrentPage != null && section.CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (((IPageStack)section).CanPop)
            {
                ((IPageStack)section).Pop();
                return true;
            }
            return false;
        }

        internal override Page VisibleChild(bool throwOnCreate)
        {
            try
            {
                return CurrentPage;
            }
            catch when (!throwOnCreate)
            {
                return null;
            }
        }

        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetNavBarHasShadow(BindableObject obj) => (bool)obj.GetValue(NavBarHasShadowProperty);
        public static void SetNavBarHasShadow(BindableObject obj, bool value) => obj.SetValue(NavBarHasShadowProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
        public static View GetTitleView(BindableObject obj) => (View)obj.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject obj, View value) => obj.SetValue(TitleViewProperty, value);
        public static Color GetBackgroundColor(BindableObject obj) => (Color)obj.GetValue(BackgroundColorProperty);
        public static void SetBackgroundColor(BindableObject obj, Color value) => obj.SetValue(BackgroundColorProperty, value);
        public static Color GetForegroundColor(BindableObject obj) => (Color)obj.GetValue(ForegroundColorProperty);
        public static void SetForegroundColor(BindableObject obj, Color value) => obj.SetValue(ForegroundColorProperty, value);
        public static Color GetTitleColor(BindableObject obj) => (Color)obj.GetValue(TitleColorProperty);
        public static void SetTitleColor(BindableObject obj, Color value) => obj.SetValue(TitleColorProperty, value);
        public static Color GetDisabledColor(BindableObject obj) => (Color)obj.GetValue(DisabledColorProperty);
        public static void SetDisabledColor(BindableObject obj, Color value) => obj.SetValue(DisabledColorProperty, value);
        public static Color GetUnselectedColor(BindableObject obj) => (Color)obj.GetValue(UnselectedColorProperty);
        public static void SetUnselectedColor(BindableObject obj, Color value) => obj.SetValue(UnselectedColorProperty, value);
        public static Color GetTabBarBackgroundColor(BindableObject obj) => (Color)obj.GetValue(TabBarBackgroundColorProperty);
        public static void SetTabBarBackgroundColor(BindableObject obj, Color value) => obj.SetValue(TabBarBackgroundColorProperty, value);
        public static Color GetTabBarForegroundColor(BindableObject obj) => (Color)obj.GetValue(TabBarForegroundColorProperty);
        public static void SetTabBarForegroundColor(BindableObject obj, Color value) => obj.SetValue(TabBarForegroundColorProperty, value);
        public static Color GetTabBarUnselectedColor(BindableObject obj) => (Color)obj.GetValue(TabBarUnselectedColorProperty);
        public static void SetTabBarUnselectedColor(BindableObject obj, Color value) => obj.SetValue(TabBarUnselectedColorProperty, value);
        public static Color GetTabBarTitleColor(BindableObject obj) => (Color)obj.GetValue(TabBarTitleColorProperty);
        public static void SetTabBarTitleColor(BindableObject obj, Color value) => obj.SetValue(TabBarTitleColorProperty, value);
    }

    public class BaseShellItem : NavigableElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(BaseShellItem), null);
        public static readonly BindableProperty TabIndexProperty = BindableProperty.Create(nameof(TabIndex), typeof(int), typeof(BaseShellItem), 0);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public int TabIndex
        {
            get { return (int)GetValue(TabIndexProperty); }
            set { SetValue(TabIndexProperty, value); }
        }
    }

    [ContentProperty("Items")]
    public class ShellItem : BaseShellItem
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(ShellSection), typeof(ShellItem), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => PageTree.Invalidate());

        readonly ElementCollection<ShellSection> items;

        public ShellItem()
        {
            items = new ElementCollection<ShellSection>(this, () =>
            {
                if (CurrentItem == null || !items.Contains(CurrentItem))
                {
                    CurrentItem = items.FirstOrDefault();
                }
            });
        }

        public IList<ShellSection> Items
        {
            get { return items; }
        }

        // Set it to switch tabs.
        public ShellSection CurrentItem
        {
            get { return (ShellSection)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return items; }
        }
    }

    public class TabBar : ShellItem
    {
    }

    public class FlyoutItem : ShellItem
    {
    }

    [ContentProperty("Items")]
    public class ShellSection : BaseShellItem, IPageStack
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(ShellContent), typeof(ShellSection), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => PageTree.Invalidate());

        readonly ElementCollection<ShellContent> items;
        readonly List<Page> pushed = new List<Page>();

        public ShellSection()
        {
            items = new ElementCollection<ShellContent>(this, () =>
            {
                if (CurrentItem == null || !items.Contains(CurrentItem))
                {
                    CurrentItem = items.FirstOrDefault();
                }
            });
        }

        public IList<ShellContent> Items
        {
            get { return items; }
        }

        public ShellContent CurrentItem
        {
            get { return (ShellContent)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        // The section's navigation stack: its content page (once created), then the pushed pages.
        public IReadOnlyList<Page> Stack
        {
            get
            {
                // In Xamarin.Forms the first entry of a section's Stack is null, standing for the
                // root page. Here it is the created content page, and before creation there is no
                // entry for the root at all, so pushed pages start at index 0.
                var root = CurrentItem?.CreatedPage;
                return (root == null ? new Page[0] : new[] { root }).Concat(pushed).ToList();
            }
        }

        bool IPageStack.CanPop
        {
            get { return pushed.Count > 0; }
        }

        internal Page CurrentPage
        {
            get { return pushed.Count > 0 ? pushed[pushed.Count - 1] : CurrentItem?.GetOrCreateContent(); }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return items.Cast<Element>().Concat(pushed).ToList(); }
        }

        void IPageStack.Push(Page page)
        {
            // The push is immediate and raises no Navigating or Navigated event, unlike a push
            // through Xamarin.Forms Shell navigation, which raises both on the Shell.
            pushed.Add(page);
            page.Parent = this;
            PageTree.Invalidate();
        }

        Page IPageStack.Pop()
        {
            if (pushed.Count == 0)
            {
                return null;
            }
            var page = pushed[pushed.Count - 1];
            pushed.RemoveAt(pushed.Count - 1);
            page.Parent = null;
            PageTree.Invalidate();
            return page;
        }

        // <ShellContent> written straight inside a TabBar gets a section of its own.
        public static implicit operator ShellSection(ShellContent shellContent)
        {
            var section = new ShellSection();
            section.SetBinding(TitleProperty, new Binding(nameof(Title), BindingMode.OneWay, shellContent));
            section.SetBinding(IconProperty, new Binding(nameof(Icon), BindingMode.OneWay, shellContent));
            section.Items.Add(shellContent);
            return section;
        }
    }

    public class Tab : ShellSection
    {
    }

    [ContentProperty("Content")]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(object), typeof(ShellContent), null);
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ShellContent), null);

        internal Page CreatedPage;

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        // The tab's page: Content if it is a page, else made once from ContentTemplate. Creation exceptions propagate.
        public Page GetOrCreateContent()
        {
            if (CreatedPage != null)
            {
                return CreatedPage;
            }
            var content = Content ?? ContentTemplate?.CreateContent();
            if (content == null)
            {
                return null;
            }
            CreatedPage = content as Page ?? throw new System.InvalidOperationException("ShellContent content must be a Page, not " + content.GetType().FullName);
            CreatedPage.Parent = this;
            return CreatedPage;
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return CreatedPage == null ? new Element[0] : new Element[] { CreatedPage }; }
        }
    }
}
