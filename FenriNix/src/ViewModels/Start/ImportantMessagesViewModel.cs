/*
 * Holds the start page's list of important messages and opens the detail modal when one is
 * clicked. A click arrives as the MessagingCenter message "ImportantInfoClicked". The sender's
 * ToString() is used as the item GUID and pushed as the "newsGuid" parameter to the ImportantInfo
 * page.
 */
using Prism.Mvvm;
using Prism.Navigation;
using FenriNix.Services.Navigation;
using FenriNix.ViewModels.ImportantInfo;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace FenriNix.ViewModels.Start
{
    public class ImportantMessagesViewModel : BindableBase
    {
        private readonly ITalsarioNavigation _navigation;

        public ImportantMessagesViewModel(ITalsarioNavigation navigation)
        {
            _navigation = navigation;
            Items = new ObservableCollection<ImportantInfoItemViewModel>();

            MessagingCenter.Unsubscribe<object>(this, "ImportantInfoClicked");
            MessagingCenter.Subscribe<object>(this, "ImportantInfoClicked", (o) =>
            {
                HandleNewItemSelected(o.ToString());
            });
        }

        public void Clear()
        {
            Items.Clear();
        }

        /// <summary>
        /// Callers fill Items and then call this method. TotalHeight is computed and is not raised
        /// when the collection changes. For example, 4 items give 4 × 65 = 260.
        /// </summary>
        public void FinishedAddingItems()
        {
            RaisePropertyChanged(nameof(RowHeight));
            RaisePropertyChanged(nameof(TotalHeight));
        }

        public int RowHeight { get => 65; }
        public int TotalHeight { get => Items.Count * RowHeight; }
        public ObservableCollection<ImportantInfoItemViewModel> Items { get; }

        void HandleNewItemSelected(string itemGuid)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("newsGuid", itemGuid);
            _navigation.PushModalAsync(KnownPage.ImportantInfo, parameters);
        }
    }
}
