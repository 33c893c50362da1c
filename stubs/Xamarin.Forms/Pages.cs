// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        bool appeared;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// Forms' own Page.OnBackButtonPressed pops the page from the modal stack when it is a
        /// modal page (one that is not MainPage and hangs from the Application) and then reports
        /// the key as handled; this stub always returns false, so the back key never closes a modal
        /// page here, and a NavigationPage or TabbedPage whose shown page declines the key also
        /// returns false.
        /// </summary>
        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }

        // Sent by the stand-in itself when the page enters the visible chain (see PageTree); not by the phone.
        public void SendAppearing()
        {
            if (appeared)
            {
                return;
            }
            appeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            if (!appeared)
            {
                return;
            }
            appeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Dialog.Show(this, title, message, false, cancel, null, new string[0]);
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await Dialog.Show(this, title, message, false, cancel, null, new[] { accept }) == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return Dialog.Show(this, title, null, true, cancel, destruction, buttons ?? new string[0]);
        }

        // The phone's back key: true when the page (or its container) handled it.
        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        // The page shown inside this one (NavigationPage top, TabbedPage current, Shell tab), or null.
        internal virtual Page VisibleChild(bool throwOnCreate)
        {
            return null;
        }

        // The buttons of the page's nav bar (the phone shows them while the nav bar is visible; tap NAME|TEXT).
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

        internal override IEnumerable<Element> PropagationChildren
        {
            get { return base.PropagationChildren.Concat(ToolbarItems); }
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ImageSource IconImageSource { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ContentView.Reparent((Element)b, o, n));

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Content == null ? new Element[0] : new Element[] { Content }; }
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
    }

    // A navigation stack: NavigationPage, or a Shell section.
    internal interface IPageStack
    {
        IReadOnlyList<Page> Stack { get; }
        // Something above the root page: a Shell section's pushed pages count even while its root page is not created.
        bool CanPop { get; }
        void Push(Page page);
        Page Pop();
    }

    // page.Navigation: push/pop go to the nearest NavigationPage or Shell section above the element; modals to the Application.
    internal sealed class PageNavigation : INavigation
    {
        readonly Element owner;
        // Pages pushed while the element's tree hangs from nothing: Forms keeps them and pushes them once the tree is attached again.
        readonly List<Page> waiting = new List<Page>();

        public PageNavigation(Element owner)
        {
            this.owner = owner;
        }

        IPageStack Host
        {
            get
            {
                for (var e = owner; e != null; e = e.Parent)
                {
                    if (e is IPageStack s)
                    {
                        return s;
                    }
                    if (e is Shell shell)
                    {
                        // Shell.Navigation works on the current tab.
                        return shell.CurrentItem?.CurrentItem;
                    }
                }
                return null;
            }
        }

        IPageStack RequireHost()
        {
            return Host ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public IReadOnlyList<Page> NavigationStack
        {
            get { return Host?.Stack ?? new Page[0]; }
        }

        public IReadOnlyList<Page> ModalStack
        {
            get { return Application.Current?.Modals ?? new List<Page>(); }
        }

        public Task PushAsync(Page page)
        {
            var host = Host;
            if (host == null)
            {
                var top = owner;
                while (top.Parent != null)
                {
                    top = top.Parent;
                }
                if (!(top is Page) && top is NavigableElement detached)
                {
                    ((PageNavigation)detached.Navigation).waiting.Add(page);
                    return Task.CompletedTask;
                }
            }
            (host ?? RequireHost()).Push(page);
            return Task.CompletedTask;
        }

        internal void Attached()
        {
            if (waiting.Count == 0)
            {
                return;
            }
            var pages = waiting.ToList();
            waiting.Clear();
            foreach (var page in pages)
            {
                PushAsync(page);
            }
        }

        /// <summary>
        /// The animated flag is ignored by this overload and by the other animated overloads below.
        /// Each call pushes or pops at once and returns an already completed task. Forms completes
        /// these tasks only after the platform transition has run.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            return PushAsync(page);
        }

        public Task<Page> PopAsync()
        {
            var host = RequireHost();
            return Task.FromResult(host.CanPop ? host.Pop() : null);
        }

        public Task<Page> PopAsync(bool animated)
        {
            return PopAsync();
        }

        public Task PopToRootAsync()
        {
            var host = RequireHost();
            while (host.CanPop)
            {
                host.Pop();
            }
            return Task.CompletedTask;
        }

        public Task PopToRootAsync(bool animated)
        {
            return PopToRootAsync();
        }

        public Task PushModalAsync(Page page)
        {
            var app = Application.Current;
            app.Modals.Add(page);
            page.Parent = app;
            PageTree.Invalidate();
            return Task.CompletedTask;
        }

        public Task PushModalAsync(Page page, bool animated)
        {
            return PushModalAsync(page);
        }

        public Task<Page> PopModalAsync()
        {
            var modals = Application.Current.Modals;
            if (modals.Count == 0)
            {
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            }
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            page.Parent = null;
            PageTree.Invalidate();
            return Task.FromResult(page);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            return PopModalAsync();
        }
    }

    public class NavigationPage : Page, IPageStack
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            Push(root);
        }

        public static readonly BindableProperty IconColorProperty = BindableProperty.CreateAttached("IconColor", typeof(Color), typeof(NavigationPage), Color.Default);

        public static Color GetIconColor(BindableObject page)
        {
            return (Color)page.GetValue(IconColorProperty);
        }

        public static void SetIconColor(BindableObject page, Color value)
        {
            page.SetValue(IconColorProperty, value);
        }

        public static bool GetHasNavigationBar(BindableObject page)
        {
            return (bool)page.GetValue(HasNavigationBarProperty);
        }

        public static void SetHasNavigationBar(BindableObject page, bool value)
        {
            page.SetValue(HasNavigationBarProperty, value);
        }

        public Page CurrentPage
        {
            get { return stack.LastOrDefault(); }
        }

        public Page RootPage
        {
            get { return stack.FirstOrDefault(); }
        }

        IReadOnlyList<Page> IPageStack.Stack
        {
            get { return stack; }
        }

        bool IPageStack.CanPop
        {
            get { return stack.Count > 1; }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return stack; }
        }

        public Task PushAsync(Page page)
        {
            Push(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            return Task.FromResult(stack.Count > 1 ? Pop() : null);
        }

        void Push(Page page)
        {
            stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
            PageTree.Invalidate();
        }

        void IPageStack.Push(Page page)
        {
            Push(page);
        }

        Page Pop()
        {
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            page.Parent = null;
            OnPropertyChanged(nameof(CurrentPage));
            PageTree.Invalidate();
            return page;
        }

        Page IPageStack.Pop()
        {
            return Pop();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (stack.Count > 1)
            {
                Pop();
                return true;
            }
            return false;
        }

        internal override Page VisibleChild(bool throwOnCreate)
        {
            return CurrentPage;
        }
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        readonly ElementCollection<Page> children;
        Page currentPage;

        public TabbedPage()
        {
            children = new ElementCollection<Page>(this, () =>
            {
                if (currentPage == null || !children.Contains(currentPage))
                {
                    CurrentPage = children.FirstOrDefault();
                }
            });
        }

        public IList<Page> Children
        {
            get { return children; }
        }

        public Page CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage == value)
                {
                    return;
                }
                currentPage = value;
                OnPropertyChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
                PageTree.Invalidate();
            }
        }

        public event EventHandler CurrentPageChanged;

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return children; }
        }

        protected override bool OnBackButtonPressed()
        {
            return CurrentPage != null && CurrentPage.SendBackButtonPressed();
        }

        internal override Page VisibleChild(bool throwOnCreate)
        {
            return CurrentPage;
        }
    }

    public class Application : Element
    {
        static Application current;
        ResourceDictionary resources;
        Page mainPage;
        internal readonly List<Page> Modals = new List<Page>();

        public Application()
        {
            current = this;
            if (Device.MainThreadContext == null)
            {
                Device.MainThreadContext = SynchronizationContext.Current;
            }
        }

        public static Application Current
        {
            get { return current; }
            set { current = value; }
        }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set
            {
                resources = value;
                RefreshDynamicResources();
            }
        }

        internal override ResourceDictionary LocalResources
        {
            get { return resources; }
        }

        public Page MainPage
        {
            get { return mainPage; }
            // Forms throws ArgumentNullException when MainPage is set to null. This stub accepts
            // null: it detaches the old page and leaves the visible chain empty unless a modal
            // page is open.
            set
            {
                if (mainPage == value)
                {
                    return;
                }
                if (mainPage != null && mainPage.Parent == this)
                {
                    mainPage.Parent = null;
                }
                mainPage = value;
                if (value != null)
                {
                    value.Parent = this;
                }
                OnPropertyChanged();
                PageTree.Invalidate();
            }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return (mainPage == null ? new Page[0] : new[] { mainPage }).Concat(Modals).ToList(); }
        }

        public event EventHandler<Page> PageAppearing;
        public event EventHandler<Page> PageDisappearing;

        internal void OnPageAppearing(Page page, bool appearing)
        {
            (appearing ? PageAppearing : PageDisappearing)?.Invoke(this, page);
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        public void SendStart()
        {
            OnStart();
        }

        /// <summary>
        /// Forms also saves Application.Properties after OnSleep. This stub has no Properties and
        /// only calls OnSleep.
        /// </summary>
        public void SendSleep()
        {
            OnSleep();
        }

        public void SendResume()
        {
            OnResume();
        }
    }
}

