/*
 * Loads shop, restaurant or service sales points by type, optionally from cache, and looks up a
 * single one by type and numeric id.
 */
using System.Threading.Tasks;
using FenriNix.WebApi.Models;
using FenriNix.ViewModels.SalesPoints;

namespace FenriNix.Services
{
	public interface ISalesPointsService
	{
		Task<SalesPointItemViewModel[]> LoadSalesPoints(SalesPointType salesPointType, bool useCache);
		SalesPointItemViewModel GetSalesPoint(SalesPointType type, int salesPointId);
		Task<SalesPointItemViewModel> LoadSingleSalesPoints(SalesPointType salesPointType, bool useCache);
	}
}
