// Stand-in for Android.Locations.Geocoder: it finds the places the phone knows (the made-up places of
// PhoneData/places.json) whose name and address hold every word of the search, each word as the start
// of one of theirs ("1200 market st springfield" finds 1200 Market Street, Springfield), in the file's
// order, at most maxResults; none when no place matches.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Locations
{
    public class Geocoder : Java.Lang.Object
    {
        static readonly object Loading = new object();
        static List<(Address Address, string[] Words)> _places;

        public Geocoder(Context context)
        {
        }

        public Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults) =>
            Task.Run(() => GetFromLocationName(locationName, maxResults));

        IList<Address> GetFromLocationName(string locationName, int maxResults)
        {
            // A null search is read here as an empty one and gives an empty list, unlike Android's
            // Geocoder, which throws IllegalArgumentException when locationName is null.
            var words = Words(locationName);
            return words.Length == 0 ? new List<Address>() : Places()
                .Where(place => words.All(word => place.Words.Any(known => known.StartsWith(word))))
                .Take(maxResults).Select(place => place.Address).ToList();
        }

        static string[] Words(string text) => Regex.Split((text ?? "").ToLowerInvariant(), @"[^\p{L}\p{N}]+").Where(w => w != "").ToArray();

        static List<(Address Address, string[] Words)> Places()
        {
            lock (Loading)
            {
                if (_places == null)
                {
                    var file = Path.Combine(Path.GetDirectoryName(typeof(Geocoder).Assembly.Location), "PhoneData", "places.json");
                    using (var document = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        _places = document.RootElement.EnumerateArray().Select(place =>
                        {
                            string Text(string name) => place.GetProperty(name).GetString();
                            var street = Text("street");
                            var number = Regex.Match(street, @"^(\d+\w*)\s+(.*)$");
                            var address = new Address
                            {
                                FeatureName = Text("name"),
                                SubThoroughfare = number.Success ? number.Groups[1].Value : null,
                                Thoroughfare = number.Success ? number.Groups[2].Value : street,
                                Locality = Text("city"),
                                AdminArea = Text("state"),
                                PostalCode = Text("zip"),
                                Latitude = place.GetProperty("lat").GetDouble(),
                                Longitude = place.GetProperty("lon").GetDouble()
                            };
                            return (address, Words($"{address.FeatureName} {street} {address.Locality} {address.AdminArea} {address.PostalCode}"));
                        }).ToList();
                    }
                }
                return _places;
            }
        }
    }

    /// <summary>A place: its name, street number and street, city, state, postal code and coordinates.</summary>
    public class Address : Java.Lang.Object
    {
        double _latitude;
        double _longitude;

        internal Address()
        {
        }

        public string FeatureName { get; internal set; }

        public string SubThoroughfare { get; internal set; }

        public string Thoroughfare { get; internal set; }

        public string Locality { get; internal set; }

        public string AdminArea { get; internal set; }

        public string PostalCode { get; internal set; }

        public bool HasLatitude { get; private set; }

        public bool HasLongitude { get; private set; }

        public double Latitude
        {
            get => _latitude;
            internal set
            {
                _latitude = value;
                HasLatitude = true;
            }
        }

        public double Longitude
        {
            get => _longitude;
            internal set
            {
                _longitude = value;
                HasLongitude = true;
            }
        }
    }
}
