/*
 * A touch-driven markup view over an ImageView: the user scribbles yellow strokes or taps to place
 * dent, hail and scratch icons, and the result can be exported as JPEG bytes. Strokes are kept in
 * paths and painted both into the offscreen bitmap mBitmap through mCanvas and onto the view in
 * Draw. Markers are painted into mBitmap and logged in history. Undo and marker replacement
 * rebuild mBitmap from originalBitmap through Clear, then replay every path and every history
 * marker. SetImageBitmap or a size change must run before touches, because drawing needs mCanvas.
 * OnMeasure can reshape the view to a fixed aspect ratio capped at the screen size.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.IO;
using Path = Android.Graphics.Path;
using Android.Views;

using Android.Widget;
using Android.Util;
using Android.App;
using Android.Runtime;

using ReactiveUI;
using ValroNix.MobileCore.Enums;
using System.Linq;

namespace ValroNix.Droid.Views
{
    /// <summary>
    /// Class DrawingImageView.
    /// </summary>
    /// <seealso cref="Android.Widget.ImageView" />
    public class DrawingImageView : ImageView
    {
        /// <summary>
        /// Each entry is one stroke, started by touch_start as a list holding a single Path. Draw
        /// and RedrawBitmapsandPaths render every Path in every entry with mPaint.
        /// </summary>
        ReactiveList<List<Path>> paths;          // list to keep track of all lines in image
        /// <summary>
        /// Minimum movement in pixels along either axis before touch_move extends a stroke, so tiny
        /// finger jitter adds no segments.
        /// </summary>
        private const float TOUCH_TOLERANCE = 4f; // tolerance for drawing lines

        // paint objects to draw lines, circles, and captions
        Paint mPaint;
        /// <summary>
        /// Paint passed when the marker icons are drawn onto mCanvas.
        /// </summary>
        Paint cPaint;

        // bitmaps for image 
        Bitmap mBitmap;
        /// <summary>
        /// Bitmap created from the first bitmap given to SetImageBitmap; Clear rebuilds mBitmap
        /// from it until ResetAll sets it back to null.
        /// </summary>
        Bitmap originalBitmap;

        // canvas to draw into
        Canvas mCanvas;

        // path object to draw
        Path mPath;

        //paint object to colorize the details
        Paint mBitmapPaint;

        // temp objects used to draw lines
        float mX, mY;

        // bitmaps for new Properties
        Bitmap dent, hail, scratch;

        //History of changes
        List<DrawingImageHistoryItem> history;

        //Details Locations
        PointF dentLastPoint;
        PointF hailLastPoint;
        PointF scratchLastPoint;

        //shifting left
        float xShift;

        // Width and Height variants
        public const int MEASUREMENT_WIDTH = 0;
        /// <summary>
        /// Values for DominantMeasurement. With width dominant, OnMeasure derives height from
        /// width; with height dominant, it derives width from height.
        /// </summary>
        public const int MEASUREMENT_HEIGHT = 1;

        // default aspect ratio
        private const float DEFAULT_ASPECT_RATIO = 1.0f;

        // default specificaiton on whether to use aspect ratio or not
        private const bool DEFAULT_ASPECT_RATIO_ENABLED = true;

        // default measurement for the dominant measurements
        private const int DEFAULT_DOMINANT_MEASUREMENT = MEASUREMENT_HEIGHT;

        public static readonly int TAKING_PICTURE = 99;

        /// <summary>
        /// Chooses what a touch does in OnTouchEvent. Scribble draws strokes, while Dent, Hail and
        /// Scratch place an icon when the finger lifts. Any other mode leaves the image unchanged
        /// but still consumes the touch.
        /// </summary>
        public PhotoEditMode DrawingStatus { get; set; }

        /// <summary>
        /// When true, OnTouchEvent consumes every touch without drawing, and Draw skips the stroke
        /// and bitmap overlay, so only the base image shows.
        /// </summary>
        public bool DisplayOnly { get; set; }

        /// <summary>
        /// Lets the next marker tap keep the earlier marker of the same kind instead of replacing
        /// it. OnTouchEvent sets it back to false after each placement, so it covers one tap only.
        /// </summary>
        public bool AddMore { get; set; }

        /// <summary>
        /// True when history holds at least one stroke or marker for UndoLatest to remove.
        /// </summary>
        public bool UndoReady
        {
            get
            {
                return history != null && history.Any();
            }
        }

        public int PreviewWidth { get; set; }
        public int PreviewHeight { get; set; }

        /// <summary>
        /// The current aspect ratio of this drawing
        /// </summary>
        private float aspectRatio;
        /// <summary>
        /// Height divided by width, as OnMeasure applies it (height = width × ratio); a ratio of
        /// 1.5 on a 400-pixel-wide view gives 600 pixels of height. A change requests a new layout
        /// only while the ratio is enabled.
        /// </summary>
        public float AspectRatio
        {
            get { return aspectRatio; }
            set
            {
                this.aspectRatio = value;
                if (aspectRatioEnabled)
                {
                    this.RequestLayout();
                }
            }
        }

        /// <summary>
        /// If true, the image will be drawn to the aspect ratio set in this view
        /// </summary>
        private bool aspectRatioEnabled;
        /// <summary>
        /// When turned off, OnMeasure keeps the base ImageView measurement unchanged.
        /// </summary>
        public bool AspectRatioEnabled
        {
            get { return aspectRatioEnabled; }
            set
            {
                this.aspectRatioEnabled = value;
                this.RequestLayout();
            }
        }

        /// <summary>
        /// The measurement used in aspect ratio calculations, whether it's the width or height
        /// </summary>
        private int dominantMeasurement;
        public int DominantMeasurement
        {
            get { return dominantMeasurement; }
            set
            {
                if (dominantMeasurement != MEASUREMENT_WIDTH) {
                    if (dominantMeasurement != MEASUREMENT_HEIGHT) {
                        throw new Java.Lang.IllegalArgumentException("Invalid measurement type.");
                    }
                }

                this.dominantMeasurement = value;
                this.RequestLayout();
            }
        }

        /// <summary>
        /// Runtime constructor, used when a managed wrapper is made for an existing Java object;
        /// like the other constructors it runs Initialize.
        /// </summary>
        public DrawingImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingImageView"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs"></param>
        public DrawingImageView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public DrawingImageView(Android.Content.Context context, Android.App.Fragment fragment)
            :base(context)
        {
            Initialize();
        }
        
        /// <summary>
        /// Sets the layout defaults, the stroke paint (yellow, 10-pixel round strokes), the marker
        /// paint and the three marker icons. AspectRatio is assigned while aspectRatioEnabled is
        /// still false, so only the two later setters request a layout.
        /// </summary>
        void Initialize()
        {
            this.AspectRatio = DEFAULT_ASPECT_RATIO;
            this.AspectRatioEnabled = DEFAULT_ASPECT_RATIO_ENABLED;
            this.DominantMeasurement = DEFAULT_DOMINANT_MEASUREMENT;

            paths = new ReactiveList<List<Path>>();

            mPaint = new Paint();
            mPaint.AntiAlias = true;
            mPaint.Dither = true;
            mPaint.Color = Android.Graphics.Color.Yellow;
            mPaint.SetStyle(Paint.Style.Stroke);
            mPaint.StrokeJoin = Paint.Join.Round;
            mPaint.StrokeCap = Paint.Cap.Round;
            mPaint.StrokeWidth = 10;

            cPaint = new Paint();
            cPaint.Color = Android.Graphics.Color.Yellow;
            cPaint.StrokeJoin = Paint.Join.Round;
            cPaint.StrokeCap = Paint.Cap.Round;
            cPaint.SetTypeface(Android.Graphics.Typeface.Default);
            cPaint.TextSize = 40;


            mPath = new Path();
            mBitmapPaint = new Paint();
            mBitmapPaint.Color = Android.Graphics.Color.Yellow;

            // Each icon is scaled to 88×88 pixels; OnTouchEvent subtracts half of that (44) from
            // the tap point to centre the icon on it.
            dent = Bitmap.CreateScaledBitmap(BitmapFactory.DecodeResource(base.Context.Resources, Resource.Drawable.DentIn), 88, 88, true);
            hail = Bitmap.CreateScaledBitmap(BitmapFactory.DecodeResource(base.Context.Resources, Resource.Drawable.HailIn), 88, 88, true);
            scratch = Bitmap.CreateScaledBitmap(BitmapFactory.DecodeResource(base.Context.Resources, Resource.Drawable.ScratchIn), 88, 88, true);
            history = new List<DrawingImageHistoryItem>();
        }

        public override void SetImageDrawable(Drawable drawable)
        {
            base.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Makes the given bitmap itself the drawing surface: mCanvas draws straight into bm, so
        /// strokes and markers change the caller's bitmap. Only the first call after construction
        /// or ResetAll records originalBitmap, the baseline that Clear restores.
        /// </summary>
        public override void SetImageBitmap(Bitmap bm)
        {
            base.SetImageBitmap(bm);
            mBitmap = bm;

            if (originalBitmap == null)
            {
                originalBitmap = Bitmap.CreateBitmap(bm);
            }
            
            // The old canvas wraps the previous bitmap, so it is released before a canvas over the
            // new bitmap takes its place.
            if (mCanvas != null)
            {
                mCanvas.Dispose();
                mCanvas = null;
            }

            mCanvas = new Canvas(bm);
        }

        /// <summary>
        /// Resets the size
        /// </summary>
        /// <param name="w">The width of the bitmap.</param>
        /// <param name="h">The height of the bitmap.</param>
        public void ResetImage(int w, int h)
        {
            // Replaces the drawing surface for a w×h view: a scaled copy of the current drawable
            // when one is set, otherwise a blank ARGB_4444 bitmap. Pixels already drawn into the
            // old mBitmap are discarded. A new mCanvas is created so later drawing goes to the new
            // bitmap.
            if (mBitmap != null)
            {
                mBitmap.Dispose();
                mBitmap = null;
            }

            if (this.Drawable != null)
            {
                mBitmap = ResizeImage(w, h);
            }
            else
            {
                mBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb4444);
            }

            if (mCanvas != null)
            {
                mCanvas.Dispose();
                mCanvas = null;
            }

            mCanvas = new Canvas(mBitmap);
        }

        /// <summary>
        /// Replaces mBitmap with a fresh bitmap made from originalBitmap and points mCanvas at it.
        /// This wipes every stroke and marker from the pixels while paths and history stay as they
        /// are, which RedrawBitmapsandPaths relies on before replaying. Requires originalBitmap, so
        /// SetImageBitmap must have run since the last ResetAll.
        /// </summary>
        public void Clear()
        {
            if (mBitmap != null)
            {
                mBitmap.Dispose();
                mBitmap = null;
            }

            if (mCanvas != null)
            {
                mCanvas.Dispose();
                mCanvas = null;
            }

            mBitmap = Bitmap.CreateBitmap(originalBitmap);
            mCanvas = new Canvas(mBitmap);
            Invalidate();
        }

        /// <summary>
        /// Removes the newest history entry and rebuilds the image. For a stroke, paths becomes the
        /// snapshot stored with the newest remaining Scribble entry, or stays empty when none
        /// remains; a marker entry is simply dropped. Example: strokes A and B, then a dent, give
        /// history [S(A), S(A,B), Dent]. One undo removes the dent; a second undo restores paths to
        /// the snapshot (A).
        /// </summary>
        public void UndoLatest()
        {
            var undoable = history.LastOrDefault();

            if (undoable == null) return;

            PhotoEditMode photoEditMode = undoable.PhotoEditMode;

            switch (photoEditMode)
            {
                case PhotoEditMode.Scribble:
                    paths.Clear();
                    history.RemoveAt(history.Count - 1);
                    var newNoDetail = history.LastOrDefault(h => h.PhotoEditMode == PhotoEditMode.Scribble);
                    if (newNoDetail != null)
                    {
                        paths = newNoDetail.LinePaths;
                    }
                    break;
                case PhotoEditMode.Dent:
                case PhotoEditMode.Hail:
                case PhotoEditMode.Scratch:
                    history.RemoveAt(history.Count - 1);
                    break;
                default:
                    break;
            }
            
            // Needed in every case, because the removed stroke or marker was already painted into
            // mBitmap's pixels.
            RedrawBitmapsandPaths();

            Invalidate();
        }


        /// <summary>
        /// Runs on every layout size change. ResetImage rebuilds the surface at the new size,
        /// replacing pixel markup drawn before the change. Zero sizes are skipped because Android
        /// cannot create a bitmap with a zero dimension.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            if (w > 0 && h > 0)
                ResetImage(w, h);

            sizeHeight = h;
            sizeWidth = w;
        }

        /// <summary>
        /// JPEG bytes at quality 70 of the drawable's bitmap, without markup, or an empty array
        /// when no drawable is set. The drawable must be a BitmapDrawable.
        /// </summary>
        public byte[] OriginalImage
        {
            get
            {
                if (this.Drawable == null)
                    return new byte[0];
                
                using (var stream = new MemoryStream())
                {
                    ((BitmapDrawable)Drawable).Bitmap.Compress(Bitmap.CompressFormat.Jpeg, 70, stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// JPEG bytes at quality 90 of mBitmap, which holds the painted strokes and markers, or an
        /// empty array before any surface exists.
        /// </summary>
        public byte[] MarkedUpImage
        {
            get
            {
                if (this.mBitmap == null)
                    return new byte[0];
                
                using (var stream = new MemoryStream())
                {
                    mBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Exposes the live surface itself: later drawing changes what the caller holds, and
        /// ResetImage, Clear or ResetAll dispose this object.
        /// </summary>
        public Bitmap BitmapImage
        {
            get
            {
                return mBitmap;
            }
        }

        private int sizeWidth, sizeHeight;

        /// <summary>
        /// Drops all strokes, history and bitmaps. Touches then need a new SetImageBitmap, which
        /// records a fresh originalBitmap because this one is set to null.
        /// </summary>
        public void ResetAll()
        {
            paths.Clear();
            history.Clear();

            if (originalBitmap != null)
            {
                originalBitmap.Dispose();
                originalBitmap = null;
            }

            if (mBitmap != null)
            {
                mBitmap.Dispose();
                mBitmap = null;
            }

            if (mCanvas != null)
            {
                mCanvas.Dispose();
                mCanvas = null;
            }
        }

        /// <summary>
        /// Scales the drawable's bitmap uniformly so that its longer side equals h, keeping its
        /// proportions. For a 2000×1500 image and h = 1000, the scale is 0.5, giving 1000×750. The
        /// drawable must be a BitmapDrawable. The mutable ARGB_4444 copy is recycled once the
        /// scaled bitmap exists.
        /// </summary>
        protected Bitmap ResizeImage(int w, int h)
        {
            Bitmap origBitmap = ((BitmapDrawable)this.Drawable).Bitmap.Copy(Bitmap.Config.Argb4444, true);
            
            var originalWidth = origBitmap.Width;
            var originalHeight = origBitmap.Height;

            float scale = ((float)h) / Math.Max(originalWidth, originalHeight);

            // Create a Matrix for the Scaling Operations
            Matrix matrix = new Matrix ();
   
            // Resize the Image
            matrix.PostScale(scale, scale);
                
            Bitmap resizedBitmap = Bitmap.CreateBitmap(origBitmap, 0, 0, originalWidth, originalHeight, matrix, true);

            // Recycle the original bitmap
            origBitmap.Recycle();
            origBitmap.Dispose();
            
            return resizedBitmap;
        }

        /// <summary>
        /// When overridden in a derived class, paints the client area of the control by overriding the Draw method.
        /// </summary>
        /// <param name="canvas">The <see cref="Canvas" /> to paint on.</param>
        public override void Draw(Canvas canvas)
        {
            // The base ImageView draws the drawable first. Then, unless DisplayOnly is set, every
            // stroke in paths and then mBitmap are drawn at the view's origin, with mBitmap last
            // so it lies on top.
            base.Draw(canvas);

            if (!DisplayOnly && mBitmap != null)
            {
                paths.ToList().ForEach(p => p.ForEach(bp => { canvas.DrawPath(bp, mPaint); }));

                canvas.DrawBitmap(mBitmap, 0, 0, mBitmapPaint);
            }
        }

        /// <summary>
        /// Starts a stroke: a new entry in paths holding one Path that begins at the touch point,
        /// which also becomes touch_move's reference point.
        /// </summary>
        private void touch_start(float x, float y)
        {
            paths.Add(new List<Path>());
            Path p = new Path();
            p.MoveTo(x, y);
            paths.Last().Add(p);
            mX = x;
            mY = y;
        }

        /// <summary>
        /// Extends the current stroke only after a move of at least TOUCH_TOLERANCE on either axis.
        /// It adds a quadratic curve with the previous point as control point and the midpoint as
        /// end, which smooths the line. Example: from (100,100) to (103,110), dy = 10 passes, so
        /// the curve ends at (101.5,105) and (103,110) becomes the new reference. The stroke so far
        /// is painted into mCanvas at once.
        /// </summary>
        private void touch_move(float x, float y)
        {
            float dx = Math.Abs(x - mX);
            float dy = Math.Abs(y - mY);
            if (dx >= TOUCH_TOLERANCE || dy >= TOUCH_TOLERANCE)
            {
                paths.Last().Last().QuadTo(mX, mY, (x + mX) / 2, (y + mY) / 2);
                mX = x;
                mY = y;
                mCanvas.DrawPath(paths.Last().Last(), mPaint);
            }
        }

        // cap the current drawn line
        private void touch_up()
        {
            // Finishes the stroke with a straight segment to the last accepted point and paints
            // it. It then records a Scribble entry holding a new list built from paths as they
            // stand now, which UndoLatest restores from.
            paths.Last().Last().LineTo(mX, mY);
            // commit the path to our offscreen
            mCanvas.DrawPath(paths.Last().Last(), mPaint);

            // Coordinates stays (0,0) for strokes, because RedrawBitmapsandPaths takes strokes
            // from paths and skips Scribble entries.
            history.Add(new DrawingImageHistoryItem { PhotoEditMode = PhotoEditMode.Scribble, Coordinates = new PointF(0, 0), LinePaths = new ReactiveList<List<Path>>(paths)});
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            return base.DispatchTouchEvent(e);
        }

        /// <summary>
        /// Always returns true, so the view keeps receiving the move and up events of each gesture,
        /// even in DisplayOnly or a mode that ignores the event.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (DisplayOnly)
                return true;

            var x = e.GetX ();
            var y = e.GetY ();

            switch (DrawingStatus)
            {
                case PhotoEditMode.Scribble:
                    // Down, Move and Up map to touch_start, touch_move and touch_up; any other
                    // action is ignored.
                    switch (e.Action)
                        {
                        // set up new drawing state
                        case MotionEventActions.Down:
                            touch_start(x, y);
                            this.Invalidate();
                            break;
                        case MotionEventActions.Move:
                            touch_move(x, y);
                            this.Invalidate();
                            break;
                        case MotionEventActions.Up:
                            touch_up();
                            this.Invalidate();
                            break;
                    }
                    break;
                // Icons are placed on finger lift. Unless AddMore is set, the newest earlier dent
                // is removed from history and the image is rebuilt, so by default a tap moves the
                // dent rather than adding another. The icon is centred on the tap: a lift at
                // (200,300) stores the top-left corner (156,256).
                case PhotoEditMode.Dent:
                    if (e.Action == MotionEventActions.Up)
                    {
                        if (!AddMore)
                        {
                            if (history.Where(h => h.PhotoEditMode == PhotoEditMode.Dent).Any())
                            {
                                DrawingImageHistoryItem loc = history.Where(h => h.PhotoEditMode == PhotoEditMode.Dent).LastOrDefault();
                                if (loc != null)
                                {
                                    history.Remove(loc);
                                    RedrawBitmapsandPaths();
                                }
                            }
                        }

                        AddMore = false;

                        var leftSide = x - (dent.Width / 2f);
                        var topSide = y - (dent.Height / 2f);

                        mCanvas.DrawBitmap(dent, leftSide, topSide, cPaint);

                        history.Add(new DrawingImageHistoryItem() { PhotoEditMode = PhotoEditMode.Dent, Coordinates = new PointF(leftSide, topSide) });

                        mPath.Reset();
                        this.Invalidate();
                    }
                    break;
                // Same replace-or-add rule and centring as the dent case, using the hail icon and
                // hail entries.
                case PhotoEditMode.Hail:
                    if (e.Action == MotionEventActions.Up)
                    {
                        if (!AddMore)
                        {
                            if (history.Where(h => h.PhotoEditMode == PhotoEditMode.Hail).Any())
                            {
                                DrawingImageHistoryItem loc = history.Where(h => h.PhotoEditMode == PhotoEditMode.Hail).LastOrDefault();
                                if (loc != null)
                                {
                                    history.Remove(loc);
                                    RedrawBitmapsandPaths();
                                }
                            }
                        }

                        AddMore = false;

                        var leftSide = x - (hail.Width / 2f);
                        var topSide = y - (hail.Height / 2f);

                        mCanvas.DrawBitmap(hail, leftSide, topSide, cPaint);

                        history.Add(new DrawingImageHistoryItem() { PhotoEditMode = PhotoEditMode.Hail, Coordinates = new PointF(leftSide, topSide) });

                        mPath.Reset();
                        this.Invalidate();
                    }
                    break;
                // Same replace-or-add rule and centring as the dent case, using the scratch icon
                // and scratch entries.
                case PhotoEditMode.Scratch:
                    if (e.Action == MotionEventActions.Up)
                    {
                        if (!AddMore)
                        {
                            if (history.Where(h => h.PhotoEditMode == PhotoEditMode.Scratch).Any())
                            {
                                var loc = history.Where(h => h.PhotoEditMode == PhotoEditMode.Scratch).LastOrDefault();
                                if (loc != null)
                                {
                                    history.Remove(loc);
                                    RedrawBitmapsandPaths();
                                }
                            }
                        }

                        AddMore = false;

                        var leftSide = x - (scratch.Width / 2f);
                        var topSide = y - (scratch.Height / 2f);

                        mCanvas.DrawBitmap(scratch, leftSide, topSide, cPaint);

                        history.Add(new DrawingImageHistoryItem() { PhotoEditMode = PhotoEditMode.Scratch, Coordinates = new PointF(leftSide, topSide) });

                        mPath.Reset();
                        this.Invalidate();
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds mBitmap from the baseline: Clear restores it, every stroke in paths is painted,
        /// then the markers in history order, so later markers cover earlier ones. Scribble entries
        /// fall to the default case here, because their strokes already come from paths.
        /// </summary>
        private void RedrawBitmapsandPaths()
        {
            Clear();

            paths.ToList().ForEach(p => p.ForEach(bp => { mCanvas.DrawPath(bp, mPaint); }));

            foreach (var item in history)
            {
                switch (item.PhotoEditMode)
                {
                    case PhotoEditMode.Dent:                        
                        mCanvas.DrawBitmap(dent, item.Coordinates.X, item.Coordinates.Y, cPaint);
                        break;
                    case PhotoEditMode.Hail:
                        
                        mCanvas.DrawBitmap(hail, item.Coordinates.X, item.Coordinates.Y, cPaint);
                        break;
                    case PhotoEditMode.Scratch:
                        mCanvas.DrawBitmap(scratch, item.Coordinates.X, item.Coordinates.Y, cPaint);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Measure the view and its content to determine the measured width and the measured height.
        /// </summary>
        /// <param name="widthMeasureSpec">The width.</param>
        /// <param name="heightMeasureSpec">The height.</param>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // With the ratio enabled, the base measurement is replaced by one clamped to the
            // display size. Example, height dominant with ratio 1.0 on a 1080×1920 display: a
            // measured height of 1200 fits, but the width of 1200 is too wide, so the width
            // becomes 1080 and the height 1080.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            if (!aspectRatioEnabled)
            {
                return;
            }

            int measuredWidth, measuredHeight;

            // Context must be an Activity here, since the display size is read through its
            // WindowManager.
            Display display = ((Activity)Context).WindowManager.DefaultDisplay;
            Point size = new Point();
            display.GetSize(size);

            switch (dominantMeasurement)
            {
                case MEASUREMENT_WIDTH:
                    // keep the original width if it doesn't exceed the screen bounds
                    if (this.MeasuredWidth > size.X)
                    {
                        measuredWidth = size.X;
                    }
                    else
                    {
                        measuredWidth = this.MeasuredWidth;
                    }

                    measuredHeight = (int)(measuredWidth * this.aspectRatio);

                    // if the height exceeds the screen bounds, first bring the height back within the screen bounds
                    // then set the width to the correct width for that height
                    if (measuredHeight > size.Y)
                    {
                        measuredHeight = size.Y;
                        measuredWidth = (int)(measuredHeight / this.aspectRatio);
                    }
                    break;
                case MEASUREMENT_HEIGHT:
                    // keep the original height if it doesn't exceed the screen bounds
                    if (this.MeasuredHeight > size.Y)
                    {
                        measuredHeight = size.Y;
                    }
                    else
                    {
                        measuredHeight = this.MeasuredHeight;
                    }

                    measuredWidth = (int)(measuredHeight * this.aspectRatio);

                    // if the width exceeds the screen bounds, first bring the width back within the screen bounds
                    // then set the height to the correct height for that width
                    if (measuredWidth > size.X)
                    {
                        measuredWidth = size.X;
                        measuredHeight = (int)(measuredWidth / this.aspectRatio);
                    }
                    break;
                default:
                    // Reached only when dominantMeasurement holds something other than
                    // MEASUREMENT_WIDTH or MEASUREMENT_HEIGHT.
                    throw new Java.Lang.IllegalStateException("Unknown measurement with ID " + dominantMeasurement);
            }

            this.SetMeasuredDimension(measuredWidth, measuredHeight);
        }

        /// <summary>
        /// On explicit disposal, releases the paints, the path, the surface bitmap and the canvas,
        /// setting each field to null so a repeat call skips it. base.Dispose runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mPaint != null)
                {
                    mPaint.Dispose();
                    mPaint = null;
                }

                if (cPaint != null)
                {
                    cPaint.Dispose();
                    cPaint = null;
                }

                if (mBitmap != null)
                {
                    mBitmap.Dispose();
                    mBitmap = null;
                }

                if (mCanvas != null)
                {
                    mCanvas.Dispose();
                    mCanvas = null;
                }

                if (mPath != null)
                {
                    mPath.Dispose();
                    mPath = null;
                }

                if (mBitmapPaint != null)
                {
                    mBitmapPaint.Dispose();
                    mBitmapPaint = null;
                }
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// One undoable step. A Scribble entry carries a snapshot of paths in LinePaths, while Dent,
    /// Hail and Scratch entries carry the icon's top-left corner in Coordinates.
    /// </summary>
    class DrawingImageHistoryItem
    {
        public PhotoEditMode PhotoEditMode{get;set;}
        public PointF Coordinates { get; set; }
        public ReactiveList<List<Path>> LinePaths { get; set; }
    }
}
