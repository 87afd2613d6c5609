// Stand-in for Android.Hardware.Camera (the old camera API): the phone has a back and a front camera.
// A camera is opened once at a time, keeps its parameters (checked against what it supports when
// set) and, while previewing, draws its picture into the preview surface: this phone's camera sees a
// plain grey picture of the preview size.
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using SkiaSharp;

namespace Android.Hardware
{
    public enum CameraFacing
    {
        Back = 0,
        Front = 1
    }

    public class Camera : Java.Lang.Object
    {
        static readonly CameraFacing[] Cameras = { CameraFacing.Back, CameraFacing.Front };
        static readonly HashSet<int> Opened = new HashSet<int>();

        readonly int _id;
        Parameters _parameters = new Parameters();
        SurfaceTexture _texture;
        ISurfaceHolder _display;
        bool _previewing;
        bool _released;

        Camera(int id)
        {
            _id = id;
        }

        public static int NumberOfCameras => Cameras.Length;

        /// <summary>The picture the phone's cameras see.</summary>
        static readonly SKColor Seen = new SKColor(0x80, 0x80, 0x80);


        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            CheckId(cameraId);
            cameraInfo.Facing = Cameras[cameraId];
        }

        /// <summary>Like a phone's camera service, it lets one client at a time have a camera.</summary>
        public static Camera Open(int cameraId)
        {
            CheckId(cameraId);
            if (!Opened.Add(cameraId))
            {
                throw new Java.Lang.RuntimeException("Fail to connect to camera service");
            }
            return new Camera(cameraId);
        }

        public Parameters GetParameters() => Live._parameters.Copy();

        public void SetParameters(Parameters parameters)
        {
            var camera = Live;
            if (!parameters.SupportedFocusModes.Contains(parameters.FocusMode) ||
                !parameters.SupportedPreviewSizes.Any(s => s.Width == parameters.PreviewWidth && s.Height == parameters.PreviewHeight))
            {
                throw new Java.Lang.RuntimeException("setParameters failed");
            }
            camera._parameters = parameters.Copy();
        }

        public void SetPreviewTexture(SurfaceTexture surfaceTexture) => Live._texture = surfaceTexture;

        public void SetPreviewDisplay(ISurfaceHolder holder) => Live._display = holder;

        /// <summary>The camera draws what it sees, at the preview size, into the preview surface.</summary>
        public void StartPreview()
        {
            Live._previewing = true;
            if (_texture != null)
            {
                var frame = Bitmap.NewPixels(_parameters.PreviewWidth, _parameters.PreviewHeight);
                frame.Erase(Seen);
                _texture.PostFrame(new Bitmap(frame));
            }
        }

        /// <summary>The surface keeps the last frame drawn.</summary>
        public void StopPreview() => Live._previewing = false;

        public void Release()
        {
            if (!_released)
            {
                _released = true;
                _previewing = false;
                _texture = null;
                _display = null;
                Opened.Remove(_id);
            }
        }

        Camera Live => _released ? throw new Java.Lang.RuntimeException("Camera is being used after Camera.release() was called") : this;

        static void CheckId(int cameraId)
        {
            if (cameraId < 0 || cameraId >= Cameras.Length)
            {
                throw new Java.Lang.RuntimeException("Unknown camera ID");
            }
        }

        public class CameraInfo : Java.Lang.Object
        {
            public CameraFacing Facing { get; set; }
        }

        public class Size : Java.Lang.Object
        {
            internal Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        /// <summary>The camera's settings: focus mode and preview size, among those this camera supports.</summary>
        public class Parameters : Java.Lang.Object
        {
            internal Parameters()
            {
            }

            public string FocusMode { get; set; } = "auto";

            public IList<string> SupportedFocusModes { get; } = new List<string> { "auto", "continuous-picture", "fixed" };

            public IList<Size> SupportedPreviewSizes { get; } = new List<Size>
            {
                new Size(1920, 1080), new Size(1280, 720), new Size(640, 480), new Size(320, 240)
            };

            internal int PreviewWidth { get; private set; } = 640;

            internal int PreviewHeight { get; private set; } = 480;

            public void SetPreviewSize(int width, int height)
            {
                PreviewWidth = width;
                PreviewHeight = height;
            }

            internal Parameters Copy() => new Parameters { FocusMode = FocusMode, PreviewWidth = PreviewWidth, PreviewHeight = PreviewHeight };
        }
    }
}
