/*
 * A table or list cell that shows one Button centred horizontally in a stack layout.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class ButtonCell : ViewCell
    {
        public ButtonCell()
        {
            ButtonControl = new Button();
            View = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Children = { ButtonControl }
            };
        }

        /// <summary>
        /// Set once in the constructor, so callers configure the same Button instance the layout
        /// holds.
        /// </summary>
        public Button ButtonControl { get; }
    }
}
