/*
 * Launcher activity that shows the splash theme and starts MainActivity each time it resumes.
 * Because of NoHistory, it is dropped from the back stack once it leaves the screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace FenriNix.Droid
{
    [Activity(Label = "Talsario", Icon = "@drawable/talsario_icon_flake", Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();

            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));            
        }
    }
}
