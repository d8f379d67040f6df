/*
 * Shows a web page whose address comes in the "url" navigation parameter. IsBusy stays raised from
 * the moment a new address is set until the view runs WebViewNavigatedCommand.
 */
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Services;

namespace FenriNix.ViewModels.WebViews
{
    public class ViewWebContentPageViewModel : TalsarioBaseViewModel, INavigationAware
    {
        bool _hasLoadedData;
        string _url;

        public ViewWebContentPageViewModel(IUIDispatcher dispatcher, FenriNix.Services.Navigation.ITalsarioNavigation navigation)
            : base(dispatcher, navigation)
        {
            WebViewNavigatedCommand = new DelegateCommand(WebViewNavigated);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var url = parameters.GetValue<string>("url");

            // Coming back to the same url after a finished load leaves the page as it is, and
            // IsBusy is not raised again.
            if (_hasLoadedData && url == _url)
                return;

            IsBusy = true;
            Url = url;
        }

        public DelegateCommand WebViewNavigatedCommand { get; }

        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }

        void WebViewNavigated()
        {
            _hasLoadedData = true;
            IsBusy = false;
        }
    }
}
