/*
 * Extends Entry with one bindable boolean, TypeTimerEnabled, which is off by default.
 */
namespace ValroNix.Core.Controls
{
    using Xamarin.Forms;

    public class EntryWithKeyboard : Entry 
    {
        #region --- Properties ---

        /// <summary>
        /// The binding mode is one-way, so setting this on the control does not push the value back
        /// to its binding source.
        /// </summary>
        public static readonly BindableProperty TypeTimerEnabledProperty = BindableProperty.Create("TypeTimerEnabled", typeof(bool), typeof(EntryWithKeyboard), false, BindingMode.OneWay);
        public bool TypeTimerEnabled
        {
            get { return (bool)GetValue(TypeTimerEnabledProperty); }
            set { SetValue(TypeTimerEnabledProperty, value); }
        }

	    #endregion --- Properties ---
    }
}
