/*
 * Copies an Insurance view model onto an InsuranceModel, creating one when asked, and converts the
 * loss date on the way. A null source gives a default model.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Estimates
{
    using MobileCore.ViewModels.Estimates;
    using Models;
    using System;

    public class InsuranceToInsuranceModel : IMapToNew<Insurance, InsuranceModel>, IMapToExisting<Insurance, InsuranceModel>
    {
        public InsuranceModel Map(Insurance source)
        {
            var target = new InsuranceModel();
            if(source != null)
                Map(source, target);
            return target;
        }

        public void Map(Insurance source, InsuranceModel target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.ClaimNumber = source.ClaimNumber;
            // A null DateOfLoss stays null; otherwise the DateTime part of the offset value is
            // taken, keeping the clock time and dropping the offset.
            target.DateOfLoss = source.DateOfLoss?.DateTime;        
            target.Deductable = source.Deductable;
            target.InsuranceAgent = source.InsuranceAgent;
            target.InsuranceCompany = source.InsuranceCompany;
            // InsurancePrePaid and SelectedTypeOfLossField feed differently named target fields.
            target.InsurancePrePaidAmount = source.InsurancePrePaid;
            target.PolicyNumber = source.PolicyNumber;
            target.TypeOfLoss = source.SelectedTypeOfLossField;
        }
    }
}
