/*
 * Binding converter that inverts a bool. It claims affinity 100 only for bool-to-bool bindings and
 * 0 otherwise, and TryConvert casts its input to bool and always reports success.
 */
using System;
using ReactiveUI;
using Splat;

namespace ValroNix.MobileCore.Helpers.Converters
{
    public class NotConverter : IBindingTypeConverter, IEnableLogger
    {
        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            if (fromType == typeof(bool) && toType == typeof(bool))
                return 100;
            return 0;
        }

        public bool TryConvert(object @from, Type toType, object conversionHint, out object result)
        {
            var source = (bool)from;
            result = !source;

            return true;
        }
    }
}
