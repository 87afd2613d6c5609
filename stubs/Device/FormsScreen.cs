// The device's view of a Xamarin.Forms screen: the pages on show (top modal or main page, then the
// current page of each container), their tabs and toolbar items, and the elements of the innermost page,
// each named by its x:Name (the page's XAML fields) or AutomationId, else by its visible text.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ValroNix.Device
{
    static class FormsScreen
    {
        /// <summary>One line of the screen, and what a command does to it.</summary>
        class Item
        {
            public string Name;
            public string Text;
            public string Hint;
            public string Line;
            public int Depth;
            public Action Tap;
            public Action<string> Type;
            public Action<int> Pick;
            public Action<int> Hold;
            public Action<int, int> Drag;
            public int Rows = int.MaxValue;
            public string Tabs;
            public bool Toolbar;
            public bool Hidden;
            public bool Row;
        }

        public static void Print(StringBuilder screen)
        {
            var pages = Shown();
            var page = pages.LastOrDefault();
            screen.AppendLine(page == null ? "(no page)" : $"{page.Title} ({string.Join(" > ", pages.Select(p => p.GetType().Name))})".TrimStart());
            var items = Collect(pages);
            foreach (var tabs in items.Where(i => i.Tabs != null).GroupBy(i => i.Tabs))
            {
                screen.AppendLine(tabs.Key + ": " + string.Join(" | ", tabs.Select(i => i.Line)));
            }
            var toolbar = items.Where(i => i.Toolbar).Select(i => i.Text).ToList();
            if (toolbar.Count > 0)
            {
                screen.AppendLine("toolbar: " + string.Join(" | ", toolbar));
            }
            foreach (var item in items.Where(i => i.Tabs == null && !i.Toolbar && !i.Hidden))
            {
                screen.Append(' ', 2 + 2 * item.Depth).AppendLine(item.Line);
            }
        }

        public static string Act(string verb, string rest)
        {
            var items = Collect(Shown());
            var (name, argument) = Split(rest, verb == "type" ? 1 : verb == "pick" || verb == "hold" ? -1 : verb == "drag" ? -2 : 0);
            var candidates = verb == "menu" ? items.Where(i => i.Toolbar).ToList() : items;
            // Text as written first, then in any case; last, an unnamed tappable view by its line (`tap Image`). Before rows,
            // tabs and the toolbar comes what the page itself shows: a button in a row has the row's text, and the button
            // is what the finger meets.
            var byText = candidates.OrderBy(i => i.Tabs != null || i.Toolbar).ThenBy(i => i.Row).ToList();
            var item = candidates.FirstOrDefault(i => i.Name == name)
                ?? byText.FirstOrDefault(i => i.Text == name)
                ?? byText.FirstOrDefault(i => string.Equals(i.Text, name, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(i => string.Equals(i.Hint, name, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(i => i.Tap != null && i.Line == name);
            if (item == null)
            {
                return $"nothing named {name} on screen";
            }
            switch (verb)
            {
                case "type" when item.Type != null:
                    item.Type(argument);
                    return null;
                // A finger can't touch a row past the list's last one.
                case "pick" when item.Pick != null && int.TryParse(argument, out var row) && row >= 1 && row <= item.Rows:
                    item.Pick(row);
                    return null;
                case "hold" when item.Hold != null && int.TryParse(argument, out var held) && held >= 1 && held <= item.Rows:
                    item.Hold(held);
                    return null;
                case "drag" when item.Drag != null && argument.Split(' ') is [var from, var to] && int.TryParse(from, out var a) && int.TryParse(to, out var b):
                    item.Drag(a, b);
                    return null;
                case "tap" when item.Tap != null:
                case "menu" when item.Tap != null:
                    item.Tap();
                    return null;
                default:
                    return $"cannot {verb} {name}";
            }
        }

        /// <summary>Splits NAME (quoted when it has spaces) from the argument: the word after it (1) or the last word(s) (-1, -2).</summary>
        internal static (string, string) Split(string rest, int argument)
        {
            if (argument == 0)
            {
                return (rest.Trim('"'), null);
            }
            if (argument < 0)
            {
                var last = argument == -2 ? rest.LastIndexOf(' ', Math.Max(0, rest.LastIndexOf(' ') - 1)) : rest.LastIndexOf(' ');
                return last < 0 ? (rest, "") : (rest.Substring(0, last).Trim().Trim('"'), rest.Substring(last + 1));
            }
            var match = Regex.Match(rest, "^(\"[^\"]*\"|\\S+)\\s?(.*)$");
            return (match.Groups[1].Value.Trim('"'), match.Groups[2].Value);
        }

        static List<Page> Shown()
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page != null)
            {
                pages.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return pages;
        }

        static List<Item> Collect(List<Page> pages)
        {
            var items = new List<Item>();
            foreach (var page in pages)
            {
                if (page is TabbedPage tabbed)
                {
                    items.AddRange(Tabs("tabs", tabbed.Children, tabbed.CurrentPage, child => tabbed.CurrentPage = child));
                }
                if (page is CarouselPage carousel)
                {
                    items.AddRange(Tabs("pages", carousel.Children, carousel.CurrentPage, child => carousel.CurrentPage = child));
                }
                foreach (var toolbarItem in page.ToolbarItems)
                {
                    items.Add(new Item { Toolbar = true, Name = toolbarItem.AutomationId, Text = toolbarItem.Text, Tap = ((IMenuItemController)toolbarItem).Activate });
                }
            }
            var content = pages.LastOrDefault();
            if (content != null)
            {
                Walk(content, Names(content), items, 0);
            }
            return items;
        }

        /// <summary>The pages of a tabbed or carousel page, by title, else by number; the current one starred.</summary>
        static IEnumerable<Item> Tabs<T>(string kind, IList<T> children, T current, Action<T> select) where T : Page =>
            children.Select((child, i) => new Item
            {
                Tabs = kind,
                Text = string.IsNullOrEmpty(child.Title) ? (i + 1).ToString() : child.Title,
                Line = (child == current ? "*" : "") + (string.IsNullOrEmpty(child.Title) ? (i + 1).ToString() : child.Title),
                Tap = () => select(child)
            });

        /// <summary>The x:Name of each element: the fields XamlG wrote on the page and on its XAML views.</summary>
        static Dictionary<Element, string> Names(Element root)
        {
            var names = new Dictionary<Element, string>();
            void Add(Element owner)
            {
                for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetCustomAttribute<GeneratedCodeAttribute>() != null && field.GetValue(owner) is Element element && !names.ContainsKey(element))
                        {
                            names[element] = field.Name;
                        }
                    }
                }
                foreach (var child in ((IElementController)owner).LogicalChildren)
                {
                    Add(child);
                }
            }
            Add(root);
            return names;
        }

        static void Walk(Element element, Dictionary<Element, string> names, List<Item> items, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var item = Describe(element);
            if (item != null)
            {
                item.Name = names.TryGetValue(element, out var name) ? name : NullIfEmpty(element.AutomationId);
                item.Depth = depth;
                item.Line = (item.Name == null ? "" : "#" + item.Name + " ") + item.Line +
                    (element is VisualElement { IsEnabled: false } ? " (disabled)" : "") +
                    (element is Button { BackgroundColor: var back } && back != Color.Default ? " " + back.ToHex() : "");
                items.Add(item);
            }
            switch (element)
            {
                case ListView list:
                    AddRows(list, names, items, depth + 1);
                    break;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title))
                        {
                            items.Add(new Item { Line = "== " + section.Title, Depth = depth + 1 });
                        }
                        foreach (var cell in section)
                        {
                            AddCell(cell, names, items, depth + 1, () => table.Model.RowSelected(cell), null);
                        }
                    }
                    break;
                case Picker picker:
                    for (var i = 0; i < picker.Items.Count; i++)
                    {
                        items.Add(new Item { Line = $"{i + 1}. {picker.Items[i]}", Depth = depth + 1 });
                    }
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                    {
                        Walk(child, names, items, depth);
                    }
                    break;
            }
        }

        static Item Describe(Element element)
        {
            var tap = TapOf(element);
            switch (element)
            {
                case Button button:
                    return new Item { Text = button.Text, Line = $"Button \"{button.Text}\"", Tap = Enabled(button, ((IButtonController)button).SendClicked) };
                case ImageButton imageButton:
                    return new Item { Line = $"ImageButton {imageButton.Source}", Tap = Enabled(imageButton, ((IButtonController)imageButton).SendClicked) };
                // A tap raises SearchButtonPressed, which on a device comes from the keyboard's
                // search key rather than from a touch on the bar.
                case SearchBar search:
                    return new Item { Text = search.Text, Hint = search.Placeholder, Line = $"SearchBar \"{search.Text}\"{Hint(search.Placeholder)}",
                        Type = text => search.Text = text, Tap = ((ISearchBarController)search).OnSearchButtonPressed };
                // A type ignores IsEnabled and IsReadOnly and sets the text in one step, so
                // TextChanged fires once with the whole text and Focused never fires. On a device
                // the user must first focus the field, and each keystroke raises TextChanged. A
                // tap raises Completed, which on a device comes from the keyboard's return key; a
                // real touch only focuses the Entry.
                case Entry entry:
                    return new Item { Text = entry.Text, Hint = entry.Placeholder, Line = $"Entry \"{(entry.IsPassword ? new string('•', entry.Text?.Length ?? 0) : entry.Text)}\"{Hint(entry.Placeholder)}",
                        Type = text => entry.Text = text, Tap = ((IEntryController)entry).SendCompleted };
                // A type sets the text whether or not the Editor is enabled or read-only, and
                // TextChanged fires once for the whole text instead of once per keystroke.
                case Editor editor:
                    return new Item { Text = editor.Text, Hint = editor.Placeholder, Line = $"Editor \"{editor.Text}\"{Hint(editor.Placeholder)}", Type = text => editor.Text = text };
                case Switch toggle:
                    return new Item { Line = "Switch " + (toggle.IsToggled ? "on" : "off"), Tap = Enabled(toggle, () => toggle.IsToggled = !toggle.IsToggled) };
                case CheckBox check:
                    return new Item { Line = "CheckBox " + (check.IsChecked ? "checked" : "unchecked"), Tap = Enabled(check, () => check.IsChecked = !check.IsChecked) };
                // A pick sets SelectedIndex whether or not the picker is enabled, and no selection
                // dialog opens first, as it would on a device.
                case Picker picker:
                    return new Item { Text = picker.Title, Line = $"Picker \"{picker.SelectedItem ?? picker.Items.ElementAtOrDefault(picker.SelectedIndex)}\"{Hint(picker.Title)}",
                        Pick = row => picker.SelectedIndex = row - 1, Rows = picker.Items.Count };
                case DatePicker date:
                    return new Item { Line = $"DatePicker {date.Date:d}" };
                case Label label when !string.IsNullOrEmpty(label.Text ?? label.FormattedText?.ToString()) || tap != null:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    return new Item { Text = text, Line = $"Label \"{text}\"", Tap = tap };
                case WebView web:
                    var source = web.Source is HtmlWebViewSource html ? Android.Text.Html.FromHtml(html.Html).ToString() : (web.Source as UrlWebViewSource)?.Url;
                    return new Item { Line = $"WebView \"{Shorten(source, 300)}\"" };
                case ActivityIndicator spinner when spinner.IsRunning:
                    return new Item { Line = "ActivityIndicator running" };
                // A pick calls NotifyRowTapped even when the row's cell is disabled, which a
                // finger on a device could not select. A tap on the row by its text does check the
                // cell's IsEnabled.
                case ListView list:
                    return new Item { Line = "ListView", Pick = row => Rows(list).ElementAtOrDefault(row - 1).Tap?.Invoke(), Hold = row => Hold(list, row), Rows = Rows(list).Count(),
                        Drag = (from, to) => (Platform.GetRenderer(list) as Android.Views.ViewGroup)?.GetChildAt(0).ToDraggable()?.MoveRow(from - 1, to - 1) };
                case TableView _:
                    return new Item { Line = "TableView" };
                case Image image when image.Source is UriImageSource uri:
                    return new Item { Line = "Image " + uri.Uri, Tap = tap };
                case View view when tap != null:
                    return new Item { Line = view.GetType().Name, Tap = tap };
                default:
                    return null;
            }
        }

        static void AddRows(ListView list, Dictionary<Element, string> names, List<Item> items, int depth)
        {
            var number = 0;
            foreach (var (header, cell, tap) in RowsWithHeaders(list))
            {
                if (header != null)
                {
                    items.Add(new Item { Line = "== " + header, Depth = depth });
                    continue;
                }
                AddCell(cell, names, items, depth, tap, ++number + ". ");
            }
        }

        static IEnumerable<(string Header, Cell Cell, Action Tap)> RowsWithHeaders(ListView list)
        {
            var rows = (ITemplatedItemsList<Cell>)list.TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (var i = 0; i < rows.Count; i++)
                {
                    var index = i;
                    var cell = rows[i];
                    yield return (null, cell, () => list.NotifyRowTapped(index, cell));
                }
                yield break;
            }
            for (var g = 0; g < rows.Count; g++)
            {
                var group = rows.GetGroup(g);
                yield return (Text(group.HeaderContent) ?? group.Name ?? "", null, null);
                for (var i = 0; i < group.Count; i++)
                {
                    var (groupIndex, index, cell) = (g, i, group[i]);
                    yield return (null, cell, () => list.NotifyRowTapped(groupIndex, index, cell));
                }
            }
        }

        /// <summary>
        /// A long press on row N: a list drawn by the app's draggable list offers the row's deletion;
        /// a Forms row with context actions opens them as a menu to answer.
        /// </summary>
        static void Hold(ListView list, int row)
        {
            if ((Platform.GetRenderer(list) as Android.Views.ViewGroup)?.GetChildAt(0).ToDraggable() is { } draggable)
            {
                draggable.DeleteRow(row - 1);
                return;
            }
            var actions = RowsWithHeaders(list).Where(r => r.Cell != null).ElementAtOrDefault(row - 1).Cell?.ContextActions.ToList();
            if (actions?.Count > 0)
            {
                // Xamarin.Forms on Android shows a cell's context actions in the action bar's
                // contextual mode after a long press. Here they come as the items of a list
                // dialog, and choosing one activates that action.
                new Android.App.AlertDialog.Builder(Android.App.ActivityThread.TopActivity)
                    .SetItems(actions.Select(a => a.Text).ToArray(), (sender, e) => ((IMenuItemController)actions[e.Which]).Activate()).Show();
            }
        }

        static ValroNix.Droid.Controls.DraggableListView ToDraggable(this Android.Views.View view) => view as ValroNix.Droid.Controls.DraggableListView;

        static IEnumerable<Item> Rows(ListView list) =>
            RowsWithHeaders(list).Where(r => r.Cell != null).Select(r => new Item { Tap = r.Tap });

        static void AddCell(Cell cell, Dictionary<Element, string> names, List<Item> items, int depth, Action tap, string number)
        {
            var text = Text(cell);
            items.Add(new Item { Row = true, Name = names.TryGetValue(cell, out var cellName) ? cellName : null, Text = text, Line = number + text, Depth = depth, Tap = cell.IsEnabled ? tap : null,
                Type = cell is EntryCell entry ? value => entry.Text = value : (Action<string>)null });
            if (cell is ViewCell viewCell && viewCell.View != null)
            {
                foreach (var (element, name) in Names(viewCell.View))
                {
                    names.TryAdd(element, name);
                }
                var before = items.Count;
                Walk(viewCell.View, names, items, depth + 1);
                // The row's text already shows its labels; a tap on one of them is a tap on the row.
                foreach (var inner in items.Skip(before).Where(i => i.Tap == null && i.Type == null && i.Pick == null))
                {
                    inner.Hidden = true;
                    inner.Tap = cell.IsEnabled ? tap : null;
                }
            }
        }

        static string Text(Cell cell)
        {
            switch (cell)
            {
                case null:
                    return null;
                case TextCell text:
                    return string.IsNullOrEmpty(text.Detail) ? text.Text : text.Text + " — " + text.Detail;
                case SwitchCell toggle:
                    return toggle.Text + ": " + (toggle.On ? "on" : "off");
                case EntryCell entry:
                    return entry.Label + ": " + entry.Text;
                case ViewCell view:
                    return string.Join(" | ", Texts(view.View));
                default:
                    return cell.GetType().Name;
            }
        }

        static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            var own = element is Label label ? label.Text ?? label.FormattedText?.ToString() : (element as Button)?.Text;
            if (!string.IsNullOrEmpty(own))
            {
                yield return own;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var text in Texts(child))
                {
                    yield return text;
                }
            }
        }

        /// <summary>
        /// Every TapGestureRecognizer fires once per tap, whatever its NumberOfTapsRequired, so a
        /// recognizer that needs a double tap on a device answers a single tap here.
        /// </summary>
        static Action TapOf(Element element)
        {
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            return taps == null || taps.Count == 0 ? null : () => taps.ForEach(t => t.SendTapped((View)element));
        }

        static Action Enabled(VisualElement element, Action action) => element.IsEnabled ? action : null;

        static string Hint(string hint) => string.IsNullOrEmpty(hint) ? "" : $" [{hint}]";

        static string NullIfEmpty(string text) => string.IsNullOrEmpty(text) ? null : text;

        static string Shorten(string text, int length) => text == null || text.Length <= length ? text : text.Substring(0, length) + "…";
    }
}
