/*
 * Wraps mapper classes in extension methods, so code turns a model into a view model by calling
 * ToViewModel on it, and a view model into a model by calling ToModel. Each single-object call
 * builds a new mapper for that one call.
 */
using System.Collections.Generic;
using System.Linq;
using ValroNix.MobileCore.Maps.ModelToViewModel.Contacts;
using ValroNix.MobileCore.Maps.ModelToViewModel.Techs;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.Models;
using VehicleModel = ValroNix.MobileCore.ViewModels.Vehicles.VehicleModel;

namespace ValroNix.MobileCore.Maps.ModelToViewModel
{
    /// <summary>
    /// The models' mappers to view models, called on the model.
    /// </summary>
    public static class ModelToViewModelExtensions
    {
        public static Contact ToViewModel(this ContactModel model) => model.MapTo(new ContactModelToContact());

        public static TechAssignment ToViewModel(this TechAssignmentModel model) => model.MapTo(new TechAssignmentModelToTechAssignment());

        public static TechCommission ToViewModel(this TechCommissionModel model) => model.MapTo(new TechCommissionModelToTechCommission());

        /// <summary>
        /// Select runs lazily, so nothing is mapped until the result is enumerated, and every
        /// enumeration maps the items again. One mapper instance, created when this method is
        /// called, serves every item.
        /// </summary>
        public static IEnumerable<VehicleModel> ToViewModels(this IEnumerable<VehicleModelModel> models) => models.Select(new VehicleModelModelToVehicleModel().Map);
    }
}

namespace ValroNix.MobileCore.Maps.ViewModelToModel.Contacts
{
    /// <summary>
    /// The view models' mappers to models, called on the view model.
    /// </summary>
    public static class ViewModelToModelExtensions
    {
        /// <summary>
        /// This lives in a different namespace from the model-to-view-model extensions, so callers
        /// need this namespace imported to see ToModel.
        /// </summary>
        public static ContactModel ToModel(this Contact viewModel) => viewModel.MapTo(new ContactToContactModel());
    }
}
