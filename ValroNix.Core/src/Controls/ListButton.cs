/*
 * Button with two extra bindable string properties, CurrentText and ImageName, each defaulting to
 * an empty string.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class ListButton : Button
    {

        public ListButton() : base() { }

        /// <summary>
        /// The string passed as propertyName must match the CLR property name for bindings and
        /// styles to resolve it.
        /// </summary>
        public static readonly BindableProperty CurrentTextProperty = BindableProperty.Create(
      propertyName: "CurrentText",
      returnType: typeof(string),
      declaringType: typeof(ListButton),
      defaultValue: "");

        /// <summary>
        /// The value is stored through the bindable-property system, so bindings and change
        /// notifications work without a backing field.
        /// </summary>
        public string CurrentText
        {
            get { return (string)GetValue(CurrentTextProperty); }
            set { SetValue(CurrentTextProperty, value); }
        }

        public static readonly BindableProperty ImageNameProperty = BindableProperty.Create(
      propertyName: "ImageName",
      returnType: typeof(string),
      declaringType: typeof(ListButton),
      defaultValue: "");

        public string ImageName
        {
            get { return (string)GetValue(ImageNameProperty); }
            set { SetValue(ImageNameProperty, value); }
        }

    }
}
