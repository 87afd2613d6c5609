// Stand-in for EightBot.BigBang.Droid's views and map helper, written from 002's callers. StateButton
// styles itself with the screen's StylizeButton* actions by its state (disabled, highlighted or normal)
// whenever that state or an action changes. SquareImageView is an image view as tall as it is wide.
// MapCalculations.ZoomLevel gives the map zoom that shows a circle of the given radius (metres).
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace EightBot.BigBang.Droid.Views
{
    public class StateButton : Button
    {
        bool _highlightedState;
        Action<StateButton> _normal, _highlighted, _disabled;

        public StateButton(Context context) : base(context)
        {
        }

        public StateButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool HighlightedState
        {
            get => _highlightedState;
            set
            {
                _highlightedState = value;
                Stylize();
                RaisePropertyChanged(nameof(HighlightedState));
            }
        }

        public Action<StateButton> StylizeButtonNormal
        {
            get => _normal;
            set
            {
                _normal = value;
                Stylize();
            }
        }

        public Action<StateButton> StylizeButtonHighlighted
        {
            get => _highlighted;
            set
            {
                _highlighted = value;
                Stylize();
            }
        }

        public Action<StateButton> StylizeButtonDisabled
        {
            get => _disabled;
            set
            {
                _disabled = value;
                Stylize();
            }
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                Stylize();
            }
        }

        void Stylize() => (!Enabled ? _disabled : _highlightedState ? _highlighted ?? _normal : _normal)?.Invoke(this);
    }

    public class SquareImageView : ImageView
    {
        public SquareImageView(Context context) : base(context)
        {
        }

        public SquareImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => base.OnMeasure(widthMeasureSpec, widthMeasureSpec);
    }
}

namespace EightBot.BigBang.Droid.Helpers
{
    public static class MapCalculations
    {
        /// <summary>Zoom 16 shows about a 500 m radius; each zoom level out doubles it.</summary>
        public static double ZoomLevel(double radius) => radius <= 0 ? 16 : 16 - Math.Log(radius / 500, 2);
    }
}
