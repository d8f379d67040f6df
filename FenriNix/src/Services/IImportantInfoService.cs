/*
 * Loads and holds important-info items, reports whether any are urgent, and lets callers check
 * whether the cache is due and invalidate it.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using FenriNix.ViewModels.ImportantInfo;

namespace FenriNix.Services
{
    public interface IImportantInfoService
    {
        List<ImportantInfoItemViewModel> Items { get; }
        bool AnyUrgentMessages { get; }
        Task<List<ImportantInfoItemViewModel>> Load(bool invalidateCache = false);
        void InvalidateCache();
        bool IsTimeToInvalidateCache();
    }
}
