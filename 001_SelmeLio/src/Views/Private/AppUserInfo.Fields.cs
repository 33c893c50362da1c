/*
 * Builds this page from its XAML markup at runtime and stores each named element in a private
 * field, so the other parts of the partial class can use those controls directly. Warning 1591,
 * for missing XML comments, is turned off from here to the matching restore at the end.
 */
#pragma warning disable 1591

namespace SelmeLio.Views {
    
    
    public partial class AppUserInfo : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Each field below is assigned only in __InitComponentRuntime and is null until that
        /// method has run, so any code that uses these fields must run after it.
        /// </summary>
        private global::Xamarin.Forms.ToolbarItem ti;
        private global::Xamarin.Forms.Label topLab;
        private global::Xamarin.Forms.ImageButton tx;
        private global::SelmeLio.MyEntry nc;
        private global::Xamarin.Forms.Switch styleSwitch1;
        private global::SelmeLio.MyEntry jj;
        private global::Xamarin.Forms.Grid sz;
        private global::Xamarin.Forms.Label sjhm;
        private global::SelmeLio.MyEntry mm;
        private global::SelmeLio.MyEntry qrmm;
        private global::Xamarin.Forms.StackLayout zxs;
        private global::Xamarin.Forms.Grid zx;
        private global::Xamarin.Forms.Label tg;
        private global::Xamarin.Forms.Button dlb;
        
        /// <summary>
        /// Loads the markup first, then does one name lookup per field, pairing each field with the
        /// element whose x:Name is the same string.
        /// </summary>
        private void __InitComponentRuntime() {
            // This call builds the element tree and its name scope, and the FindByName lookups
            // below search that scope, so they must come after it.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SelmeLio.Views.AppUserInfo));
            // If an element's x:Name changes in the markup, its string here must change too, or
            // the field will not get that element.
            ti = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ToolbarItem>(this, "ti");
            topLab = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "topLab");
            tx = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ImageButton>(this, "tx");
            nc = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SelmeLio.MyEntry>(this, "nc");
            styleSwitch1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Switch>(this, "styleSwitch1");
            jj = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SelmeLio.MyEntry>(this, "jj");
            sz = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "sz");
            sjhm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "sjhm");
            mm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SelmeLio.MyEntry>(this, "mm");
            qrmm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SelmeLio.MyEntry>(this, "qrmm");
            zxs = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "zxs");
            zx = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "zx");
            tg = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "tg");
            dlb = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "dlb");
        }
    }
}

#pragma warning restore 1591
