#pragma warning disable 1591

namespace GARTEDOR.Mobile.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/OpenUrlWebView.xaml")]
    public partial class OpenUrlWebView : GARTEDOR.Mobile.Views.Controls.BaseContentPage {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private GARTEDOR.Mobile.Views.Controls.NavigationBar navigationBar;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ContentView webViewContainer;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(OpenUrlWebView));
            navigationBar = this.FindByName<GARTEDOR.Mobile.Views.Controls.NavigationBar>("navigationBar");
            webViewContainer = this.FindByName<global::Xamarin.Forms.ContentView>("webViewContainer");
        }
    }
}
