using System;
using System.Threading.Tasks;

namespace FenriNix.Services
{
    public interface ICrowdLevelsService
    {
        Task Refresh(string airportIata);
        (int, int, DateTime) GetCrowdLevelsFor(string airportIata, string terminal);
    }
}
