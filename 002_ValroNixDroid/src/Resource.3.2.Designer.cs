#pragma warning disable 1591

namespace ValroNix.Droid {
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
  public partial class Resource {
    
    public partial class Color {
      
      static Color() {
        global::Android.Runtime.ResourceIdManager.UpdateIdValues();
      }
      
      private Color() {
      }
    }
  }
}
#pragma warning restore 1591
