#pragma warning disable 1591

namespace ValroNix.Droid {
    
    
    public partial class Resource {
        public partial class Styleable {
            
            private Styleable() {
            }
        }
        
        public class Xml {
            
            // aapt resource value: 0x7f120000
            public const int image_share_filepaths = 2131886080;
            
            // aapt resource value: 0x7f120001
            public const int xamarin_essentials_fileprovider_file_paths = 2131886081;
            static Xml() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
