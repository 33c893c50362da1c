// The phone's commands: what a person does with the screen (tap, type, swipe a carousel, go back, switch tabs...), done on the Forms elements the way the platform would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Device
{
    public sealed partial class Phone
    {
        void Execute(string command)
        {
            var parts = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return;
            }
            string verb = parts[0];
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    TypeText(rest);
                    break;
                case "enter":
                    Enter(rest);
                    break;
                case "item":
                    Item(rest);
                    break;
                case "back":
                    Back();
                    break;
                case "answer":
                    Answer(rest);
                    break;
                case "swipe":
                    Swipe(rest);
                    break;
                case "pinch":
                    Pinch(rest);
                    break;
                case "tab":
                    Tab(rest);
                    break;
                case "open":
                    Open(rest);
                    break;
                case "pick":
                    Pick(rest);
                    break;
                case "check":
                    Check(rest);
                    break;
                case "scroll":
                    Scroll(rest);
                    break;
                case "refresh":
                    Refresh(rest);
                    break;
                case "menu":
                    Menu(rest);
                    break;
                case "file":
                    GiveFile(rest);
                    break;
                case "notification":
                    OpenNotification(rest);
                    break;
                case "network":
                    Network(rest);
                    break;
                case "web":
                    Web(rest);
                    break;
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                    {
                        Say("! usage: wait SECONDS");
                        break;
                    }
                    Loop(TimeSpan.FromSeconds(seconds));
                    break;
                case "show":
                case "quit":
                    break;
                default:
                    Say("! unknown command: " + verb);
                    break;
            }
        }

        void Tap(string target)
        {
            var toolbarItem = Toolbar().FirstOrDefault(t => t.StyleId == target || t.Text == target);
            if (toolbarItem != null)
            {
                toolbarItem.SendClicked();
                return;
            }
            var element = FindByName(target) ?? FindByText(target);
            if (element == null)
            {
                if (!SwitchTab(target, false))
                {
                    Say("! no element " + target);
                }
                return;
            }
            Element child = null;
            for (var e = element; e != null && !(e is Page); child = e, e = e.Parent)
            {
                switch (e)
                {
                    case ListView list when RowOf(list, child) >= 0:
                        // A tap inside a row is a tap on the row.
                        list.SendItemTapped(RowOf(list, child));
                        return;
                    case CollectionView collection when RowOf(collection, child) >= 0 && collection.SelectionMode != SelectionMode.None:
                        collection.SelectedItem = collection.Items[RowOf(collection, child)];
                        return;
                    case Button button:
                        // A disabled button on a device ignores the tap without any message; here
                        // the tap is reported, and nothing is clicked.
                        if (!button.IsEnabled)
                        {
                            Say("! " + target + " is disabled");
                            return;
                        }
                        button.SendClicked();
                        return;
                    case ImageButton imageButton:
                        if (!imageButton.IsEnabled)
                        {
                            Say("! " + target + " is disabled");
                            return;
                        }
                        imageButton.SendClicked();
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        if (!view.IsEnabled)
                        {
                            Say("! " + target + " is disabled");
                            return;
                        }
                        // Every TapGestureRecognizer on the view fires on this one tap, whatever
                        // its NumberOfTapsRequired; on a device a recognizer that needs two taps
                        // waits for the second.
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        {
                            tap.SendTapped(view);
                        }
                        return;
                }
            }
            Say("! " + target + " can't be tapped");
        }

        void TypeText(string rest)
        {
            var parts = rest.Split(' ', 2);
            var name = parts[0];
            var text = parts.Length > 1 ? parts[1] : "";
            var element = FindByName(name) ?? Visible().FirstOrDefault(e => e is InputView input && input.Placeholder == name);
            switch (element)
            {
                case SearchBar bar:
                    bar.Text = text;
                    break;
                case InputView input:
                    // An Entry or Editor; the keyboard takes no more than MaxLength characters.
                    input.Text = text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                    break;
                case null:
                    Say("! no element " + name);
                    break;
                default:
                    Say("! " + name + " is not a text field");
                    break;
            }
        }

        void Enter(string name)
        {
            switch (FindByName(name) ?? Visible().FirstOrDefault(e => e is InputView input && input.Placeholder == name))
            {
                case Entry entry:
                    entry.SendCompleted();
                    break;
                case SearchBar bar:
                    bar.SendSearchButtonPressed();
                    break;
                case null:
                    Say("! no element " + name);
                    break;
                default:
                    Say("! " + name + " is not a text field");
                    break;
            }
        }

        void Item(string rest)
        {
            var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !int.TryParse(parts[1], out int index))
            {
                Say("! usage: item LIST INDEX");
                return;
            }
            var element = FindByName(parts[0]);
            switch (element)
            {
                case CarouselView carousel:
                    int count = Count(carousel.ItemsSource);
                    if (index < 0 || index >= count)
                    {
                        Say("! " + parts[0] + " has " + count + " items");
                        return;
                    }
                    // A swipe on a device moves the carousel one item at a time. Here Position
                    // jumps straight to the index, so going from 0 to 3 gives a single change and
                    // no stop at 1 or 2.
                    carousel.Position = index;
                    break;
                case ListView list:
                    if (!CheckIndex(parts[0], list, index))
                    {
                        return;
                    }
                    list.SendItemTapped(index);
                    break;
                case CollectionView collection:
                    if (!CheckIndex(parts[0], collection, index))
                    {
                        return;
                    }
                    if (collection.SelectionMode == SelectionMode.None)
                    {
                        Say("(" + parts[0] + " selects nothing)");
                        return;
                    }
                    collection.SelectedItem = collection.Items[index];
                    break;
                case null:
                    Say("! no element " + parts[0]);
                    break;
                default:
                    Say("! item: not supported yet for " + element.GetType().Name);
                    break;
            }
        }

        // The index of the item whose root view (or cell) is child, or -1 (not an item: a footer, or nothing).
        static int RowOf(ItemsView items, Element child)
        {
            int index = child == null ? -1 : items.LogicalChildren.ToList().IndexOf(child);
            return index < items.Items.Count ? index : -1;
        }

        bool CheckIndex(string name, ItemsView items, int index)
        {
            int count = items.Items.Count;
            if (index < 0 || index >= count)
            {
                Say("! " + name + " has " + count + " items");
                return false;
            }
            return true;
        }

        // A button of the open alert or action sheet (the one on top).
        void Answer(string text)
        {
            var dialog = Dialog.Open.LastOrDefault();
            if (dialog == null)
            {
                Say("! no alert or action sheet is open");
            }
            else if (!dialog.Answer(text))
            {
                Say("! no button " + text + " (buttons: " + string.Join(", ", dialog.Buttons) + ")");
            }
        }

        // A swipe over the page: the first visible view whose SwipeGestureRecognizer takes that direction gets it.
        void Swipe(string direction)
        {
            if (!Enum.TryParse<SwipeDirection>(direction, true, out var wanted) || !Enum.IsDefined(typeof(SwipeDirection), wanted))
            {
                Say("! usage: swipe left|right|up|down");
                return;
            }
            foreach (var view in Visible().OfType<View>())
            {
                var swipe = view.GestureRecognizers.OfType<SwipeGestureRecognizer>().FirstOrDefault(g => g.Direction.HasFlag(wanted));
                if (swipe != null && view.IsEnabled)
                {
                    swipe.SendSwiped(view, wanted);
                    return;
                }
            }
            Say("(nothing on this page takes a " + direction.ToLowerInvariant() + " swipe)");
        }

        // Two fingers on the named view (or the nearest one around it with a PinchGestureRecognizer): Started, Running with the scale, Completed.
        void Pinch(string rest)
        {
            var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double scale) || scale <= 0)
            {
                Say("! usage: pinch NAME SCALE");
                return;
            }
            var element = FindByName(parts[0]);
            if (element == null)
            {
                Say("! no element " + parts[0]);
                return;
            }
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<PinchGestureRecognizer>().Any())
                {
                    var origin = new Point(0.5, 0.5);
                    foreach (var status in new[] { GestureStatus.Started, GestureStatus.Running, GestureStatus.Completed })
                    {
                        foreach (var pinch in view.GestureRecognizers.OfType<PinchGestureRecognizer>().ToList())
                        {
                            // A real pinch sends many Running updates, each carrying the scale
                            // change since the last one, with the origin under the fingers. Here a
                            // single Running update carries the whole scale, and the origin is
                            // always the view's centre (0.5, 0.5).
                            pinch.SendPinch(view, status, status == GestureStatus.Running ? scale : 1, origin);
                        }
                    }
                    return;
                }
            }
            Say("! " + parts[0] + " can't be pinched");
        }

        void Back()
        {
            var app = Application;
            if (app?.MainPage == null)
            {
                return;
            }
            var dialog = Dialog.Open.LastOrDefault();
            if (dialog != null)
            {
                // Back closes the dialog on top, as its cancel button.
                dialog.Answer(dialog.Cancel);
                return;
            }
            // Back leaves the camera or the gallery without a photo.
            if (MediaPicker.CameraWaiting)
            {
                MediaPicker.AnswerCamera(null);
                return;
            }
            if (Android.App.Activity.SendResult(Android.App.Result.Canceled, null))
            {
                return;
            }
            var modals = app.MainPage.Navigation.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
            if (top.SendBackButtonPressed())
            {
                return;
            }
            if (modals.Count > 0)
            {
                app.MainPage.Navigation.PopModalAsync();
                return;
            }
            Say("(back on the first page: the app would close; it stays)");
        }

        void Tab(string target)
        {
            if (!SwitchTab(target, true))
            {
                Say("! no tab " + target);
            }
        }

        // Switches the Shell's or TabbedPage's tab by index (when byIndex) or title.
        bool SwitchTab(string target, bool byIndex)
        {
            var chain = PageTree.VisibleChain();
            var shell = chain.OfType<Shell>().FirstOrDefault();
            if (shell?.CurrentItem != null)
            {
                var sections = shell.CurrentItem.Items.ToList();
                var section = byIndex && int.TryParse(target, out int n) && n >= 0 && n < sections.Count ? sections[n] : sections.FirstOrDefault(s => s.Title == target);
                if (section != null)
                {
                    shell.CurrentItem.CurrentItem = section;
                    return true;
                }
            }
            var tabbed = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabbed != null)
            {
                var pages = tabbed.Children.ToList();
                var page = byIndex && int.TryParse(target, out int n) && n >= 0 && n < pages.Count ? pages[n] : pages.FirstOrDefault(p => p.Title == target);
                if (page != null)
                {
                    tabbed.CurrentPage = page;
                    return true;
                }
            }
            return false;
        }

        // Pushes a page of the app by class name (a view, such as DSViews, on a page of its own); parameters of the App's type get the running App, the others the arguments (objects as JSON).
        void Open(string rest)
        {
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0)
            {
                Say("! usage: open CLASS [ARGS]");
                return;
            }
            var app = Application;
            var types = AppAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => (typeof(Page).IsAssignableFrom(t) || typeof(View).IsAssignableFrom(t)) && !t.IsAbstract && (t.Name == args[0] || t.FullName == args[0])).ToList();
            if (types.Count == 0)
            {
                Say("! no page class " + args[0]);
                return;
            }
            var given = args.Skip(1).ToList();
            foreach (var type in types)
            {
                foreach (var ctor in type.GetConstructors())
                {
                    var parameters = ctor.GetParameters();
                    if (parameters.Count(p => !IsApp(p.ParameterType, app)) != given.Count)
                    {
                        continue;
                    }
                    var values = new object[parameters.Length];
                    int next = 0;
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        values[i] = IsApp(parameters[i].ParameterType, app) ? app : Convert(given[next++], parameters[i].ParameterType);
                    }
                    var created = ctor.Invoke(values);
                    Push(created as Page ?? new ContentPage { Content = (View)created });
                    return;
                }
            }
            Say("! " + args[0] + " has no constructor with " + given.Count + " arguments");
        }

        // The app's own assemblies: the launcher's (the Android head) and the shared SelmeLio code.
        IEnumerable<Assembly> AppAssemblies()
        {
            var list = new List<Assembly>();
            if (launcherAssembly != null)
            {
                list.Add(launcherAssembly);
            }
            try
            {
                list.Add(Assembly.Load("SelmeLio"));
            }
            catch (System.IO.IOException)
            {
            }
            return list.Distinct();
        }

        static bool IsApp(Type type, Application app)
        {
            return app != null && typeof(Application).IsAssignableFrom(type) && type.IsInstanceOfType(app);
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type.IsClass)
            {
                // A model object (or a list of them) written as JSON without spaces, e.g. {"I3":1,"S1":"活动"}.
                return Newtonsoft.Json.JsonConvert.DeserializeObject(text, type);
            }
            return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        void Push(Page page)
        {
            var app = Application;
            var chain = app?.MainPage == null ? new List<Page>() : PageTree.VisibleChain().ToList();
            var nav = chain.LastOrDefault(p => p is NavigationPage || p is Shell);
            if (nav is Shell || nav is NavigationPage)
            {
                // A Shell pushes onto the current tab's stack.
                nav.Navigation.PushAsync(page);
            }
            else if (app != null)
            {
                app.MainPage = new NavigationPage(page);
            }
        }

        // Opens the N-th posted notification (numbered as listed): its intent goes to the activity or broadcast receiver it names.
        void OpenNotification(string rest)
        {
            Notification notification;
            lock (NotificationManager.Posted)
            {
                if (!int.TryParse(rest, out int n) || n < 0 || n >= NotificationManager.Posted.Count)
                {
                    Say("! no notification " + rest + " (" + NotificationManager.Posted.Count + " posted)");
                    return;
                }
                notification = NotificationManager.Posted[n].Notification;
            }
            var intent = notification.ContentIntent?.Intent;
            if (intent?.Component == null)
            {
                Say("(the notification opens nothing)");
                return;
            }
            if (notification.ContentIntent.IsBroadcast)
            {
                ((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(Android.App.Application.Context, intent);
            }
            else
            {
                Activity.Deliver(intent);
            }
        }

        void Network(string state)
        {
            if (state == "on" || state == "off")
            {
                // Only Internet or None can be set here, while a device can also report
                // ConstrainedInternet or Local.
                Connectivity.NetworkAccess = state == "on" ? NetworkAccess.Internet : NetworkAccess.None;
            }
            else
            {
                Say("! usage: network on|off");
            }
        }

        // What a HybridWebView's renderer does when the page's script calls invokeCSharpAction(DATA): the view's InvokeAction(DATA).
        void Web(string rest)
        {
            var parts = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                Say("! usage: web NAME DATA");
                return;
            }
            var element = FindByName(parts[0]);
            var invoke = element is WebView ? element.GetType().GetMethod("InvokeAction", new[] { typeof(string) }) : null;
            if (element == null)
            {
                Say("! no element " + parts[0]);
            }
            else if (invoke == null)
            {
                Say("! " + parts[0] + " is not a HybridWebView");
            }
            else
            {
                invoke.Invoke(element, new object[] { parts.Length > 1 ? parts[1] : "" });
            }
        }

        // The elements a person can reach now: the visible page's title view and content, in screen order.
        IEnumerable<Element> Visible()
        {
            var app = Application;
            if (app?.MainPage == null)
            {
                yield break;
            }
            Page leaf;
            try
            {
                leaf = PageTree.VisiblePage();
            }
            catch
            {
                yield break;
            }
            // The Shell's nav bar shows the title view of the page on its stack (a TabbedPage's, not its tab's).
            var titleView = Shell.GetTitleView(PageTree.VisibleChain().OfType<Shell>().FirstOrDefault()?.CurrentPage ?? leaf);
            if (titleView != null)
            {
                foreach (var e in Descendants(titleView, false))
                {
                    yield return e;
                }
            }
            foreach (var e in Descendants(leaf, false))
            {
                yield return e;
            }
        }

        // The visible page's toolbar items: on its nav bar, so none while the nav bar is hidden.
        IReadOnlyList<ToolbarItem> Toolbar()
        {
            Page leaf;
            try
            {
                leaf = Application?.MainPage == null ? null : PageTree.VisiblePage();
            }
            catch
            {
                leaf = null;
            }
            if (leaf == null || !Shell.GetNavBarIsVisible(leaf) || !NavigationPage.GetHasNavigationBar(leaf))
            {
                return new ToolbarItem[0];
            }
            // Secondary items, which Android puts in the overflow menu, can be tapped here as
            // directly as primary ones, with no menu to open first.
            return leaf.ToolbarItems.ToList();
        }

        Element FindByName(string name)
        {
            return Visible().FirstOrDefault(e => e.StyleId == name);
        }

        // By the text shown (or an image's source): exact first, then the first that contains it.
        Element FindByText(string text)
        {
            var shown = Visible().Select(e => (Element: e, Text: ShownText(e))).Where(x => !string.IsNullOrEmpty(x.Text)).ToList();
            return shown.FirstOrDefault(x => x.Text == text).Element ?? shown.FirstOrDefault(x => x.Text.Contains(text)).Element;
        }

        static string ShownText(Element e)
        {
            switch (e)
            {
                case Label label:
                    return label.Text == null ? null : OneLine(label.Text);
                case Button button:
                    return button.Text == null ? null : OneLine(button.Text);
                case Image image:
                    return image.Source?.ToString();
                case ImageButton imageButton:
                    return imageButton.Source?.ToString();
            }
            return null;
        }

        void Pick(string rest)
        {
            var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !int.TryParse(parts[1], out int index))
            {
                Say("! usage: pick NAME INDEX");
                return;
            }
            switch (FindByName(parts[0]))
            {
                case Picker picker:
                    if (index < 0 || index >= picker.Items.Count)
                    {
                        Say("! " + parts[0] + " has " + picker.Items.Count + " choices");
                        return;
                    }
                    // A device opens the picker's list first; here the choice is made at once, so
                    // there is no list to cancel.
                    picker.SelectedIndex = index;
                    break;
                case null:
                    Say("! no element " + parts[0]);
                    break;
                default:
                    Say("! " + parts[0] + " is not a picker");
                    break;
            }
        }

        void Check(string name)
        {
            switch (FindByName(name))
            {
                case CheckBox box:
                    if (!box.IsEnabled)
                    {
                        Say("! " + name + " is disabled");
                        return;
                    }
                    box.IsChecked = !box.IsChecked;
                    break;
                case Switch toggle:
                    if (!toggle.IsEnabled)
                    {
                        Say("! " + name + " is disabled");
                        return;
                    }
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case null:
                    Say("! no element " + name);
                    break;
                default:
                    Say("! " + name + " is not a check box or switch");
                    break;
            }
        }

        // To the end of a scroll view (Scrolled) or a list (the last item's ItemAppearing).
        void Scroll(string name)
        {
            switch (FindByName(name))
            {
                case ScrollView scroll:
                    scroll.SendScrolledToEnd();
                    break;
                case ListView list:
                    list.SendLastItemAppearing();
                    break;
                case null:
                    Say("! no element " + name);
                    break;
                default:
                    Say("! " + name + " can't be scrolled");
                    break;
            }
        }

        // Pull to refresh: the named RefreshView, or the one around the named element (no ListView here enables its own pull to refresh).
        void Refresh(string name)
        {
            var element = FindByName(name);
            if (element == null)
            {
                Say("! no element " + name);
                return;
            }
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is RefreshView refresh)
                {
                    refresh.IsRefreshing = true;
                    return;
                }
            }
            Say("! " + name + " can't be refreshed");
        }

        // A row's context action (a long press, then the action's text).
        void Menu(string rest)
        {
            var parts = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3 || !int.TryParse(parts[1], out int index))
            {
                Say("! usage: menu LIST INDEX TEXT");
                return;
            }
            if (!(FindByName(parts[0]) is ListView list))
            {
                Say("! no list " + parts[0]);
                return;
            }
            if (!CheckIndex(parts[0], list, index))
            {
                return;
            }
            var actions = (list.LogicalChildren[index] as ViewCell)?.ContextActions ?? new List<MenuItem>();
            var action = actions.FirstOrDefault(a => a.Text == parts[2]);
            if (action == null)
            {
                Say("! no action " + parts[2] + " (actions: " + string.Join(", ", actions.Select(a => a.Text)) + ")");
                return;
            }
            action.SendClicked();
        }

        // A photo for whoever waits: the camera (MediaPicker) first, else the activity started for a result (the gallery).
        void GiveFile(string path)
        {
            if (path.Length == 0)
            {
                Say("! usage: file PATH");
                return;
            }
            var full = System.IO.Path.GetFullPath(path);
            if (!System.IO.File.Exists(full))
            {
                Say("! no file " + full);
                return;
            }
            if (MediaPicker.CameraWaiting)
            {
                MediaPicker.AnswerCamera(full);
                return;
            }
            var data = new Android.Content.Intent().SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(full)), "image/*");
            if (!Android.App.Activity.SendResult(Android.App.Result.Ok, data))
            {
                Say("! nothing waits for a file");
            }
        }
    }
}
