/*
 * Copies an insurance model onto an Insurance view model, as a new instance or over an existing
 * one. A null source gives a blank view model, or leaves an existing target as it was.
 */
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Estimates
{
    public class InsuranceModelToInsurance : IMapToNew<InsuranceModel, Insurance>,
        IMapToExisting<InsuranceModel, Insurance>
    {
        public Insurance Map(InsuranceModel source)
        {
            var entity = new Insurance();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(InsuranceModel source, Insurance target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.ClaimNumber = source.ClaimNumber;
            target.DateOfLoss = source.DateOfLoss;
            target.Deductable = source.Deductable;
            target.InsuranceAgent = source.InsuranceAgent;
            target.InsuranceCompany = source.InsuranceCompany;
            // The pre-paid amount is stored under the shorter name InsurancePrePaid.
            target.InsurancePrePaid = source.InsurancePrePaidAmount;
            target.PolicyNumber = source.PolicyNumber;
            // Each call sets a new TypeOfLoss holding only the name string, even when that name is
            // null.
            target.SelectedTypeOfLoss = new TypeOfLoss
            {
                Name = source.TypeOfLoss
            };
        }
    }
}
