/*
 * Treats two SelectableContact items as equal when their Contact has the same ContactId, and
 * hashes that id to match; both Contact values must be non-null.
 */
using System.Collections.Generic;
using ValroNix.MobileCore.ViewModels.Estimates;

namespace ValroNix.MobileCore.Helpers
{
    public class SelectableContactComparer : IEqualityComparer<SelectableContact>
    {
        public bool Equals(SelectableContact x, SelectableContact y)
        {
            return x.Contact.ContactId == y.Contact.ContactId;
        }

        public int GetHashCode(SelectableContact myModel)
        {
            return myModel.Contact.ContactId.GetHashCode();
        }

    }
}
