// Stand-in for ZXing.Net.Mobile's scanner: Scan opens a scan screen on the phone (an activity with a text
// field, a choice of the formats asked for, the first checked, and a Scan button) where the user types
// the code they scan and picks its kind; the task ends with a ZXing result holding that text and format,
// or with null when the user goes back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class MobileBarcodeScanningOptions
    {
        public bool? TryHarder { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; }

        public bool? AutoRotate { get; set; }

        /// <summary>Picks the camera resolution among those the camera offers.</summary>
        public Func<List<CameraResolution>, CameraResolution> CameraResolutionSelector { get; set; }
    }

    public class MobileBarcodeScannerCustom
    {
        public Task<Result> Scan(Context context, MobileBarcodeScanningOptions options)
        {
            var scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            ScanActivity.Waiting = (scan, options ?? new MobileBarcodeScanningOptions());
            context.StartActivity(new Intent(context, typeof(ScanActivity)));
            return scan.Task;
        }
    }

    /// <summary>The scan screen.</summary>
    public class ScanActivity : Activity
    {
        internal static (TaskCompletionSource<Result> Scan, MobileBarcodeScanningOptions Options) Waiting;

        TaskCompletionSource<Result> _scan;
        EditText _code;
        RadioGroup _formats;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var (scan, options) = Waiting;
            _scan = scan;
            Waiting = default;
            Title = "Scan";
            var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            _code = new EditText(this) { Hint = "Barcode" };
            layout.AddView(_code);
            _formats = new RadioGroup(this);
            var formats = options?.PossibleFormats?.Distinct().ToList() ?? new List<BarcodeFormat>();
            if (formats.Count == 0)
            {
                formats.Add(BarcodeFormat.QR_CODE);
            }
            foreach (var format in formats)
            {
                _formats.AddView(new RadioButton(this) { Id = (int)format, Text = format.ToString() });
            }
            _formats.Check((int)formats[0]);
            layout.AddView(_formats);
            var button = new Button(this) { Text = "Scan" };
            button.Click += (sender, e) => Scanned(_code.Text);
            layout.AddView(button);
            SetContentView(layout);
        }

        /// <summary>Nothing typed: the scanner keeps looking.</summary>
        void Scanned(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            var format = (BarcodeFormat)_formats.CheckedRadioButtonId;
            _scan?.TrySetResult(new Result(text.Trim(), Encoding.UTF8.GetBytes(text.Trim()), new ResultPoint[0], format));
            Finish();
        }

        public override void OnBackPressed()
        {
            _scan?.TrySetResult(null);
            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            _scan?.TrySetResult(null);
            base.OnDestroy();
        }
    }
}
