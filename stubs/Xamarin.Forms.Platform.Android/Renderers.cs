// Stand-in for the renderer base classes of Xamarin.Forms' Android platform. A renderer follows its
// element (OnElementChanged, OnElementPropertyChanged) and holds a native view of the element's kind;
// it copies nothing onto it and draws nothing.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using AButton = Android.Widget.Button;
using AListView = Android.Widget.ListView;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    interface IAttachable
    {
        void Attach();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public static class Platform
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>The renderer registered for the element's type, or null when there is none.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Internals.Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                // Forms' own platform gives an element with no registered renderer a
                // DefaultRenderer instead of null.
                return null;
            }
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
            Renderers.AddOrUpdate(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>The renderer made for the element, or null when it has none.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            Renderers.TryGetValue(element, out var renderer) ? renderer : null;
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color color) => color.IsDefault
            ? new AColor(0, 0, 0, 0)
            : new AColor((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
    }

    public class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IAttachable where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        void IAttachable.Attach() => OnAttachedToWindow();

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            // A control set earlier stays as a child here; Forms' ViewRenderer removes the old
            // control before adding the new one.
            AddView(control);
        }
    }

    /// <summary>A renderer whose native view is made with its context, when the element first comes.</summary>
    public abstract class NativeViewRenderer<TView, TNativeView> : ViewRenderer<TView, TNativeView> where TView : View where TNativeView : AView
    {
        protected NativeViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl((TNativeView)Activator.CreateInstance(typeof(TNativeView), Context));
            }
        }
    }

    public class ButtonRenderer : NativeViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : NativeViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : NativeViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }
    }

    public class SearchBarRenderer : NativeViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }
    }

    public class ListViewRenderer : NativeViewRenderer<ListView, AListView>
    {
        public ListViewRenderer(Context context) : base(context)
        {
        }
    }

    public class TableViewRenderer : NativeViewRenderer<TableView, AListView>
    {
        public TableViewRenderer(Context context) : base(context)
        {
        }
    }

    public class WebViewRenderer : NativeViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }
    }

    public class TabbedRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>Shows the carousel's pages in a ViewPager, its first child.</summary>
    public class CarouselPageRenderer : VisualElementRenderer<CarouselPage>
    {
        public CarouselPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CarouselPage> e)
        {
            base.OnElementChanged(e);
            if (ChildCount == 0 && e.NewElement != null)
            {
                AddView(new ViewPager(Context) { Adapter = new CarouselPageAdapter(e.NewElement) });
            }
        }

        class CarouselPageAdapter : PagerAdapter
        {
            readonly CarouselPage _page;

            public CarouselPageAdapter(CarouselPage page)
            {
                _page = page;
            }

            public override int Count => _page.Children.Count;

            public override bool IsViewFromObject(AView view, Java.Lang.Object @object) => view == @object;
        }
    }

    public class CellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context) => new LinearLayout(context);
    }

    /// <summary>A row of the cell's text over its detail.</summary>
    public class TextCellRenderer : CellRenderer
    {
        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            var cell = (TextCell)item;
            // A new row is made on each call, ignoring convertView, and it does not follow later
            // changes to Text or Detail; Forms' TextCellRenderer reuses the convert view and
            // updates it when the cell's properties change.
            var row = new LinearLayout(context);
            row.AddView(new TextView(context) { Text = cell.Text });
            row.AddView(new TextView(context) { Text = cell.Detail });
            return row;
        }
    }
}
