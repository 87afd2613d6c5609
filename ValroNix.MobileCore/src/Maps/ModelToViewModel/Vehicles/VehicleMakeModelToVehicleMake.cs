/*
 * Copies a VehicleMakeModel's id and name onto a VehicleMake view model, new or existing. A null
 * source leaves an existing target unchanged.
 */
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles {
    public class VehicleMakeModelToVehicleMake : IMapToNew<VehicleMakeModel, VehicleMake>, IMapToExisting<VehicleMakeModel, VehicleMake> {

        #region IMapToNew implementation
        /// <summary>
        /// A null source still returns a new VehicleMake with its default values instead of null.
        /// </summary>
        public VehicleMake Map(VehicleMakeModel source) {
            var target = new VehicleMake();
            if(source != null) {
                Map(source, target);
            }
            return target;
        }

        #endregion

        #region IMapToExisting implementation
        public void Map(VehicleMakeModel source, VehicleMake target) {
            if(source == null) {
                return;
            }
            target.Id = source.Id;
            target.Name = source.Name;
        }
        #endregion
    }
}
