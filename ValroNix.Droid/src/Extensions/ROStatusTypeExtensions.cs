/*
 * Maps a nullable RO status to the drawable for its step: Pending gives step1, Committed step2,
 * Fin_Rev_Pending step3 and Finalized step4. Null or any other value returns the platform's
 * transparent colour resource id.
 */
using ValroNix.Models;

namespace ValroNix.Droid.Extensions
{
    public static class ROStatusTypeExtensions
    {
        public static int GetImageResource(this ROStatusType? roStatus)
        {
            if (roStatus == null)
                return Android.Resource.Color.Transparent;

            switch (roStatus.Value)
            {
                case ROStatusType.Pending:
                    return Resource.Drawable.step1;
                case ROStatusType.Committed:
                    return Resource.Drawable.step2;
                case ROStatusType.Fin_Rev_Pending:
                    return Resource.Drawable.step3;
                case ROStatusType.Finalized:
                    return Resource.Drawable.step4;
                default:
                    return Android.Resource.Color.Transparent;
            }
        }
    }
}
