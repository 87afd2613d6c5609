// Stand-in for Xamarin.Controls.SignaturePadView: a view that records the strokes a finger draws on it
// (touch down, moves, up). The host draws a stroke with DrawStroke, which sends those touches. GetImage
// draws the strokes (stroke colour and width, round ends) on the background colour into a bitmap, cropped
// to the signature unless asked not to; null while nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Xamarin.Controls
{
    public class SignaturePadView : View
    {
        readonly List<List<PointF>> _strokes = new List<List<PointF>>();
        Color _background = Color.Transparent;

        public SignaturePadView(Context context) : base(context)
        {
        }

        public SignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Color StrokeColor { get; set; } = Color.Black;

        public float StrokeWidth { get; set; } = 2;

        public new Color BackgroundColor
        {
            get => _background;
            set
            {
                _background = value;
                SetBackgroundColor(value);
            }
        }

        public bool IsBlank => _strokes.Count == 0;

        /// <summary>For the host: a finger draws one stroke through the points, in the view's coordinates.</summary>
        public void DrawStroke(IEnumerable<PointF> points)
        {
            var list = points.ToList();
            for (var i = 0; i < list.Count; i++)
            {
                var action = i == 0 ? MotionEventActions.Down : MotionEventActions.Move;
                DispatchTouchEvent(new MotionEvent(action, list[i].X, list[i].Y));
            }
            if (list.Count > 0)
            {
                DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, list[list.Count - 1].X, list[list.Count - 1].Y));
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
            {
                return false;
            }
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _strokes.Add(new List<PointF> { new PointF(e.GetX(), e.GetY()) });
                    break;
                case MotionEventActions.Move:
                case MotionEventActions.Up:
                    _strokes.LastOrDefault()?.Add(new PointF(e.GetX(), e.GetY()));
                    break;
            }
            Invalidate();
            return true;
        }

        public Bitmap GetImage(bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (IsBlank)
            {
                return null;
            }
            var points = _strokes.SelectMany(s => s).ToList();
            var margin = StrokeWidth / 2 + 1;
            float left = 0, top = 0, right = Width, bottom = Height;
            if (shouldCrop || right <= 0 || bottom <= 0)
            {
                left = Math.Max(0, points.Min(p => p.X) - margin);
                top = Math.Max(0, points.Min(p => p.Y) - margin);
                right = points.Max(p => p.X) + margin;
                bottom = points.Max(p => p.Y) + margin;
            }
            var image = Bitmap.CreateBitmap(Math.Max(1, (int)Math.Ceiling(right - left)), Math.Max(1, (int)Math.Ceiling(bottom - top)), Bitmap.Config.Argb8888);
            using (var canvas = new Canvas(image))
            using (var fill = new Paint { Color = _background })
            using (var paint = new Paint { Color = StrokeColor, StrokeWidth = StrokeWidth, StrokeCap = Paint.Cap.Round, StrokeJoin = Paint.Join.Round, AntiAlias = true })
            {
                paint.SetStyle(Paint.Style.Stroke);
                var all = new Path();
                all.MoveTo(0, 0);
                all.LineTo(image.Width, 0);
                all.LineTo(image.Width, image.Height);
                all.LineTo(0, image.Height);
                canvas.DrawPath(all, fill);
                foreach (var stroke in _strokes)
                {
                    var path = new Path();
                    path.MoveTo(stroke[0].X - left, stroke[0].Y - top);
                    foreach (var point in stroke.Skip(1))
                    {
                        // In this stub, a stroke's points are joined by straight segments. The
                        // SignaturePad library smooths them into curves, so the images it returns
                        // differ pixel by pixel.
                        path.LineTo(point.X - left, point.Y - top);
                    }
                    if (stroke.Count == 1)
                    {
                        path.LineTo(stroke[0].X - left, stroke[0].Y - top);
                    }
                    canvas.DrawPath(path, paint);
                }
            }
            return image;
        }
    }
}
