/*
 * Refresh loads crowd data per airport; GetCrowdLevelsFor returns one terminal's level, maximum
 * and last-update time as a tuple.
 */
using System;
using System.Threading.Tasks;

namespace FenriNix.Services
{
    public interface ICrowdLevelsService
    {
        Task Refresh(string airportIata);
        (int crowdLevel, int crowLevelMax, DateTime lastUpdated) GetCrowdLevelsFor(string airportIata, string terminal);
    }
}
