using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenriNix.Shims;
using FenriNix.ViewModels.ImportantInfo;
using FenriNix.WebApi;

namespace FenriNix.Services
{
    public class ImportantInfoService : IImportantInfoService
    {
        #region Private Fields
        /// <summary>
        /// Loaded items are reused for 60 seconds before Load fetches again.
        /// </summary>
        private const int CacheTtlSeconds = 60;

        private readonly ITalsarioApi _api;
        private readonly IDateTimeShim _dateTimeShim;
        private List<ImportantInfoItemViewModel> _items = new List<ImportantInfoItemViewModel>();
        private DateTime _lastLoaded;
        #endregion

        #region Constructor

        public ImportantInfoService(ITalsarioApi api, IDateTimeShim dateTimeShim = null)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _dateTimeShim = dateTimeShim ?? new DateTimeShim();
            // Sets the last-load time back, so the first Load always fetches.
            InvalidateCache();
        }

        #endregion

        #region IImportantInfoService API

        /// <summary>
        /// Returns the live list; Load replaces it rather than mutating it, so earlier references
        /// keep their old contents.
        /// </summary>
        public List<ImportantInfoItemViewModel> Items => _items;

        public bool AnyUrgentMessages => _items.Any(x => x.Urgent);

        public async Task<List<ImportantInfoItemViewModel>> Load(bool invalidateCache = false)
        {
            if (!invalidateCache && !IsTimeToInvalidateCache())
                return _items;

            try
            {
                var data = await _api.LoadImportantInfo();
                // On null data or an exception, the old items and the old load time are kept, so
                // the next call retries.
                if (data != null)
                {
                    _lastLoaded = _dateTimeShim.Now;
                    _items = data.Select(x => new ImportantInfoItemViewModel(x)).ToList();
                }
            }
            catch (Exception error)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("ImportantInfoService::Load()", error);
            }

            return _items;
        }

        /// <summary>
        /// Puts the last load 120 seconds in the past, which is twice the TTL, so the check below
        /// is immediately true.
        /// </summary>
        public void InvalidateCache() => _lastLoaded = _dateTimeShim.Now.AddSeconds(-(CacheTtlSeconds * 2));

        public bool IsTimeToInvalidateCache() => (_dateTimeShim.Now - _lastLoaded).TotalSeconds >= CacheTtlSeconds;
        #endregion
    }
}
