using FenriNix.Controls;
using FenriNix.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidPlattformService))]
[assembly: Dependency(typeof(LocationFetcher))]
[assembly: ExportRenderer(typeof(AppWebView), typeof(AppWebViewRenderer))]
