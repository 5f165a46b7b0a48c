/*
 * Fills in the app-specific pieces the shared base activity asks for through overrides: a new
 * Forms application, this project's generated resource types, and the tab bar and toolbar layouts.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace Member.Frame.Android
{
    [Activity]
    public class MainActivity : Member.Base.Android.MainActivity
    {

        protected override void InitializeApp()
        {
            FormsApplication = new Application();
        }

        protected override void SetupResourceClasses()
        {
            ResourceManager.DrawableClass = typeof(Resource.Drawable);
            ResourceManager.ResourceClass = typeof(Resource);
        }

        protected override void OnCreate(Bundle bundle)
        {
            // These are assigned before base.OnCreate, since Xamarin.Forms reads these static
            // layout ids while setting up the activity.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);
        }
    }
}
