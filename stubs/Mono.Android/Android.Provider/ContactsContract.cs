// Stand-in for Android's contacts provider (ContactsContract and its query through a CursorLoader): the
// phone's contact list is the made-up people of PhoneData/contacts.json, laid out as Android keeps them
// (a contacts table, and a data table of name, phone, e-mail, postal and organisation rows with their
// mime types and data1..data10 columns). A query picks the table by its content URI and answers with
// the rows its selection (column = ?, !=, LIKE, joined by AND) keeps, in its sort order, with the
// projection's columns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Database;

namespace Android.Provider
{
    public static class BaseColumns
    {
        public const string Id = "_id";
    }

    public static class ContactsContract
    {
        const string Authority = "content://com.android.contacts";

        public static class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse(Authority + "/contacts");

            public static class InterfaceConsts
            {
                public const string Id = BaseColumns.Id;
                public const string DisplayName = "display_name";
            }
        }

        public static class Data
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse(Authority + "/data");

            public static class InterfaceConsts
            {
                public const string ContactId = "contact_id";
                public const string Mimetype = "mimetype";
            }
        }

        public static class CommonDataKinds
        {
            public static class StructuredName
            {
                public const string ContentItemType = "vnd.android.cursor.item/name";
                public const string GivenName = "data2";
                public const string FamilyName = "data3";
            }

            public static class Phone
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse(Authority + "/data/phones");
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
                public const string Number = "data1";
            }

            public static class Email
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse(Authority + "/data/emails");
                public const string ContentItemType = "vnd.android.cursor.item/email_v2";
                public const string Address = "data1";
            }

            public static class StructuredPostal
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse(Authority + "/data/postals");
                public const string ContentItemType = "vnd.android.cursor.item/postal-address_v2";
                public const string Street = "data4";
                public const string City = "data7";
                public const string Region = "data8";
                public const string Postcode = "data9";
            }

            public static class Organization
            {
                public const string ContentItemType = "vnd.android.cursor.item/organization";
                public const string Company = "data1";
            }
        }

        /// <summary>The phone's contacts database, read once from the file the phone holds.</summary>
        internal static class Provider
        {
            /// <summary>
            /// Only these three contact columns exist in this stub, so projecting any other column
            /// that Android's contacts table has throws Invalid column.
            /// </summary>
            static readonly string[] ContactColumns = { BaseColumns.Id, Contacts.InterfaceConsts.DisplayName, "has_phone_number" };
            /// <summary>
            /// This stub keeps only data1 to data10, while Android's data table runs to data15, so
            /// asking here for data11 or a later one throws Invalid column.
            /// </summary>
            static readonly string[] DataColumns = new[] { BaseColumns.Id, Data.InterfaceConsts.ContactId, Data.InterfaceConsts.Mimetype }
                .Concat(Enumerable.Range(1, 10).Select(i => "data" + i)).ToArray();

            static List<Dictionary<string, string>> _contacts;
            static List<Dictionary<string, string>> _data;

            internal static ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
            {
                // No READ_CONTACTS check is made here, while on Android a query without that
                // permission throws SecurityException.
                Load();
                var address = uri.ToString();
                // Android's phone, e-mail and postal URIs also give each row its contact's
                // columns, such as display_name, while here those rows have only the data table's
                // columns.
                var (columns, rows) =
                    address == Contacts.ContentUri.ToString() ? (ContactColumns, _contacts) :
                    address == Data.ContentUri.ToString() ? (DataColumns, _data) :
                    address == CommonDataKinds.Phone.ContentUri.ToString() ? (DataColumns, OfKind(CommonDataKinds.Phone.ContentItemType)) :
                    address == CommonDataKinds.Email.ContentUri.ToString() ? (DataColumns, OfKind(CommonDataKinds.Email.ContentItemType)) :
                    address == CommonDataKinds.StructuredPostal.ContentUri.ToString() ? (DataColumns, OfKind(CommonDataKinds.StructuredPostal.ContentItemType)) :
                    (null, null);
                if (columns == null)
                {
                    return null;
                }
                var shown = projection ?? columns;
                foreach (var column in shown.Where(c => !columns.Contains(c)))
                {
                    throw new Java.Lang.IllegalArgumentException("Invalid column " + column);
                }
                var kept = rows.Where(Selection(selection, selectionArgs, columns));
                return new RowCursor(shown, Sort(kept, sortOrder, columns).Select(row => shown.Select(c => row[c]).ToArray()).ToList());
            }

            static List<Dictionary<string, string>> OfKind(string mimetype) =>
                _data.Where(row => row[Data.InterfaceConsts.Mimetype] == mimetype).ToList();

            /// <summary>Terms "column op value" joined by AND; op is =, !=, &lt;&gt; or LIKE; value is ?, 'text' or a number.</summary>
            static Func<Dictionary<string, string>, bool> Selection(string selection, string[] args, string[] columns)
            {
                if (string.IsNullOrWhiteSpace(selection))
                {
                    return row => true;
                }
                var next = 0;
                var tests = new List<Func<Dictionary<string, string>, bool>>();
                foreach (var term in Regex.Split(selection, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    // Only terms of this simple form are read, so other SQL that Android's
                    // SQLite-backed provider accepts, such as OR, IN, IS NULL or parentheses,
                    // throws IllegalArgumentException here.
                    var match = Regex.Match(term, @"^\s*(\w+)\s*(=|!=|<>|LIKE)\s*(\?|'(?:[^']|'')*'|[\w.+-]+)\s*$", RegexOptions.IgnoreCase);
                    if (!match.Success || !columns.Contains(match.Groups[1].Value))
                    {
                        throw new Java.Lang.IllegalArgumentException("Unsupported selection: " + term);
                    }
                    var column = match.Groups[1].Value;
                    var op = match.Groups[2].Value.ToUpperInvariant();
                    var token = match.Groups[3].Value;
                    string value;
                    if (token == "?")
                    {
                        if (args == null || next >= args.Length)
                        {
                            throw new Java.Lang.IllegalArgumentException("Not enough selection arguments");
                        }
                        value = args[next++];
                    }
                    else
                    {
                        value = token.StartsWith("'") ? token.Substring(1, token.Length - 2).Replace("''", "'") : token;
                    }
                    var like = new Regex("^" + Regex.Escape(value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    // With != or <>, a row whose column is null is kept here, while in SQL a
                    // comparison with NULL is never true and that row is left out.
                    tests.Add(op == "=" ? row => row[column] == value :
                        op == "LIKE" ? row => row[column] != null && like.IsMatch(row[column]) :
                        (Func<Dictionary<string, string>, bool>)(row => row[column] != value));
                }
                return row => tests.All(test => test(row));
            }

            /// <summary>"column [ASC|DESC], …": numbers by value, text without regard to case.</summary>
            static IEnumerable<Dictionary<string, string>> Sort(IEnumerable<Dictionary<string, string>> rows, string sortOrder, string[] columns)
            {
                if (string.IsNullOrWhiteSpace(sortOrder))
                {
                    return rows;
                }
                IOrderedEnumerable<Dictionary<string, string>> sorted = null;
                foreach (var key in sortOrder.Split(','))
                {
                    var parts = key.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0 || !columns.Contains(parts[0]))
                    {
                        throw new Java.Lang.IllegalArgumentException("Unsupported sort order: " + sortOrder);
                    }
                    var column = parts[0];
                    var descending = parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                    Func<Dictionary<string, string>, string> by = row => row[column];
                    sorted = sorted == null
                        ? (descending ? rows.OrderByDescending(by, Values) : rows.OrderBy(by, Values))
                        : (descending ? sorted.ThenByDescending(by, Values) : sorted.ThenBy(by, Values));
                }
                return sorted;
            }

            static readonly IComparer<string> Values = Comparer<string>.Create((a, b) =>
                double.TryParse(a, out var x) && double.TryParse(b, out var y) ? x.CompareTo(y) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase));

            static readonly object Loading = new object();

            static void Load()
            {
                lock (Loading)
                {
                    if (_contacts == null)
                    {
                        Read();
                    }
                }
            }

            static void Read()
            {
                var contacts = new List<Dictionary<string, string>>();
                var data = new List<Dictionary<string, string>>();
                var file = Path.Combine(Path.GetDirectoryName(typeof(Provider).Assembly.Location), "PhoneData", "contacts.json");
                using (var document = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    var id = 0;
                    foreach (var person in document.RootElement.EnumerateArray())
                    {
                        var contactId = (++id).ToString();
                        string Text(JsonElement element, string name) =>
                            element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : "";
                        var first = Text(person, "first");
                        var last = Text(person, "last");
                        var displayName = (first + " " + last).Trim();
                        var phones = person.GetProperty("phones").EnumerateArray().Select(p => p.GetString()).ToList();
                        contacts.Add(new Dictionary<string, string>
                        {
                            [BaseColumns.Id] = contactId,
                            [Contacts.InterfaceConsts.DisplayName] = displayName,
                            ["has_phone_number"] = phones.Any() ? "1" : "0"
                        });
                        void Add(string mimetype, params string[] values)
                        {
                            var row = new Dictionary<string, string>
                            {
                                [BaseColumns.Id] = (data.Count + 1).ToString(),
                                [Data.InterfaceConsts.ContactId] = contactId,
                                [Data.InterfaceConsts.Mimetype] = mimetype
                            };
                            for (var i = 1; i <= 10; i++)
                            {
                                row["data" + i] = i <= values.Length ? values[i - 1] : null;
                            }
                            data.Add(row);
                        }
                        Add(CommonDataKinds.StructuredName.ContentItemType, displayName, first, last);
                        foreach (var phone in phones)
                        {
                            Add(CommonDataKinds.Phone.ContentItemType, phone, "2");
                        }
                        foreach (var email in person.GetProperty("emails").EnumerateArray())
                        {
                            Add(CommonDataKinds.Email.ContentItemType, email.GetString(), "1");
                        }
                        var company = Text(person, "company");
                        if (company != "")
                        {
                            Add(CommonDataKinds.Organization.ContentItemType, company);
                        }
                        if (person.TryGetProperty("address", out var place) && place.ValueKind == JsonValueKind.Object)
                        {
                            var street = Text(place, "street");
                            var city = Text(place, "city");
                            var region = Text(place, "region");
                            var postcode = Text(place, "postcode");
                            var country = Text(place, "country");
                            Add(CommonDataKinds.StructuredPostal.ContentItemType, $"{street}\n{city}, {region} {postcode}\n{country}", "1", null,
                                street, null, null, city, region, postcode, country);
                        }
                    }
                }
                _data = data;
                _contacts = contacts;
            }
        }
    }
}

