// Stand-in for Google Play services maps: a map fragment whose GoogleMap keeps what the app puts on it
// (markers, circles, the camera position, the map type) and draws nothing. The host may read the markers
// and tap one (PerformMarkerClick), which raises MarkerClick as a tap on the map would.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using Fragment = Android.Support.V4.App.Fragment;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    /// <summary>A fragment showing a map; the map exists from the start and is ready once the view is.</summary>
    public class SupportMapFragment : Fragment
    {
        readonly List<IOnMapReadyCallback> _waiting = new List<IOnMapReadyCallback>();
        GoogleMap _map;

        public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment { _map = new GoogleMap(options) };

        public GoogleMap Map => _map ?? (_map = new GoogleMap(new GoogleMapOptions()));

        /// <summary>The callback hears of the map on the main looper, once the fragment's view is made.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            _waiting.Add(callback);
            if (View != null)
            {
                Ready();
            }
        }

        /// <summary>The map's view carries the map as its tag, for the host to show.</summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new FrameLayout(Activity) { Tag = Map };

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Ready();
        }

        void Ready()
        {
            var callbacks = _waiting.ToArray();
            _waiting.Clear();
            if (callbacks.Length > 0)
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    foreach (var callback in callbacks)
                    {
                        callback.OnMapReady(Map);
                    }
                });
            }
        }
    }

    public class GoogleMapOptions : Java.Lang.Object
    {
        internal int MapType { get; private set; } = GoogleMap.MapTypeNormal;

        internal CameraPosition Camera { get; private set; }

        /// <summary>
        /// The compass starts off in this stub, whereas the library shows it unless the options
        /// turn it off.
        /// </summary>
        internal bool CompassEnabled { get; private set; }

        internal bool ZoomControlsEnabled { get; private set; } = true;

        internal bool ZoomGesturesEnabled { get; private set; } = true;

        internal bool ScrollGesturesEnabled { get; private set; } = true;

        public GoogleMapOptions InvokeMapType(int mapType) => Set(() => MapType = mapType);

        public GoogleMapOptions InvokeCamera(CameraPosition camera) => Set(() => Camera = camera);

        public GoogleMapOptions InvokeCompassEnabled(bool enabled) => Set(() => CompassEnabled = enabled);

        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) => Set(() => ZoomControlsEnabled = enabled);

        public GoogleMapOptions InvokeZoomGesturesEnabled(bool enabled) => Set(() => ZoomGesturesEnabled = enabled);

        public GoogleMapOptions InvokeScrollGesturesEnabled(bool enabled) => Set(() => ScrollGesturesEnabled = enabled);

        GoogleMapOptions Set(Action set)
        {
            set();
            return this;
        }
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        readonly List<Marker> _markers = new List<Marker>();
        readonly List<Circle> _circles = new List<Circle>();

        internal GoogleMap(GoogleMapOptions options)
        {
            Options = options;
            MapType = options.MapType;
            CameraPosition = options.Camera;
        }

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        /// <summary>The options the map was made with (compass, zoom and scroll settings).</summary>
        public GoogleMapOptions Options { get; }

        public int MapType { get; set; }

        public CameraPosition CameraPosition { get; private set; }

        public IReadOnlyList<Marker> Markers => _markers;

        public IReadOnlyList<Circle> Circles => _circles;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            _markers.Add(marker);
            return marker;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var circle = new Circle(options);
            _circles.Add(circle);
            return circle;
        }

        public void MoveCamera(CameraUpdate update) => CameraPosition = update.Position;

        public void Clear()
        {
            _markers.Clear();
            _circles.Clear();
        }

        /// <summary>For the host: the user taps a marker on the map.</summary>
        public bool PerformMarkerClick(Marker marker)
        {
            var args = new MarkerClickEventArgs(true, marker);
            MarkerClick?.Invoke(this, args);
            return MarkerClick != null && args.Handled;
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }

            public Marker Marker { get; }
        }
    }

    public static class CameraUpdateFactory
    {
        /// <summary>
        /// This works at any time in this stub, while the library's `CameraUpdateFactory` throws
        /// until the maps library has been initialized.
        /// </summary>
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(cameraPosition);
    }

    /// <summary>Where to move the map's camera.</summary>
    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(CameraPosition position)
        {
            Position = position;
        }

        internal CameraPosition Position { get; }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Values are kept exactly as given, unlike the library, which clamps latitude to -90 to 90
        /// and wraps longitude into -180 to 180. So `new LatLng(100, 190)` reads back 100 and 190
        /// here, but 90 and -170 there.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => $"lat/lng: ({Latitude},{Longitude})";
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public static Builder InvokeBuilder() => new Builder();

        public sealed class Builder : Java.Lang.Object
        {
            LatLng _target;
            float _zoom;

            internal Builder()
            {
            }

            public Builder Target(LatLng location)
            {
                _target = location;
                return this;
            }

            public Builder Zoom(float zoom)
            {
                _zoom = zoom;
                return this;
            }

            /// <summary>
            /// With no target set, this gives a `CameraPosition` whose `Target` is null, while the
            /// library refuses a null camera target and throws.
            /// </summary>
            public CameraPosition Build() => new CameraPosition(_target, _zoom);
        }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options)
        {
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
        }

        public LatLng Position { get; }

        public string Title { get; }

        public string Snippet { get; }

        public BitmapDescriptor Icon { get; private set; }

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;
    }

    public class CircleOptions : Java.Lang.Object
    {
        internal LatLng Center { get; private set; }

        internal double Radius { get; private set; }

        internal int FillColor { get; private set; }

        internal int StrokeColor { get; private set; } = unchecked((int)0xff000000);

        public CircleOptions InvokeCenter(LatLng center) => Set(() => Center = center);

        public CircleOptions InvokeRadius(double radius) => Set(() => Radius = radius);

        public CircleOptions InvokeFillColor(int color) => Set(() => FillColor = color);

        public CircleOptions InvokeStrokeColor(int color) => Set(() => StrokeColor = color);

        CircleOptions Set(Action set)
        {
            set();
            return this;
        }
    }

    public sealed class Circle : Java.Lang.Object
    {
        internal Circle(CircleOptions options)
        {
            Center = options.Center;
            Radius = options.Radius;
            FillColor = options.FillColor;
            StrokeColor = options.StrokeColor;
        }

        public LatLng Center { get; }

        /// <summary>In metres.</summary>
        public double Radius { get; }

        public int FillColor { get; }

        public int StrokeColor { get; }
    }

    public static class BitmapDescriptorFactory
    {
        /// <summary>
        /// This works at any time in this stub, while the library's `BitmapDescriptorFactory`
        /// throws until the maps library has been initialized.
        /// </summary>
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor(image);
    }

    /// <summary>A marker's icon.</summary>
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Android.Graphics.Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        internal Android.Graphics.Bitmap Bitmap { get; }
    }
}
