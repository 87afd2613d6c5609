// The device's view of an Android screen: the action bar (title, up button, tabs, menu items), the open
// dialog's views, then each visible view of the activity (named by its id, else by its visible text),
// with the rows of lists and spinners and the current page of pagers; and what a command does to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace ValroNix.Device
{
    static class AndroidScreen
    {
        /// <summary>One line of the screen, and what a command does to it.</summary>
        class Item
        {
            public string Name;
            public string Text;
            public string Hint;
            public string Line;
            public int Depth;
            public bool Menu;
            public bool Tab;
            public bool Row;
            public bool Cell;
            public Action Tap;
            public Action<string> Type;
            public Action<int> Pick;
            public Action<int> Hold;
            public Action Enter;
            public Action Scroll;
            public Action<string> Draw;
            public int Rows = int.MaxValue;
        }

        static Dictionary<int, string> _ids;

        /// <summary>The app's view id names, by value.</summary>
        static Dictionary<int, string> Ids => _ids ?? (_ids = typeof(ValroNix.Droid.Resource.Id)
            .GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
            .GroupBy(f => (int)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name));

        public static void Print(StringBuilder screen, Activity activity)
        {
            var items = Collect(activity);
            var bar = activity.ActionBar;
            screen.AppendLine(bar.DisplayHomeAsUp || bar.HomeButtonEnabled ? "(up)" : "");
            if (bar.NavigationMode == ActionBarNavigationMode.Tabs && bar.TabCount > 0)
            {
                screen.AppendLine("tabs: " + string.Join(" | ", bar.Tabs.Select(t => (t == bar.SelectedTab ? "*" : "") + t.Text)));
            }
            var menu = items.Where(i => i.Menu && !i.Tab && i.Name != "home").Select(i => i.Line).ToList();
            if (menu.Count > 0)
            {
                screen.AppendLine("menu: " + string.Join(" | ", menu));
            }
            foreach (var item in items.Where(i => !i.Menu && !i.Cell))
            {
                screen.Append(' ', 2 + 2 * item.Depth).AppendLine(item.Line);
            }
        }

        public static string Act(string verb, string rest, Activity activity)
        {
            // An open dialog takes the touches: only its views and buttons answer to names.
            var dialog = ActivityThread.Dialogs.OfType<AlertDialog>().LastOrDefault();
            var items = dialog == null ? Collect(activity) : new List<Item>();
            if (dialog != null)
            {
                if (dialog.ContentView != null)
                {
                    Walk(dialog.ContentView, items, 0);
                }
                items.AddRange(dialog.Buttons.Select(b => new Item { Text = b, Line = "[" + b + "]", Tap = () => dialog.Answer(b) }));
            }
            var (name, argument) = FormsScreen.Split(rest, verb == "type" || verb == "draw" ? 1 : verb == "pick" || verb == "hold" ? -1 : 0);
            var candidates = verb == "menu" ? items.Where(i => i.Menu).ToList() : items.Where(i => !i.Menu || verb == "tap").ToList();
            // By id name first, then by the text the user reads (a view before a row of a list), then by hint.
            var byText = candidates.OrderBy(i => i.Row).ThenBy(i => i.Menu).ToList();
            var item = candidates.FirstOrDefault(i => i.Name == name)
                ?? byText.FirstOrDefault(i => i.Text == name)
                ?? byText.FirstOrDefault(i => string.Equals(i.Text, name, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(i => string.Equals(i.Hint, name, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(i => i.Name == null && !i.Cell && i.Line?.Split(' ')[0] == name); // an unnamed view, by its type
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
                case "enter" when item.Enter != null:
                    item.Enter();
                    return null;
                case "scroll" when item.Scroll != null:
                    item.Scroll();
                    return null;
                case "draw" when item.Draw != null:
                    item.Draw(argument);
                    return null;
                case "tap" when item.Tap != null:
                case "menu" when item.Tap != null:
                    item.Tap();
                    return null;
                default:
                    return $"cannot {verb} {name}";
            }
        }

        static List<Item> Collect(Activity activity)
        {
            var items = new List<Item>();
            var bar = activity.ActionBar;
            if (bar.DisplayHomeAsUp || bar.HomeButtonEnabled)
            {
                var home = new Android.Views.MenuItem(activity, Android.Resource.Id.Home, 0, 0, "home");
                items.Add(new Item { Menu = true, Name = "home", Text = "up", Line = "up", Tap = () => activity.PerformOptionsItemSelected(home) });
            }
            if (bar.NavigationMode == ActionBarNavigationMode.Tabs)
            {
                foreach (var tab in bar.Tabs)
                {
                    items.Add(new Item { Menu = true, Tab = true, Text = tab.Text, Line = tab.Text, Tap = () => bar.SelectTab(tab) });
                }
            }
            var menu = activity.OptionsMenu;
            for (var i = 0; i < menu.Size(); i++)
            {
                var menuItem = menu.GetItem(i);
                if (menuItem.IsVisible)
                {
                    items.Add(new Item
                    {
                        Menu = true,
                        Name = IdName(menuItem.ItemId),
                        Text = menuItem.Title,
                        Line = menuItem.Title + (menuItem.ActionView == null ? "" : " " + Text(menuItem.ActionView)).TrimEnd() + (menuItem.IsEnabled ? "" : " (disabled)"),
                        // An item with an action view hears its taps on that view, as on Android.
                        Tap = !menuItem.IsEnabled ? null : menuItem.ActionView != null ? () => menuItem.ActionView.Tap() : () => activity.PerformOptionsItemSelected(menuItem)
                    });
                }
            }
            var dialog = ActivityThread.Dialogs.OfType<AlertDialog>().LastOrDefault();
            var dialogView = dialog?.GetType().GetProperty("ContentView")?.GetValue(dialog) as View;
            if (dialogView != null)
            {
                Walk(dialogView, items, 0);
            }
            else if (activity.ContentView != null)
            {
                Walk(activity.ContentView, items, 0);
            }
            return items;
        }

        static string IdName(int id) => Ids.TryGetValue(id, out var name) ? name : null;

        static void Walk(View view, List<Item> items, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var item = Describe(view);
            if (item != null)
            {
                item.Name = IdName(view.Id);
                item.Depth = depth;
                item.Line = (item.Name == null ? "" : "#" + item.Name + " ") + item.Line + (view.Enabled ? "" : " (disabled)");
                items.Add(item);
            }
            switch (view)
            {
                case AdapterView list:
                    AddRows(list, items, depth + 1);
                    break;
                case ViewPager pager:
                    var page = pager.CurrentPageView;
                    if (page != null)
                    {
                        Walk(page, items, depth + 1);
                    }
                    break;
                case ViewGroup group:
                    for (var i = 0; i < group.ChildCount; i++)
                    {
                        Walk(group.GetChildAt(i), items, depth + (item == null ? 0 : 1));
                    }
                    break;
            }
        }

        static Item Describe(View view)
        {
            var type = view.GetType().Name;
            switch (view)
            {
                // A pick calls SetSelection whether or not the spinner is enabled, unlike a
                // device, where a disabled Spinner does not open for the user.
                case Spinner spinner:
                    var options = Enumerable.Range(0, spinner.RowCount).Select(i => Text(spinner.GetRowView(i))).ToList();
                    var selected = spinner.SelectedItemPosition >= 0 && spinner.SelectedItemPosition < options.Count ? options[spinner.SelectedItemPosition] : "";
                    return new Item
                    {
                        Text = selected,
                        Line = $"{type} \"{selected}\" ({string.Join(" | ", options.Select((o, i) => (i + 1) + ". " + o))})",
                        Pick = row => spinner.SetSelection(row - 1),
                        Rows = spinner.RowCount
                    };
                case AbsListView list:
                    return new Item
                    {
                        Line = $"{type} ({list.RowCount} rows)",
                        Pick = row => list.PerformItemClick(list.GetRowView(row - 1), row - 1, list.GetItemIdAtPosition(row - 1)),
                        Hold = row => list.PerformItemLongClick(row - 1),
                        Scroll = () => list.ScrollByPages(1),
                        Rows = list.RowCount
                    };
                case ViewPager pager:
                    return new Item
                    {
                        Line = $"{type} (page {pager.CurrentItem + 1} of {pager.Adapter?.Count ?? 0})",
                        Pick = page => pager.CurrentItem = page - 1,
                        Rows = pager.Adapter?.Count ?? 0
                    };
                case CompoundButton button:
                    return new Item
                    {
                        Text = button.Text,
                        Line = $"{type} \"{button.Text}\" [{(button.Checked ? "x" : " ")}]",
                        Tap = () => button.Tap()
                    };
                case EditText edit:
                    // A type sets the whole text in one step, whether or not the field is enabled.
                    // On a device, a disabled EditText takes no typing, and a TextWatcher sees
                    // each keystroke as a separate change.
                    return new Item
                    {
                        Text = edit.Text,
                        Hint = edit.Hint,
                        Line = $"{type} \"{(edit.InputType.HasFlag(Android.Text.InputTypes.TextVariationPassword) ? new string('•', edit.Text?.Length ?? 0) : edit.Text)}\"" + (string.IsNullOrEmpty(edit.Hint) ? "" : $" [{edit.Hint}]") +
                            (string.IsNullOrEmpty(edit.Error) ? "" : $" ! {edit.Error}"),
                        Type = text => edit.Text = text,
                        Tap = () => edit.Tap(),
                        Enter = () => edit.OnEditorAction(edit.ImeOptions)
                    };
                case TextView text:
                    return string.IsNullOrEmpty(text.Text) && !Tappable(view) ? null : new Item
                    {
                        Text = text.Text,
                        Line = $"{type} \"{text.Text}\"",
                        Tap = Tappable(view) ? () => view.Tap() : (Action)null
                    };
                case ProgressBar _:
                    return new Item { Line = type };
                case Android.Webkit.WebView web:
                    // A tap is a tap on the page's file input.
                    return new Item { Text = web.Url, Line = $"{type} \"{web.Url}\"" + (web.ChosenFiles == null ? "" : $" file: {web.ChosenFiles}"), Tap = web.ChooseFiles };
                case DatePicker picker:
                    // type DatePicker yyyy-mm-dd: the user turns the picker's wheels to that date.
                    return new Item { Line = $"{type} \"{picker.DateTime:yyyy-MM-dd}\"", Type = text =>
                        { var date = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture); picker.UpdateDate(date.Year, date.Month - 1, date.Day); } };
                case ViewGroup _ when view.Tag is Android.Gms.Maps.GoogleMap map:
                    return new Item { Line = $"Map ({string.Join("; ", map.Markers.Select(m => $"{m.Position.Latitude}, {m.Position.Longitude}").Concat(map.Circles.Select(c => $"circle at {c.Center.Latitude}, {c.Center.Longitude}")))})" };
                case ViewGroup _:
                    return Tappable(view) && view.Id != 0 ? new Item { Line = type, Tap = () => view.Tap() } : null;
                case Xamarin.Controls.SignaturePadView pad:
                    // draw NAME x1,y1 x2,y2 ...: a finger draws one stroke through the points.
                    return new Item { Text = type, Line = type, Draw = points => pad.DrawStroke(Points(points)) };
                case ImageView image when image.Drawable is Android.Graphics.Drawables.BitmapDrawable shown && shown.Bitmap != null:
                    // A picture shows its size and the colours a user sees on the view, drawn at its size (each on at least 0.1% of it).
                    var seen = Android.Graphics.Bitmap.CreateBitmap(view.MeasuredWidth > 0 ? view.MeasuredWidth : shown.Bitmap.Width,
                        view.MeasuredHeight > 0 ? view.MeasuredHeight : shown.Bitmap.Height, Android.Graphics.Bitmap.Config.Argb8888);
                    view.Draw(new Android.Graphics.Canvas(seen));
                    return new Item { Line = $"{type} (picture {seen.Width}x{seen.Height}: {Colours(seen)})", Tap = () => view.Tap(), Draw = points => Stroke(view, Points(points)) };
                default:
                    // On any other view the stroke's touches go to the view: down, moves, up.
                    return new Item { Line = type, Tap = () => view.Tap(), Draw = points => Stroke(view, Points(points)) };
            }
        }

        static readonly (string Name, SkiaSharp.SKColor Colour)[] Palette =
        {
            ("black", SkiaSharp.SKColors.Black), ("white", SkiaSharp.SKColors.White), ("grey", new SkiaSharp.SKColor(128, 128, 128)),
            ("yellow", new SkiaSharp.SKColor(255, 255, 0)), ("red", new SkiaSharp.SKColor(255, 0, 0)), ("green", new SkiaSharp.SKColor(0, 255, 0)), ("blue", new SkiaSharp.SKColor(0, 0, 255))
        };

        static string Colours(Android.Graphics.Bitmap bitmap)
        {
            using var png = new System.IO.MemoryStream();
            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, png);
            using var pixels = SkiaSharp.SKBitmap.Decode(png.ToArray());
            var all = pixels.Pixels;
            var seen = all.GroupBy(p => p).Select(g => (Name: g.Key.Alpha < 128 ? "clear" : Palette.OrderBy(c => Math.Pow(c.Colour.Red - g.Key.Red, 2) +
                    Math.Pow(c.Colour.Green - g.Key.Green, 2) + Math.Pow(c.Colour.Blue - g.Key.Blue, 2)).First().Name, Count: g.Count()))
                .GroupBy(c => c.Name, c => c.Count).Select(g => (g.Key, Count: g.Sum())).Where(g => g.Count * 1000 >= all.Length).OrderByDescending(g => g.Count).Select(g => g.Key);
            return string.Join(", ", seen);
        }

        static void Stroke(View view, List<Android.Graphics.PointF> points)
        {
            for (var i = 0; i < points.Count; i++)
            {
                view.DispatchTouchEvent(new MotionEvent(i == 0 ? MotionEventActions.Down : MotionEventActions.Move, points[i].X, points[i].Y));
            }
            view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, points[^1].X, points[^1].Y));
        }

        static List<Android.Graphics.PointF> Points(string points) => points.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToList())
            .Select(p => new Android.Graphics.PointF(p[0], p[1])).ToList();

        static bool Tappable(View view) => view.Clickable || view is Button || view is ImageView || HasHandler(view);

        static bool HasHandler(View view) =>
            new[] { "Click", "Touch" }.Any(e => typeof(View).GetField(e, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(view) != null);

        static void AddRows(AdapterView list, List<Item> items, int depth)
        {
            if (list is Spinner)
            {
                return;
            }
            for (var position = 0; position < list.RowCount; position++)
            {
                var row = list.GetRowView(position);
                if (row == null || row.Visibility != ViewStates.Visible)
                {
                    continue;
                }
                var text = Text(row);
                var index = position;
                items.Add(new Item
                {
                    Row = true,
                    Text = text,
                    Depth = depth,
                    Line = $"{position + 1}. {text}",
                    Tap = list is AbsListView abs ? () => abs.PerformItemClick(row, index, abs.GetItemIdAtPosition(index)) : (Action)null
                });
                // A row's own named views (its check boxes, its fields) answer to "NAME N", N the row.
                var cells = new List<Item>();
                Walk(row, cells, depth);
                foreach (var cell in cells.Where(c => c.Name != null))
                {
                    cell.Name += " " + (position + 1);
                    cell.Cell = true;
                    cell.Text = cell.Hint = null;
                    items.Add(cell);
                }
            }
        }

        /// <summary>What a row shows: the texts of its visible views, and the state of its check boxes.</summary>
        static string Text(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return "";
            }
            switch (view)
            {
                case CompoundButton button:
                    return $"[{(button.Checked ? "x" : " ")}] {button.Text}".TrimEnd();
                case TextView text:
                    return text.Text ?? "";
                case ViewGroup group:
                    return string.Join(" | ", Enumerable.Range(0, group.ChildCount).Select(i => Text(group.GetChildAt(i))).Where(t => t.Length > 0));
                default:
                    return "";
            }
        }
    }
}
