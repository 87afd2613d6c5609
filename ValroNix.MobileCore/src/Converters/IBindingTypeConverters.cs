using ReactiveUI;
using Splat;
using System;
using System.Globalization;

namespace ValroNix.MobileCore.Converters
{
    /// <summary>
    /// A bi-directional converter that turns a text string into a double. With UI nullable values re-cast as 0.00 
    ///      or whatever number was added to a text string.
    /// usage: 
    /// <![CDATA[
    ///     Bind( 
    ///         ViewModel, 
    ///         vm => vm.PanelLaborLeft.PanelPrice.NumberIfNew, 
    ///         view => view.lblPanelLaborLeft.Text,
    ///         new ToNullableNumericConverter()
    /// ]]>
    /// </summary>
    public class ToNullableNumericConverter : IBindingTypeConverter, IEnableLogger
    {
        /// <summary>
        /// Claims a binding only when the target is a nullable double, whatever the source type.
        /// </summary>
        public int GetAffinityForObjects (Type fromType, Type toType)
        {
            if (toType != typeof (double?))
                return 0;

            return 1;
        }

        public bool TryConvert (object from, Type toType, object conversionHint, out object result)
        {
            try
            {
                var fromString = from.ToString();
                // Empty text becomes 0.0, not null, so a cleared field binds as zero.
                if (string.IsNullOrEmpty(fromString))
                {
                    result = 0.00;

                    return true;
                }

                // Parses with invariant culture and any number style, so "1,234.5" gives 1234.5
                // and a comma is never a decimal mark.
                if (double.TryParse(fromString, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out double number))
                {
                    double? resultNumber = number;
                    result = resultNumber;

                    return true;
                }
                
                // Unparseable text still reports success, with a null value.
                result = null;

                return true;
            } catch (Exception) {
                // Reached when the source is null, because the ToString call above throws.
                result = null;

                return false;
            }
        }
    }

    /// <summary>
    /// A bi-directional converter that turns a nullable double into a text string. Nulls are displayed as an empty string. And double turned into a string with no currency signs or delimiters. Is meant to present nullable doubles elegantly in a text field for user input. 
    /// <![CDATA[
    ///     Bind( 
    ///         ViewModel, 
    ///         vm => vm.PanelLaborLeft.PanelPrice.NumberIfNew, 
    ///         view => view.lblPanelLaborLeft.Text,
    ///         new NullableNumericToStringConverter()
    /// ]]>
    /// </summary>
    public class NullableNumericToStringConverter : IBindingTypeConverter, IEnableLogger
    {
        /// <summary>
        /// Claims a binding only when the target is a string.
        /// </summary>
        public int GetAffinityForObjects (Type fromType, Type toType)
        {
            if (toType != typeof (string))
                return 0;

            return 1;
        }

        public bool TryConvert (object from, Type toType, object conversionHint, out object result)
        {
            if (from == null)
            {
                result = string.Empty;

                return true;
            }

            // Parses with the current culture, so the text from ToString must match its number
            // format; other text is not converted.
            if (!double.TryParse (@from.ToString (), NumberStyles.Any, CultureInfo.CurrentCulture, out double asNumeric))
            {
                result = null;

                return false;
            }
            // Zero shows as an empty field, the reverse of the converter above turning empty text
            // into 0.
            if (asNumeric == 0)
            {
                result = string.Empty;

                return true;
            }

            result = asNumeric.ToString ();

            return true;
        }
    }

}
