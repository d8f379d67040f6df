/*
 * Shows a single important-info entry, found by the "newsGuid" navigation parameter among the
 * items IImportantInfoService already holds, and closes the modal when nothing matches. The
 * open-link button sends the item's Link to the system browser. Web view navigations that do not
 * load a local file are cancelled and handed to the URL shim. The shim can be injected; otherwise
 * a UrlHandlingShim is created.
 */
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Pages;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using FenriNix.ViewModels.ImportantInfo;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenriNix.ViewModels.Start
{
    public class ImportantInfoPageViewModel : TalsarioBaseViewModel
    {
        private readonly IImportantInfoService _importantInfoService;
        private ImportantInfo.ImportantInfoItemViewModel _item;
        private IUrlHandlingShim _urlHandlingShim;

        public DelegateCommand OpenWebViewCommand { get; }

        public ImportantInfoPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IImportantInfoService importantInfoService, IUrlHandlingShim urlHandlingShim = null)
            : base(dispatcher, navigation)
        {
            _importantInfoService = importantInfoService;
            _urlHandlingShim = urlHandlingShim ?? new UrlHandlingShim();
            WebViewNavigatedCommand = new DelegateCommand(WebViewNavigated);
            WebViewNavigatingCommand = new DelegateCommand<object>(WebViewNavigating);
            OpenWebViewCommand = new DelegateCommand(OpenWebView);

        }

        public DelegateCommand WebViewNavigatedCommand { get; private set; }
        public DelegateCommand<object> WebViewNavigatingCommand { get; private set; }

        protected void OpenWebView()
        {
            // The Uri constructor throws for a link that is not a well-formed absolute URI.
            var uri = new Uri(Item.Link);

            Browser.OpenAsync(uri);
        }

        public ImportantInfoItemViewModel Item 
        {
            get => _item;
            set
            {
                SetProperty(ref _item, value);
                
            }  
        }

        /// <summary>
        /// This value is computed and raises no notification of its own, so OnNavigatedTo raises it
        /// explicitly once Item has been set.
        /// </summary>
        public bool ShowOpenLinkButton => !string.IsNullOrEmpty(Item?.Link);

        public override void OnAppearing()
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsBusy = true;
            var parameterNewsGuid = parameters.GetValue<string>("newsGuid");

            // Guid.Parse throws when the parameter is missing or is not a GUID string.
            // ImportantMessagesViewModel passes the clicked item's GUID text.
            var parameterNewsGuidAsGuid = Guid.Parse(parameterNewsGuid);
            Item = _importantInfoService.Items.FirstOrDefault(x => x.NewsGuid == parameterNewsGuidAsGuid);

            RaisePropertyChanged("ShowOpenLinkButton");
            // When no item matches, the modal is popped and Item stays null.
            if (Item == null)
                Navigation.PopModalAsync(true);

            IsBusy = false;
        }

        void WebViewNavigated()
        {
        }

        void WebViewNavigating(object e)
        {
            WebNavigatingEventArgs eventArgs = e as WebNavigatingEventArgs;

            if (eventArgs == null)
            {
                throw new ArgumentException("Expected value to be of type WebNavigatingEventArgs", nameof(e));
            }

            if (eventArgs.Url.Substring(0, 5) != "file:")
            {
                eventArgs.Cancel = true;
                LaunchBrowser(eventArgs.Url);
            }
        }

        async Task LaunchBrowser(string url)
        {
            await _urlHandlingShim.OpenUrlAsync(new Uri(url));
        }
    }
}
