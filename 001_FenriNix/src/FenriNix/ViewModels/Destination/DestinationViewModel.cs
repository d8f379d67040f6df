using Prism.Commands;
using FenriNix.Business.FlightManager;
using FenriNix.DataStore.EntityAccess;
using FenriNix.DataStore.Model.Destinations;
using FenriNix.Extensions;
using FenriNix.Globalization;

namespace FenriNix.ViewModels.Destination
{
    public class DestinationViewModel
    {
        public DestinationViewModel()
        {
        }
    }
}
