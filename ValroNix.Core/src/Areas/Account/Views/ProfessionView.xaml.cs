/*
 * Shows the professions from a passed-in account view model, preselects the one matching the
 * model's current profession code, and on tap writes the chosen code and description back to that
 * model before popping the page. The model becomes the binding context, so anything else holding
 * the same instance sees the new values. Only the constructor taking a view model loads the list.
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
    public partial class ProfessionView : ContentPage
    {
        public AccountInformationViewModel ViewModel
        {
            get { return BindingContext as AccountInformationViewModel; }
            set { BindingContext = value; }
        }

        public ProfessionView()
        {
            InitializeComponent();
        }

        public ProfessionView(AccountInformationViewModel viewModel)
            : this()
        {
            ViewModel = viewModel;
            // Runs after InitializeComponent and after the binding context is set, because it uses
            // both the named controls and ViewModel.
            InitializeView();
        }

        private void InitializeView()
        {
            lblMessage.Text = "";

            List<Profession> professions = ViewModel.ProfessionSpecialtyInfo.GetProfessions();

            lstProfessions.ItemsSource = professions;

            if (professions.Count == 0)
            {
                lblMessage.Text = string.Format("There are no {0} available.", "Professions");
            }
            else
            {
                // Comparison is case-insensitive, and only the stored code is trimmed, with null
                // treated as empty. For example, a stored " rn " matches a code "RN". If nothing
                // matches, the selection is null and no scroll happens.
                lstProfessions.SelectedItem = professions.Where(
                        profession => string.Compare(profession.Code,
                                                     (ViewModel.ProfessionCode ?? "").Trim(),
                                                     StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();

                if (lstProfessions.SelectedItem != null)
                    lstProfessions.ScrollTo(lstProfessions.SelectedItem, ScrollToPosition.Start, false);
            }

            // An empty list hides the list view, and the label shows only when the no-professions
            // message was set.
            lstProfessions.IsVisible = (professions.Count > 0);
            lblMessage.IsVisible = (lblMessage.Text.Length > 0);
        }

        protected async void OnListItemTapped(object sender, EventArgs args)
        {
            if (lstProfessions.SelectedItem != null)
            {
                Profession selectedProfession = (Profession)lstProfessions.SelectedItem;

                ViewModel.ProfessionCode = selectedProfession.Code;
                // An entry with a null or empty code clears the description.
                ViewModel.ProfessionDescription = string.IsNullOrEmpty(selectedProfession.Code) ? "" : selectedProfession.Description;
                await Navigation.PopAsync();
            }
        }
    }
}
