/*
 * Renders the Forms DraggableListView with a native Controls.DraggableListView and rebuilds its
 * adapter whenever ItemsSource changes. OnElementChanged creates and initializes the native list,
 * then UpdateUI reads the items, builds a DraggableListAdapter with the element's MainText and
 * DetailText, and wires the adapter's reorder and delete callbacks back to the element. Whether
 * rows can be deleted, and the confirmation title, come from the element's settings.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ValroNix.Core.Controls;
using ValroNix.Droid.Adapters;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.DraggableListView), typeof(ValroNix.Droid.CustomRenderers.DraggableListViewRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class DraggableListViewRenderer : ViewRenderer<DraggableListView, Controls.DraggableListView>
    {
        public DraggableListViewRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<DraggableListView> e)
        {
            base.OnElementChanged(e);

            // The native list is built only when there was no earlier element, so a swapped
            // element reuses the existing control.
            if (e.OldElement == null)
            {
                var listControl = new Controls.DraggableListView(base.Context);
                listControl.Initialize();
                SetNativeControl(listControl);
            }

            UpdateUI(base.Element, base.Control);
        }

        protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged (sender, e);

            if (e.PropertyName == Xamarin.Forms.ItemsView<Xamarin.Forms.Cell>.ItemsSourceProperty.PropertyName)
            {
                UpdateUI (base.Element, base.Control);
            }
        }

        private void UpdateUI(DraggableListView xamarinControlView, Controls.DraggableListView listControl)
        {
            if (xamarinControlView != null && listControl != null)
            {
                // Only an IList source is used; null or any other enumerable gives a null adapter,
                // so the list shows nothing.
                var items = ((Xamarin.Forms.ItemsView<Xamarin.Forms.Cell>)xamarinControlView).ItemsSource as System.Collections.IList;

                if (items == null)
                { 
                    listControl.Adapter = null;
                    return;
                }
                else
                { 
                    // A fresh adapter is built on every call, so a new ItemsSource replaces the
                    // previous adapter entirely.
                    var listAdapter = new DraggableListAdapter((this.Context as Android.App.Activity), 
                        items, 
                        xamarinControlView.MainText, 
                        xamarinControlView.DetailText);

                    // Reordering in the native list is reported to the element through
                    // SaveListOrder, and row removals through DeleteRow.
                    listAdapter.SaveListOrder = list => xamarinControlView.SaveListOrder(list);
                    listAdapter.DeleteRow = xamarinControlView.DeleteRow;
                    // Delete editing is enabled only when RowEditingStyle is Delete.
                    listControl.DeleteEnabled = xamarinControlView.RowEditingStyle == DraggableListView.RowEditingStyles.Delete;
                    listControl.TitleForDeleteConfirmation = xamarinControlView.TitleForDelete; 
                    listControl.Adapter = listAdapter;
                } 
            }
        }
    }
}
