/*
 * Lists the specialties for the profession code currently held by a passed-in account view model,
 * preselects the one matching its specialty code, and on tap stores the chosen code and
 * description in that model and pops the page. Because the list is filtered by ProfessionCode,
 * that code must be set before this page is built. The parameterless constructor loads nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValroNix.Api.ServiceContract.Portable.Admin.Info;

using ValroNix.Core.Areas.Account.ViewModels;

namespace ValroNix.Core.Areas.Account.Views
{
    public partial class SpecialtyView : ContentPage
    {
        public SpecialtyView()
        {
            InitializeComponent();
        }

        public SpecialtyView(AccountInformationViewModel viewModel)
            : this()
        {
            ViewModel = viewModel;
            InitializeView();
        }

        public AccountInformationViewModel ViewModel
        {
            get { return BindingContext as AccountInformationViewModel; }
            set { BindingContext = value; }
        }

        private void InitializeView()
        {
            lblMessage.Text = "";

            // The list is fetched once at construction, so a later change to ProfessionCode does
            // not refresh it.
            List<Specialty> specialties = ViewModel.ProfessionSpecialtyInfo.GetSpecialtiesForProfession(ViewModel.ProfessionCode);

            lstSpecialties.ItemsSource = specialties;

            if (specialties.Count == 0)
            {
                lblMessage.Text = string.Format("There are no {0} available.", "Specialties");
            }
            else
            {
                // Matching ignores case and trims only the stored specialty code, with null
                // treated as empty. When nothing matches, the selection stays null and the list is
                // not scrolled.
                lstSpecialties.SelectedItem = specialties.Where(
                        specialty => string.Compare(specialty.Code,
                                                    (ViewModel.SpecialtyCode ?? "").Trim(),
                                                    StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();

                if (lstSpecialties.SelectedItem != null)
                    lstSpecialties.ScrollTo(lstSpecialties.SelectedItem, ScrollToPosition.Start, false);
            }

            // The list is hidden when empty, and the label is visible only if the no-specialties
            // message was written above.
            lstSpecialties.IsVisible = (specialties.Count > 0);
            lblMessage.IsVisible = (lblMessage.Text.Length > 0);
        }

        protected async void OnListItemTapped(object sender, EventArgs args)
        {
            if (lstSpecialties.SelectedItem != null)
            {
                Specialty selectedSpecialty = (Specialty)lstSpecialties.SelectedItem;

                ViewModel.SpecialtyCode = selectedSpecialty.Code;
                // An entry whose code is null or empty stores an empty description instead of its
                // own.
                ViewModel.SpecialtyDescription = string.IsNullOrEmpty(selectedSpecialty.Code) ? "" : selectedSpecialty.Description;
                await Navigation.PopAsync();
            }
        }
    }
}
