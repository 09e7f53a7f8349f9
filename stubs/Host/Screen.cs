// Part of the device stand-in: the phone's screen is not rebuilt, it is written as text (the pages'
// titles, the menu and the tabs, then the top page's visible labels, entries, buttons, photos and list
// rows, then what the phone showed beside the page), and typed commands stand in for the user's taps.
using System.Collections;
using System.Text;
using Plugin.Connectivity;
using Stubs;
using Xamarin.Forms;

namespace Host
{
    public class Screen
    {
        public const string Help = "commands: type <placeholder> = <text> | tap <button> | pick <row> | refresh | menu <entry> | tab <title> | back | network off | network on | quit";

        readonly Phone phone;

        public Screen(Phone phone)
        {
            this.phone = phone;
        }

        /// <summary>
        /// Does one typed command on the main thread, waits for the app's work, and writes the screen.
        /// </summary>
        public string Do(string command)
        {
            string said = null;
            phone.Run(() => said = Command(command.Trim()));
            return (said == null ? "" : said + "\n") + Write();
        }

        string Command(string line)
        {
            var verb = line.Split(' ')[0];
            var target = line.Substring(verb.Length).Trim();
            var pages = phone.OnScreen();
            var top = pages.LastOrDefault();
            switch (verb)
            {
                case "type":
                    var parts = target.Split('=', 2);
                    var entry = Visible(top).OfType<Entry>().FirstOrDefault(e => e.Placeholder == parts[0].Trim());
                    if (entry == null || parts.Length < 2)
                        return "no entry '" + parts[0].Trim() + "' here";
                    // The whole text is set at once: TextChanged fires once and Completed never,
                    // unlike typing on a phone.
                    entry.Text = parts[1].Trim();
                    return null;
                case "tap":
                    var button = Visible(top).OfType<Button>().FirstOrDefault(b => Name(b) == target);
                    if (button == null)
                        return "no button '" + target + "' here";
                    ((IButtonController)button).SendClicked();
                    return null;
                case "pick":
                    var rows = Rows(top).ToList();
                    if (!int.TryParse(target, out var row) || row < 1 || row > rows.Count)
                        return "no row '" + target + "' here";
                    // Setting SelectedItem raises ItemSelected but not ItemTapped, unlike a real
                    // tap on the row.
                    rows[row - 1].List.SelectedItem = rows[row - 1].Item;
                    return null;
                case "refresh":
                    var list = Visible(top).OfType<ListView>().FirstOrDefault(l => l.RefreshCommand != null);
                    if (list == null)
                        return "no list to refresh here";
                    // Runs the command alone: the Refreshing event is not raised, as it is on a
                    // pull.
                    list.RefreshCommand.Execute(null);
                    return null;
                case "menu":
                    var menu = Rows(pages.OfType<FlyoutPage>().FirstOrDefault()?.Flyout).FirstOrDefault(r => r.Text == target);
                    if (menu.List == null)
                        return "no menu entry '" + target + "' here";
                    menu.List.SelectedItem = menu.Item;
                    return null;
                case "tab":
                    var tabs = pages.OfType<TabbedPage>().FirstOrDefault();
                    var tab = tabs?.Children.FirstOrDefault(c => c.Title == target);
                    if (tab == null)
                        return "no tab '" + target + "' here";
                    tabs.CurrentPage = tab;
                    return null;
                case "back":
                    if (phone.App.NavigationProxy.ModalStack.Count > 0)
                        phone.App.MainPage.Navigation.PopModalAsync();
                    else if (pages.OfType<NavigationPage>().LastOrDefault(n => n.Navigation.NavigationStack.Count > 1) is NavigationPage navigation)
                        navigation.PopAsync();
                    else
                        return "nothing to go back to";
                    return null;
                case "network" when target == "off" || target == "on":
                    CrossConnectivity.Current.SwitchedOff = target == "off";
                    return "network " + target;
                default:
                    return "unknown command '" + line + "'; " + Help;
            }
        }

        /// <summary>
        /// The screen as text, with what the phone showed since the last screen.
        /// </summary>
        public string Write()
        {
            var text = new StringBuilder();
            var pages = phone.OnScreen();
            text.AppendLine("== " + string.Join(" > ", pages.Select(p => p.Title).Where(t => !string.IsNullOrEmpty(t))) + " ==");
            foreach (var page in pages)
            {
                if (page is FlyoutPage flyout)
                    text.AppendLine("menu: " + string.Join(" | ", Rows(flyout.Flyout).Select(r => r.Text)));
                if (page is TabbedPage tabs)
                    text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title)));
            }
            var top = pages.LastOrDefault();
            int row = 0;
            foreach (var element in Visible(top))
            {
                if (element is ListView list)
                    foreach (var item in Rows(list))
                        text.AppendLine("  " + ++row + ". " + item.Text);
                else if (Line(element) is string line)
                    text.AppendLine(line);
            }
            foreach (var shown in DeviceScreen.Take())
                text.AppendLine("> " + shown);
            return text.ToString();
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            if (element is ListView)
                yield break;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Visible(child))
                    yield return descendant;
        }

        static IEnumerable<(ListView List, object Item, string Text)> Rows(Element page)
        {
            foreach (var list in Visible(page).OfType<ListView>())
                foreach (var row in Rows(list))
                    yield return row;
        }

        static IEnumerable<(ListView List, object Item, string Text)> Rows(ListView list)
        {
            foreach (var item in (list.ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                if (list.ItemTemplate?.CreateContent() is ViewCell cell)
                {
                    cell.BindingContext = item;
                    yield return (list, item, string.Join(" | ", Visible(cell.View).Select(Line).Where(l => l != null)));
                }
                else
                    yield return (list, item, item.ToString());
            }
        }

        static string Name(Button button) => string.IsNullOrEmpty(button.Text) ? (button.ImageSource as FileImageSource)?.File : button.Text;

        static string Line(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
                case Entry entry:
                    return "[" + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + "]";
                case Button button:
                    return "(" + Name(button) + ")";
                case Image image when image.Source is StreamImageSource photo:
                    try
                    {
                        using (var stream = photo.Stream(CancellationToken.None).Result)
                            return "[photo: " + stream.Length + " bytes]";
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                case WebView:
                    return "[web page]";
                default:
                    return null;
            }
        }
    }
}
