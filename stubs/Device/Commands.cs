// The phone's commands: what a person does with the screen (tap, type, swipe a carousel, go back, switch tabs...), done on the Forms elements the way the platform would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public sealed partial class Phone
    {
        static readonly string[] Later = { "pick", "check", "menu", "scroll", "refresh", "swipe", "pinch", "answer", "file", "notification" };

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
                case "tab":
                    Tab(rest);
                    break;
                case "open":
                    Open(rest);
                    break;
                case "network":
                    Network(rest);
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
                    Say(Later.Contains(verb) ? "! " + verb + ": not supported yet" : "! unknown command: " + verb);
                    break;
            }
        }

        void Tap(string target)
        {
            var element = FindByName(target) ?? FindByText(target);
            if (element == null)
            {
                if (!SwitchTab(target, false))
                {
                    Say("! no element " + target);
                }
                return;
            }
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                switch (e)
                {
                    case Button button:
                        if (!button.IsEnabled)
                        {
                            Say("! " + target + " is disabled");
                            return;
                        }
                        button.SendClicked();
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        if (!view.IsEnabled)
                        {
                            Say("! " + target + " is disabled");
                            return;
                        }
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
            var element = FindByName(name) ?? Visible().FirstOrDefault(e => e is Entry entry && entry.Placeholder == name || e is SearchBar bar && bar.Placeholder == name);
            switch (element)
            {
                case Entry entry:
                    entry.Text = text;
                    break;
                case SearchBar bar:
                    bar.Text = text;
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
            switch (FindByName(name))
            {
                case Entry entry:
                    entry.SendCompleted();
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
                    carousel.Position = index;
                    break;
                case null:
                    Say("! no element " + parts[0]);
                    break;
                default:
                    Say("! item: not supported yet for " + element.GetType().Name);
                    break;
            }
        }

        void Back()
        {
            var app = Application;
            if (app?.MainPage == null)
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

        // Pushes a page of the app by class name; parameters of the App's type get the running App, the others the arguments.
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
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && (t.Name == args[0] || t.FullName == args[0])).ToList();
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
                    Push((Page)ctor.Invoke(values));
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
            return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        void Push(Page page)
        {
            var app = Application;
            var chain = app?.MainPage == null ? new List<Page>() : PageTree.VisibleChain().ToList();
            var nav = chain.LastOrDefault(p => p is NavigationPage || p is Shell);
            if (nav is Shell shell && shell.CurrentItem?.CurrentItem != null)
            {
                // Onto the current tab's stack.
                shell.CurrentItem.CurrentItem.Navigation.PushAsync(page);
            }
            else if (nav is NavigationPage)
            {
                nav.Navigation.PushAsync(page);
            }
            else if (app != null)
            {
                app.MainPage = new NavigationPage(page);
            }
        }

        void Network(string state)
        {
            if (state == "on" || state == "off")
            {
                Connectivity.NetworkAccess = state == "on" ? NetworkAccess.Internet : NetworkAccess.None;
            }
            else
            {
                Say("! usage: network on|off");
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
            var titleView = Shell.GetTitleView(leaf);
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

        Element FindByName(string name)
        {
            return Visible().FirstOrDefault(e => e.StyleId == name);
        }

        // By the text shown: exact first, then the first that contains it.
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
            }
            return null;
        }
    }
}
