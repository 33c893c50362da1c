// The phone's screen: prints the status bar, the visible page and its visible elements as indented text, the tab bar, and what the app showed besides (toasts, intents, errors).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Widget;
using Com.Tencent.MM.Opensdk.Openapi;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Device
{
    public sealed partial class Phone
    {
        string Render()
        {
            var sb = new StringBuilder();
            sb.AppendLine("status bar: " + StatusBar());
            var app = Application;
            if (app?.MainPage == null)
            {
                sb.AppendLine(Activity == null ? "(app closed)" : "(" + Activity.GetType().Name + ": no page)");
            }
            else
            {
                try
                {
                    RenderPages(sb, app);
                }
                catch (Exception e)
                {
                    sb.AppendLine("! screen: " + Message(e));
                }
            }
            foreach (var dialog in Dialog.Open)
            {
                sb.AppendLine((dialog.IsActionSheet ? "action sheet: " : "alert: ") + OneLine(dialog.Title)
                    + (string.IsNullOrEmpty(dialog.Message) ? "" : " / " + OneLine(dialog.Message))
                    + " " + string.Join(" ", dialog.Buttons.Select(b => "[" + OneLine(b) + "]")));
            }
            // Each toast is printed in one render only, because toastsSeen moves past it; on
            // Android a toast stays on screen for its short or long duration.
            for (; toastsSeen < Toast.Shown.Count; toastsSeen++)
            {
                sb.AppendLine("toast: " + Toast.Shown[toastsSeen]);
            }
            lock (Share.Requests)
            {
                for (; sharesSeen < Share.Requests.Count; sharesSeen++)
                {
                    var share = Share.Requests[sharesSeen];
                    var parts = new[] { share.Title, share.Text, share.Uri }.Where(x => !string.IsNullOrEmpty(x)).Select(OneLine);
                    sb.AppendLine("share sheet: " + string.Join(" | ", parts));
                }
            }
            lock (TextToSpeech.Spoken)
            {
                for (; speechSeen < TextToSpeech.Spoken.Count; speechSeen++)
                {
                    // Spoken text is printed once as a line of the screen rather than heard as
                    // audio.
                    sb.AppendLine("speech: " + OneLine(TextToSpeech.Spoken[speechSeen]));
                }
            }
            lock (WXAPIFactory.Requests)
            {
                for (; wechatSeen < WXAPIFactory.Requests.Count; wechatSeen++)
                {
                    sb.AppendLine("wechat: " + WXAPIFactory.Requests[wechatSeen]);
                }
            }
            lock (NotificationManager.Posted)
            {
                for (; notificationsSeen < NotificationManager.Posted.Count; notificationsSeen++)
                {
                    var posted = NotificationManager.Posted[notificationsSeen].Notification;
                    sb.AppendLine("notification " + notificationsSeen + ": " + OneLine(posted.Title) + " | " + OneLine(posted.Text));
                }
            }
            for (; sentSeen < Activity.Sent.Count; sentSeen++)
            {
                var intent = Activity.Sent[sentSeen];
                sb.AppendLine("intent: " + intent.Action + " " + intent.Data + " " + intent.Type);
            }
            lock (Log.Messages)
            {
                for (; warningsSeen < Log.Messages.Count; warningsSeen++)
                {
                    if (ShowWarnings)
                    {
                        sb.AppendLine("warning: " + Log.Messages[warningsSeen]);
                    }
                }
            }
            if (MediaPicker.CameraWaiting)
            {
                sb.AppendLine("camera waiting: answer with file PATH (back: no photo)");
            }
            foreach (var waiting in Activity.Waiting)
            {
                var intent = waiting.Intent.Target ?? waiting.Intent;
                sb.AppendLine((intent.Action == Intent.ActionGetContent && intent.Type != null && intent.Type.StartsWith("image") ? "gallery waiting" : "activity waiting (" + intent.Action + ")")
                    + (waiting.Intent.Title == null ? "" : " \"" + waiting.Intent.Title + "\"") + ": answer with file PATH (back: none)");
            }
            foreach (var line in events)
            {
                sb.AppendLine(line);
            }
            events.Clear();
            return sb.ToString().TrimEnd();
        }

        string StatusBar()
        {
            var window = Activity?.Window;
            if (window?.StatusBarColor == null)
            {
                return "default";
            }
            return window.StatusBarColor.Value + (window.LightStatusBar ? ", dark icons" : ", light icons");
        }

        void RenderPages(StringBuilder sb, Application app)
        {
            var chain = PageTree.VisibleChain();
            Page leaf = chain.LastOrDefault();
            string tabError = null;
            try
            {
                leaf = PageTree.VisiblePage();
            }
            catch (Exception e)
            {
                tabError = Message(e);
            }
            var header = (app.MainPage.Navigation.ModalStack.Count > 0 ? "modal: " : "page: ") + string.Join(" > ", chain.Select(p => p.GetType().Name));
            if (leaf != null && !string.IsNullOrEmpty(leaf.Title))
            {
                header += " \"" + leaf.Title + "\"";
            }
            if (CanGoBack(app, chain))
            {
                header += " (back)";
            }
            sb.AppendLine(header);
            var toolbar = Toolbar();
            if (toolbar.Count > 0)
            {
                sb.AppendLine("toolbar: " + string.Join(" ", toolbar.Select(t => "[" + OneLine(t.Text) + "]" + (string.IsNullOrEmpty(t.StyleId) ? "" : " #" + t.StyleId))));
            }
            var shell = chain.OfType<Shell>().FirstOrDefault();
            if (tabError != null)
            {
                var title = shell?.CurrentItem?.CurrentItem?.Title;
                sb.AppendLine("! tab " + title + ": " + tabError);
            }
            else if (leaf != null)
            {
                var titleView = shell != null ? Shell.GetTitleView(shell.CurrentPage ?? leaf) : null;
                if (titleView != null)
                {
                    RenderElement(sb, titleView, 1, false);
                }
                foreach (var child in leaf.LogicalChildren.ToList())
                {
                    RenderElement(sb, child, 1, false);
                }
            }
            if (shell?.CurrentItem != null && (leaf == null || Shell.GetTabBarIsVisible(leaf)))
            {
                var sections = shell.CurrentItem.Items.ToList();
                var current = shell.CurrentItem.CurrentItem;
                sb.AppendLine("tabs: " + string.Join(" ", sections.Select((s, i) => s == current ? "[" + i + " " + s.Title + "]" : i + " " + s.Title)));
                var from = new Element[] { leaf, current?.CurrentItem, current, shell.CurrentItem, shell };
                sb.AppendLine("tab bar: background " + ShellColor(Shell.TabBarBackgroundColorProperty, from) + ", selected " + ShellColor(Shell.TabBarForegroundColorProperty, from)
                    + ", unselected " + ShellColor(Shell.TabBarUnselectedColorProperty, from) + ", titles " + ShellColor(Shell.TabBarTitleColorProperty, from));
            }
            var tabbed = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabbed != null)
            {
                var pages = tabbed.Children.ToList();
                sb.AppendLine("tabs: " + string.Join(" ", pages.Select((p, i) => p == tabbed.CurrentPage ? "[" + i + " " + p.Title + "]" : i + " " + p.Title)));
            }
        }

        // A Shell colour as the platform takes it: from the page, else its content, section, item, shell.
        static string ShellColor(BindableProperty property, Element[] from)
        {
            var owner = from.FirstOrDefault(e => e != null && e.IsSet(property));
            return owner == null ? "default" : ((Color)owner.GetValue(property)).ToHex();
        }

        static bool CanGoBack(Application app, IReadOnlyList<Page> chain)
        {
            if (app.MainPage.Navigation.ModalStack.Count > 0)
            {
                return true;
            }
            foreach (var page in chain)
            {
                if (page is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1)
                {
                    return true;
                }
                // A page pushed onto the Shell's current tab (its parent is the section; the tab's own page sits in its ShellContent).
                var section = (page as Shell)?.CurrentItem?.CurrentItem;
                if (section != null && section.Stack.Any(p => p.Parent == section))
                {
                    return true;
                }
            }
            return false;
        }

        void RenderElement(StringBuilder sb, Element element, int depth, bool hidden)
        {
            if (element is Page)
            {
                return;
            }
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }
                // An element with Opacity 0 is still listed, and so are its children, tagged
                // (hidden), although a real screen shows nothing of it; only IsVisible false
                // leaves it out entirely.
                if (visual.Opacity <= 0)
                {
                    hidden = true;
                }
            }
            string line = Describe(element);
            if (line != null)
            {
                sb.Append(' ', depth * 2).Append(line).AppendLine(Tags(element, hidden));
                depth++;
            }
            if (element is ItemsView items)
            {
                IReadOnlyList<View> views;
                try
                {
                    views = items.ItemViews;
                }
                catch (Exception e)
                {
                    sb.Append(' ', depth * 2).AppendLine("! items: " + Message(e));
                    return;
                }
                var selected = (items as CollectionView)?.SelectedItem;
                var headers = items.GroupHeaders;
                var roots = items.LogicalChildren;
                for (int i = 0; i <= views.Count; i++)
                {
                    foreach (var header in headers.Where(h => h.First == i))
                    {
                        // A group's header, then its items; without a header template, the group's Name (or its text).
                        if (header.Header != null)
                        {
                            sb.Append(' ', depth * 2).AppendLine("group:");
                            RenderElement(sb, header.Header, depth + 1, hidden);
                        }
                        else
                        {
                            var name = header.Group?.GetType().GetProperty("Name")?.GetValue(header.Group) ?? header.Group;
                            sb.Append(' ', depth * 2).AppendLine("group: " + OneLine(name?.ToString()));
                        }
                    }
                    if (i == views.Count)
                    {
                        break;
                    }
                    bool isSelected = selected != null && Equals(views[i].BindingContext, selected);
                    var actions = (roots[i] as ViewCell)?.ContextActions;
                    sb.Append(' ', depth * 2).AppendLine("[" + i + "]" + (isSelected ? " (selected)" : "")
                        + (actions == null || actions.Count == 0 ? "" : " (menu: " + string.Join(", ", actions.Select(a => a.Text)) + ")"));
                    RenderElement(sb, views[i], depth + 1, hidden);
                }
                if (items is ListView list && list.Footer is View footer)
                {
                    RenderElement(sb, footer, depth, hidden);
                }
                return;
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                RenderElement(sb, child, depth, hidden);
            }
        }

        // The element's own line, or null when it has none (an unnamed layout: its children take its place).
        static string Describe(Element element)
        {
            bool named = !string.IsNullOrEmpty(element.StyleId);
            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? (named ? "\"\"" : null) : OneLine(label.Text);
                case Button button:
                    return "[" + OneLine(button.Text) + "]";
                case ImageButton imageButton:
                    return "[image: " + (imageButton.Source?.ToString() ?? "none") + "]";
                case Entry entry:
                    return "<" + (named ? entry.StyleId : "entry") + ": " + EntryText(entry.Text, entry.Placeholder, entry.IsPassword) + ">";
                case Editor editor:
                    return "<editor " + (named ? editor.StyleId : "") + ": " + EntryText(editor.Text, editor.Placeholder, false) + ">";
                case Picker picker:
                    return "<picker " + (named ? picker.StyleId : "") + ": " + (picker.SelectedIndex >= 0 ? OneLine(picker.Items[picker.SelectedIndex]) : "(" + OneLine(picker.Title) + ")")
                        + "> choices: " + string.Join(" | ", picker.Items.Select((c, i) => i + " " + OneLine(c)));
                case CheckBox box:
                    return box.IsChecked ? "[x]" : "[ ]";
                case Switch toggle:
                    return toggle.IsToggled ? "(switch on)" : "(switch off)";
                case SearchBar search:
                    return "<search " + (named ? search.StyleId : "") + ": " + EntryText(search.Text, search.Placeholder, false) + ">";
                case Image image:
                    return image.Source == null ? (named ? "image: none" : null) : "image: " + image.Source;
                case MediaElement media:
                    return "media: " + (media.Source?.ToString() ?? "none") + " (" + media.CurrentState + ")";
                case WebView web:
                    return "web: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source?.ToString());
                case ActivityIndicator spinner:
                    return spinner.IsRunning ? "(busy)" : (named ? "(idle)" : null);
                case CarouselView carousel:
                    return "carousel: " + Count(carousel.ItemsSource) + " items, position " + carousel.Position;
                case ItemsView list:
                    return "list: " + list.Items.Count + " items" + (list.GroupHeaders.Count > 0 ? " in " + list.GroupHeaders.Count + " groups" : "")
                        + (list is CollectionView collection && collection.ScrolledTo >= 0 ? ", scrolled to " + collection.ScrolledTo : "");
                case IndicatorView dots:
                    return "dots: " + dots.Position + " of " + dots.Count;
            }
            if (element is Page)
            {
                return null;
            }
            if (element.GetType().Assembly != typeof(Element).Assembly)
            {
                // The app's own views and controls show their class.
                return element.GetType().Name;
            }
            var text = element.GetType().GetProperty("Text")?.GetValue(element) as string;
            if (!string.IsNullOrEmpty(text))
            {
                return element.GetType().Name + ": " + OneLine(text);
            }
            // A named layout, or one that takes gestures or is scaled, gets a line; its children go under it.
            return named || element is View view && (view.GestureRecognizers.Any() || view.Scale != 1) ? element.GetType().Name : null;
        }

        static string Tags(Element element, bool hidden)
        {
            var tags = "";
            if (!string.IsNullOrEmpty(element.StyleId) && !(element is Entry) && !(element is SearchBar) && !(element is Editor) && !(element is Picker))
            {
                tags += " #" + element.StyleId;
            }
            if (element is View view)
            {
                if (!(element is Button) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    tags += " (tap)";
                }
                foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>())
                {
                    tags += " (swipe " + swipe.Direction.ToString().ToLowerInvariant().Replace(", ", "|") + ")";
                }
                if (view.GestureRecognizers.OfType<PinchGestureRecognizer>().Any())
                {
                    tags += " (pinch)";
                }
                if (view.Scale != 1)
                {
                    tags += " (scale " + view.Scale.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
                }
            }
            if (element is RefreshView refresh && refresh.IsRefreshing || element is ListView list && list.IsRefreshing)
            {
                tags += " (refreshing)";
            }
            if (element is ScrollView scroll && scroll.ScrolledTo != null)
            {
                tags += " (scrolled to " + (string.IsNullOrEmpty(scroll.ScrolledTo.StyleId) ? scroll.ScrolledTo.GetType().Name : scroll.ScrolledTo.StyleId) + ")";
            }
            if (element is VisualElement visual && !visual.IsEnabled)
            {
                tags += " (disabled)";
            }
            if (hidden)
            {
                tags += " (hidden)";
            }
            return tags;
        }

        static string EntryText(string text, string placeholder, bool password)
        {
            if (!string.IsNullOrEmpty(text))
            {
                return password ? new string('*', text.Length) : OneLine(text);
            }
            return string.IsNullOrEmpty(placeholder) ? "" : "(" + OneLine(placeholder) + ")";
        }

        // Text on one line; an icon font's glyph (a private-use character) shows as icon:CODE.
        static string OneLine(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in (text ?? "").Replace("\r\n", "\n"))
            {
                if (c >= '\uE000' && c <= '\uF8FF')
                {
                    sb.Append("icon:").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c == '\n' || c == '\r' ? " / " : c.ToString());
                }
            }
            return sb.ToString();
        }

        static int Count(System.Collections.IEnumerable source)
        {
            if (source == null)
            {
                return 0;
            }
            if (source is System.Collections.ICollection collection)
            {
                return collection.Count;
            }
            return source.Cast<object>().Count();
        }
    }
}
