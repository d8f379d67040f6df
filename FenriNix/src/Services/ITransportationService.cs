/*
 * Loads transport details for a transporter between two stations, given whether the user is at the
 * airport and a longitude and latitude.
 */
using System.Threading.Tasks;
using FenriNix.ViewModels.Transportation;

namespace FenriNix.Services
{
	public interface ITransportationService
    {
		Task<TransportationItemViewModel> LoadTransportation(
            string transporterId, 
            bool isAtAirport, 
            string fromStationId, 
            string toStationId, 
            double longitude, 
            double latitude);
	}
}
