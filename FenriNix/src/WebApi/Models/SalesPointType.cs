/*
 * Categories of sales point: shop, restaurant, service, or unknown.
 */
namespace FenriNix.WebApi.Models
{
    public enum SalesPointType
    {
        Shop,
        Restaurant,
        Service,
        Unknown
    }
}
