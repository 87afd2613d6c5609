/*
 * Shows one selectable contact as a cell in an estimate list. The constructor keeps the view model
 * and binds the name, company and contact type text and the checkbox state one way. It also
 * watches two values on the UI thread: ShowContactType hides or shows the type label, and each
 * change of email address runs the email check again. Every binding and subscription is added to
 * ControlBindings, so they end together.
 */
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.Estimates;
using System;
using ValroNix.MobileCore.ViewModels.Contacts;
using SelectableContact = ValroNix.MobileCore.ViewModels.Estimates.SelectableContact;
using System.Reactive;
using EightBot.BigBang.Extensions;
using Android.Content;

namespace ValroNix.Droid.AdapterViews.Estimates
{
	public class SelectableContactView : AdapterViewBase<SelectableContact>
	{
		#region Properties
		RelativeLayout estimate_SelectableContactListCell_Container { get; set; }
		TextView estimate_SelectableContactListCell_ContactName { get; set; }
		TextView estimate_SelectableContactListCell_ContactCompany { get; set; }
		CheckBox estimate_SelectableContactListCell_IsSelected { get; set; }
		TextView estimate_SelectableContactListCell_InvalidEmail { get; set; }
		TextView estimate_SelectableContactListCell_ContactType {get;set;}
		#endregion

		public SelectableContactView(SelectableContact viewModel, Context ctx, ViewGroup parent) 
			: base(ctx, Resource.Layout.Estimates_SelectableContactListCell, parent, false, true)
		{
			ViewModel = viewModel;

			this.OneWayBind(ViewModel, vm => vm.Contact.NameFormatted, c => c.estimate_SelectableContactListCell_ContactName.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.Contact.CompanyName, c => c.estimate_SelectableContactListCell_ContactCompany.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.ContactTypeFormatted, c => c.estimate_SelectableContactListCell_ContactType.Text)
				.DisposeWith(ControlBindings.Value);

			// Gone is used rather than Invisible, so a hidden type label takes no space in the
			// row.
			this.WhenAnyValue(x => x.ViewModel.ShowContactType)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(showContactType => estimate_SelectableContactListCell_ContactType.Visibility = showContactType ? ViewStates.Visible : ViewStates.Gone)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.IsSelected, c => c.estimate_SelectableContactListCell_IsSelected.Checked)
				.DisposeWith(ControlBindings.Value);
	
			//invalid email
			this.WhenAnyValue(x => x.ViewModel.Contact.EmailAddress)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(email =>
					{
						// The warning is hidden first, so a cell that needs no email never shows a
						// warning left over from an earlier pass.
						estimate_SelectableContactListCell_InvalidEmail.Visibility = ViewStates.Gone;

						// The check reads EmailRequired and EmailIsValid from the view model, not
						// the email value that was emitted. It runs again only when the contact's
						// email address changes.
						if(!ViewModel.EmailRequired)
						{
							//if we don't require email just skip the rest of the validation
							return;
						}

						estimate_SelectableContactListCell_Container.Focusable = estimate_SelectableContactListCell_Container.Enabled = estimate_SelectableContactListCell_Container.Clickable = !ViewModel.EmailIsValid;
						estimate_SelectableContactListCell_InvalidEmail.Visibility = ViewModel.EmailIsValid ? ViewStates.Gone : ViewStates.Visible;
						// Rows with an invalid email are dimmed to half opacity and valid ones
						// stay fully opaque. When email is not required, the early return leaves
						// the alpha and container flags as they were.
						estimate_SelectableContactListCell_Container.Alpha = ViewModel.EmailIsValid ? 1f : 0.5f;
					})
				.DisposeWith(ControlBindings.Value);
		}
	}
}
