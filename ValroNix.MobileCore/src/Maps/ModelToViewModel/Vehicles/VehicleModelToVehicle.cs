/*
 * Copies a stored VehicleModel onto a Vehicle view model, new or existing. Here the using alias
 * makes VehicleModel mean the ValroNix.Models class, the reverse of
 * VehicleModelModelToVehicleModel.
 */
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using VehicleModel = ValroNix.Models.VehicleModel;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles {
    public class VehicleModelToVehicle : IMapToNew<VehicleModel, Vehicle>, IMapToExisting<VehicleModel, Vehicle> {
        #region IMapToNew implementation
        public Vehicle Map(VehicleModel source) {
            var target = new Vehicle();
            if(source != null) {
                Map(source, target);
            }
            return target;
        }

        #endregion

        #region IMapToExisting implementation
        public void Map(VehicleModel source, Vehicle target) {
            if(source == null) {
                return;
            }
            // Id becomes VehicleId and VIN becomes Vin.
            target.VehicleId = source.Id;
            target.Vin = source.VIN;
            target.Year = source.Year;
            target.Make = source.Make;
            target.Model = source.Model;
            target.Color = source.Color;
            target.VehicleTypeId = source.VehicleTypeId;
            // The vehicle type travels twice: its id in VehicleTypeId and its display name in
            // VehicleTypeField.
            target.VehicleTypeField = source.VehicleTypeName;
            target.Plate = source.Plate;
            target.Stock = source.Stock;
            target.JobNumber = source.JobNumber;
            target.State = source.State;
            target.Mileage = source.Mileage;
        }
        #endregion
    }
}