namespace Xamarin.Forms.Internals
{
    // The visible chain: top modal page (or MainPage), then each container's shown page down to the leaf.
    // Any change posts one update to the main thread that sends Disappearing/Appearing to the pages that left/entered the chain.
    public static class PageTree
    {
        static List<Page> shown = new List<Page>();
        static bool pending;

        // A new app process: no page has been shown, no update is pending, no dialog is open.
        public static void Reset()
        {
            shown = new List<Page>();
            pending = false;
            Dialog.Reset();
        }

        public static IReadOnlyList<Page> VisibleChain()
        {
            return Build(false);
        }

        public static Page VisiblePage()
        {
            return Build(true).LastOrDefault();
        }

        internal static void Invalidate()
        {
            if (pending)
            {
                return;
            }
            pending = true;
            Device.BeginInvokeOnMainThread(Update);
        }

        static void Update()
        {
            pending = false;
            var chain = Build(false);
            var old = shown;
            shown = chain;
            var app = Application.Current;
            for (int i = old.Count - 1; i >= 0; i--)
            {
                if (!chain.Contains(old[i]))
                {
                    old[i].SendDisappearing();
                    app?.OnPageAppearing(old[i], false);
                }
            }
            foreach (var page in chain)
            {
                if (!old.Contains(page))
                {
                    page.SendAppearing();
                    app?.OnPageAppearing(page, true);
                }
            }
        }

