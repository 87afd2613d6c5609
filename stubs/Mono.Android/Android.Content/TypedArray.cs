// Stand-in for Android.Content.Res.TypedArray: an array of resource ids read from the app's resources.
namespace Android.Content.Res
{
    public class TypedArray : Java.Lang.Object
    {
        readonly int[] _resourceIds;

        internal TypedArray(int[] resourceIds)
        {
            _resourceIds = resourceIds;
        }

        /// <summary>The id at index; defValue where there is none.</summary>
        public int GetResourceId(int index, int defValue) =>
            index >= 0 && index < _resourceIds.Length && _resourceIds[index] != 0 ? _resourceIds[index] : defValue;
    }
}
