/*
 * Shows one Note as a list cell. The constructor inflates the appointment note cell layout and
 * keeps the note. It then binds the note's formatted header and value one way to the two text
 * views, and each binding is tied to ControlBindings.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Appointments
{
	public class NoteView : AdapterViewBase<Note>
	{
		#region Properties
		TextView note_header { get; set; }
		TextView note_value {get;set;}
		#endregion

		public NoteView(Note viewModel, Context ctx, ViewGroup parent) 
			: base(ctx, Resource.Layout.Appointments_NoteListCell, parent, false, true)
		{
			// ViewModel is set before the bindings, so they start from this note.
			ViewModel = viewModel;

			this.OneWayBind(ViewModel, vm => vm.HeaderFormatted, c => c.note_header.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.ValueFormatted, c => c.note_value.Text)
				.DisposeWith(ControlBindings.Value);
		}
	}
}
