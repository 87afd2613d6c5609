/*
 * A ListView that carries bindable settings for row editing and row text, and two callback slots
 * for list reordering and row deletion. The settings are stored through static BindableProperty
 * fields, so XAML and bindings can set them. The callbacks are plain properties that the owner
 * assigns. The class itself never invokes them.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class DraggableListView : ListView
    {
        /// <summary>
        /// Defaults to RowEditingStyles.None. MainText and DetailText default to empty strings, and
        /// TitleForDelete defaults to "Delete", so each has a value even when it is never set.
        /// </summary>
        public static readonly BindableProperty RowEditingStyleProperty = BindableProperty.Create(nameof(RowEditingStyle), typeof(RowEditingStyles), typeof(DraggableListView), RowEditingStyles.None, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty MainTextProperty = BindableProperty.Create(nameof(MainText), typeof(string), typeof(DraggableListView), string.Empty, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty DetailTextProperty = BindableProperty.Create(nameof(DetailText), typeof(string), typeof(DraggableListView), string.Empty, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty TitleForDeleteProperty = BindableProperty.Create(nameof(TitleForDelete), typeof(string), typeof(DraggableListView), "Delete", BindingMode.OneWay, null, null, null, null);

        /// <summary>
        /// None, Delete and Insert are the only editing styles a row can be given through
        /// RowEditingStyle.
        /// </summary>
        public enum RowEditingStyles
        {
            None,
            Delete,
            Insert
        }

        public RowEditingStyles RowEditingStyle
        {
            get { return (RowEditingStyles)GetValue(RowEditingStyleProperty); }
            set { SetValue(RowEditingStyleProperty, value); }
        }

        public string MainText
        {
            get { return (string)GetValue(MainTextProperty); }
            set { SetValue(MainTextProperty, value); }
        }

        public string DetailText
        {
            get { return (string)GetValue(DetailTextProperty); }
            set { SetValue(DetailTextProperty, value); }
        }

        public string TitleForDelete
        {
            get { return (string)GetValue(TitleForDeleteProperty); }
            set { SetValue(TitleForDeleteProperty, value); }
        }

        /// <summary>
        /// Null until assigned. It takes the list as an IList, so any item collection can be
        /// passed.
        /// </summary>
        public Action<IList> SaveListOrder { get; set; }

        /// <summary>
        /// Null until assigned. It takes an int and the row's object, so the receiver gets both a
        /// position and an item.
        /// </summary>
        public Action<int, Object> DeleteRow { get; set; }
    }
}
