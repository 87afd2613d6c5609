/*
 * Copies a VehicleModelModel's id, make id, name and year onto the view-model VehicleModel, new or
 * existing. The using alias makes VehicleModel mean the view-model class here, not the
 * ValroNix.Models type of the same name.
 */
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using VehicleModel = ValroNix.MobileCore.ViewModels.Vehicles.VehicleModel;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles {
    public class VehicleModelModelToVehicleModel : IMapToNew<VehicleModelModel, VehicleModel>, IMapToExisting<VehicleModelModel, VehicleModel> {

        #region IMapToNew implementation
        /// <summary>
        /// A null source returns a new VehicleModel with default values.
        /// </summary>
        public VehicleModel Map(VehicleModelModel source) {
            var target = new VehicleModel();
            if(source != null) {
                Map(source, target);
            }
            return target;
        }

        #endregion

        #region IMapToExisting implementation
        public void Map(VehicleModelModel source, VehicleModel target) {
            if(source == null) {
                return;
            }
            target.Id = source.Id;
            target.VehicleMakeId = source.VehicleMakeId;
            target.Name = source.Name;
            target.Year = source.Year;
        }

        #endregion
    }
}
