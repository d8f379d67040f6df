/*
 * Extends WebView with a bindable LoadedCommand property of type DelegateCommand. Its default is
 * null and it has no change callback. Nothing in this class runs the command, so whatever code
 * reads the property decides when it fires.
 */
using Prism.Commands;
using Xamarin.Forms;

namespace FenriNix.Controls
{
    public class AppWebView : WebView
    {
        public static readonly BindableProperty LoadedCommandProperty = BindableProperty.Create(
                propertyName: nameof(LoadedCommand),
                returnType: typeof(DelegateCommand),
                declaringType: typeof(AppWebView),
                defaultValue: default(DelegateCommand),
                propertyChanged: null);

        public DelegateCommand LoadedCommand {
            get {
                return (DelegateCommand)GetValue(LoadedCommandProperty);
            }
            set {
                SetValue(LoadedCommandProperty, value);
            }
        }
    }
}
