/*
 * Loads shops, restaurants and services from the API and keeps the last loaded list for each type.
 * Lookups by id and cached list loads read those per-type lists. A fresh load through the API
 * replaces the list for its type whenever it returns at least one item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenriNix.ViewModels;
using FenriNix.ViewModels.SalesPoints;
using FenriNix.WebApi;
using FenriNix.WebApi.Models;

namespace FenriNix.Services
{
    public class SalesPointsService : ISalesPointsService
    {
        #region Private Fields
        private readonly ITalsarioApi _api;
        /// <summary>
        /// Holds one list per type, created in the constructor. The lists are cleared and refilled
        /// in place but never replaced.
        /// </summary>
        private readonly Dictionary<SalesPointType, List<SalesPoint>> _salesPoints;
        #endregion

        #region Properties

        private string LoadedAirportIcao { get; set; }

        #endregion

        #region Constructor
        public SalesPointsService(ITalsarioApi api)
        {
            if (api is null)
                throw new ArgumentNullException(nameof(api));

            _api = api;
            _salesPoints = new Dictionary<SalesPointType, List<SalesPoint>>();
            _salesPoints[SalesPointType.Shop] = new List<SalesPoint>();
            _salesPoints[SalesPointType.Restaurant] = new List<SalesPoint>();
            _salesPoints[SalesPointType.Service] = new List<SalesPoint>();
        }
        #endregion

        #region ISalesPointService methods
        // Gets a single stored sales point if that one has already been loaded
        public SalesPointItemViewModel GetSalesPoint(SalesPointType type, int salesPointId)
        {
            // Searches only what is already cached for the type. The dictionary indexer throws
            // KeyNotFoundException for any type other than the three seeded in the constructor.
            var point = _salesPoints[type]?.Where(x => x.Id == salesPointId).FirstOrDefault();
            if (point is null)
                return null;
            return new SalesPointItemViewModel(point);
        }

        // Loads the sale point in question (used by singlesale point view)
        public async Task<SalesPointItemViewModel> LoadSingleSalesPoints(SalesPointType salesPointType, bool useCache)
        {
            var salesPoints = await LoadSalesPoints(salesPointType, useCache);
            // Returns the first loaded item, or null when the load produced none.
            return salesPoints.Any() ? salesPoints[0] : null;
        }

        // Loads all sale points (used by list sales points view)
        public async Task<SalesPointItemViewModel[]> LoadSalesPoints(SalesPointType salesPointType, bool useCache)
        {
            // The cache is used only when the stored ICAO matches the current airport, the caller
            // asks for it and the type's list isn't empty. Otherwise the API is called.
            if (LoadedAirportIcao == ViewModelLocator.Instance.CurrentAirportViewModel.ICAO) // No ned to load again        
            {
                if (useCache)
                {
                    var cache = _salesPoints[salesPointType];
                    if (cache.Count > 0)
                    {
                        // Each cache hit builds new view models over the cached models on a
                        // thread-pool task.
                        return await Task.Factory.StartNew(() =>
                        {
                            return cache.Select(x => new SalesPointItemViewModel(x)).ToArray();
                        });
                    }
                }
            }
            // The API receives the enum member's name as the type string.
            var data = await _api.LoadSalesPoints(salesPointType.ToString());

            // An empty or null response returns an empty array and leaves the existing cached list
            // untouched.
            if (data is null || data.Count < 1)
                return Array.Empty<SalesPointItemViewModel>();

            //Add to view model
            var salespoints = data.Select(x => new SalesPointItemViewModel(x));  // Get what we want         
            // Replaces the cached list for this type with the freshly loaded models.
            _salesPoints[salesPointType].Clear();
            _salesPoints[salesPointType].AddRange(data);
            return salespoints.ToArray();
        }
        #endregion

    }
}