        static List<Page> Build(bool throwOnCreate)
        {
            var list = new List<Page>();
            var app = Application.Current;
            if (app == null)
            {
                return list;
            }
            var page = app.Modals.Count > 0 ? app.Modals[app.Modals.Count - 1] : app.MainPage;
            while (page != null && !list.Contains(page))
            {
                list.Add(page);
                page = page.VisibleChild(throwOnCreate);
            }
            return list;
        }
    }

    // An alert or action sheet the app opened: the phone shows it and answers it with one of its buttons.
    public sealed class Dialog
    {
        static readonly List<Dialog> open = new List<Dialog>();
        readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        // The open dialogs, oldest first; the last one is on top.
        public static IReadOnlyList<Dialog> Open
        {
            get
            {
                lock (open)
                {
                    return open.ToList();
                }
            }
        }

        public Page Page { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public bool IsActionSheet { get; private set; }
        public string Cancel { get; private set; }
        // Every button in the order shown: the action sheet's choices and its destruction button, then accept (alert), then cancel.
        public IReadOnlyList<string> Buttons { get; private set; }

        internal static Task<string> Show(Page page, string title, string message, bool sheet, string cancel, string destruction, string[] buttons)
        {
            var all = buttons.Concat(new[] { destruction, cancel }).Where(b => b != null).ToList();
            var dialog = new Dialog { Page = page, Title = title, Message = message, IsActionSheet = sheet, Cancel = cancel, Buttons = all };
            lock (open)
            {
                open.Add(dialog);
            }
            return dialog.answer.Task;
        }

        // A tap on a button (false when the dialog has none with that text); back answers with Cancel (null if it has none).
        public bool Answer(string button)
        {
            if (button != null && !Buttons.Contains(button))
            {
                return false;
            }
            lock (open)
            {
                if (!open.Remove(this))
                {
                    return false;
                }
            }
            answer.TrySetResult(button);
            return true;
        }

        internal static void Reset()
        {
            lock (open)
            {
                open.Clear();
            }
        }
    }
}