namespace Android.Database
{
    /// <summary>The rows a query answered, read one at a time.</summary>
    public interface ICursor : IDisposable
    {
        int Count { get; }

        bool MoveToFirst();

        bool MoveToNext();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        void Close();
    }

    sealed class RowCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly List<string[]> _rows;
        bool _closed;

        public RowCursor(string[] columns, List<string[]> rows)
        {
            _columns = columns;
            _rows = rows;
        }

        public int Count => _rows.Count;

        public int Position { get; private set; } = -1;

        public bool MoveToFirst() => MoveTo(0);

        public bool MoveToNext() => MoveTo(Position + 1);

        bool MoveTo(int position)
        {
            Position = Math.Max(-1, Math.Min(position, _rows.Count));
            return Position >= 0 && Position < _rows.Count;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public string GetString(int columnIndex)
        {
            if (_closed)
            {
                throw new Java.Lang.IllegalStateException("Cannot perform this operation because the cursor is closed");
            }
            if (Position < 0 || Position >= _rows.Count)
            {
                // For this case Android throws CursorIndexOutOfBoundsException, a subclass of
                // RuntimeException, so a catch of that narrower type does not catch this one.
                throw new Java.Lang.RuntimeException($"Index {Position} requested, with a size of {_rows.Count}");
            }
            if (columnIndex < 0 || columnIndex >= _columns.Length)
            {
                throw new Java.Lang.RuntimeException($"column index {columnIndex} out of bounds");
            }
            return _rows[Position][columnIndex];
        }

        public void Close() => _closed = true;
    }
}

namespace Android.Content
{
    /// <summary>Runs a content query (here, the phone's contacts provider answers content://com.android.contacts).</summary>
    public class CursorLoader : Java.Lang.Object
    {
        readonly Android.Net.Uri _uri;
        readonly string[] _projection;
        readonly string _selection;
        readonly string[] _selectionArgs;
        readonly string _sortOrder;

        public CursorLoader(Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            _uri = uri;
            _projection = projection;
            _selection = selection;
            _selectionArgs = selectionArgs;
            _sortOrder = sortOrder;
        }

        /// <summary>The cursor over the rows; null when no provider answers the URI.</summary>
        public Java.Lang.Object LoadInBackground() =>
            (Java.Lang.Object)Android.Provider.ContactsContract.Provider.Query(_uri, _projection, _selection, _selectionArgs, _sortOrder);
    }
}
