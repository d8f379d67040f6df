/*
 * Shows or hides the parking tab of this iOS shell depending on whether the current airport's
 * mobile settings carry a parking booking URL. It checks once at construction and again on every
 * "AirportChanged" message.
 */
using System.ComponentModel;
using FenriNix.Services;
using FenriNix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix
{
	[DesignTimeVisible(false)]
    public partial class MainPageIOS : Shell
    {
        /// <summary>
        /// Tracks whether ParkingItem is currently in TabBar.Items, so that repeated non-empty URLs
        /// do not insert it a second time.
        /// </summary>
        bool _parkingItemVisible = true;

        public MainPageIOS()
        {
            InitializeComponent();

            ServiceLocator.Instance.MessageCenter.Subscribe("AirportChanged", OnAirportChanged);

            OnAirportChanged();
        }

        void OnAirportChanged()
        {
            string bookingUrl = ViewModelLocator.Instance.CurrentAirportViewModel.MobileSettings?.ParkingBookingUrl;

            if(string.IsNullOrEmpty(bookingUrl))
            {
                _parkingItemVisible = false;
                TabBar.Items.Remove(ParkingItem);
            }
            else
            {
                if(!_parkingItemVisible)
                {
                    _parkingItemVisible = true;
                    // The tab is reinserted at index 2, the third position, rather than appended
                    // at the end.
                    TabBar.Items.Insert(2, ParkingItem);
                }
            }
        }            
    }
}
