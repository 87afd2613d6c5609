/*
 * Extends the search bar with four bindable properties: search key type, cancel-button visibility,
 * text color and a type-timer flag. Each static BindableProperty holds the registration and
 * default value, and each CLR property wraps GetValue/SetValue on it, so bindings, styles and code
 * all read and write the same stored value. Every property binds two-way by default.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class CustomSearchBar : SearchBar
    {
        /// <summary>
        /// Defaults to SearchKeyTypes.Search. Two-way mode lets a change made on the control flow
        /// back to a bound source.
        /// </summary>
        public static readonly BindableProperty SearchKeyTypeProperty = BindableProperty.Create(
            propertyName: nameof(SearchKeyType),
            defaultValue: SearchKeyTypes.Search,
            returnType: typeof(SearchKeyTypes),
            declaringType: typeof(CustomSearchBar),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true, so the cancel button setting starts enabled unless it is set or bound.
        /// </summary>
        public static readonly BindableProperty ShowsCancelButtonProperty = BindableProperty.Create(
            propertyName: nameof(ShowsCancelButton),
            defaultValue: true,
            returnType: typeof(bool),
            declaringType: typeof(CustomSearchBar),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Color.Default leaves the text color to the platform's normal look until a color is
        /// assigned.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            propertyName: nameof(TextColor),
            defaultValue: Color.Default,
            returnType: typeof(Color),
            declaringType: typeof(CustomSearchBar),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly BindableProperty TypeTimerEnabledProperty = BindableProperty.Create(
            propertyName: nameof(TypeTimerEnabled),
            defaultValue: false,
            returnType: typeof(bool),
            declaringType: typeof(CustomSearchBar),
            defaultBindingMode: BindingMode.TwoWay);

        public SearchKeyTypes SearchKeyType
        {
            // The cast is valid because the property was registered with returnType
            // SearchKeyTypes.
            get => (SearchKeyTypes)GetValue(SearchKeyTypeProperty);
            set => SetValue(SearchKeyTypeProperty, value);
        }

        public bool ShowsCancelButton
        {
            get => (bool)GetValue(ShowsCancelButtonProperty);
            set => SetValue(ShowsCancelButtonProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public bool TypeTimerEnabled
        {
            get => (bool)GetValue(TypeTimerEnabledProperty);
            set => SetValue(TypeTimerEnabledProperty, value);
        }
    }
}
