/*
 * Wraps a SalesPoint model for display and search. Most properties pass straight through, and a
 * few derive text such as the security side and a joined category list. The map kind is decided
 * once in the constructor: an indoor map id wins over a map image, and the indoor URL is built
 * from the current airport's settings template.
 */
using System;
using System.Globalization;
using System.Linq;
using FenriNix.Extensions;
using FenriNix.WebApi.Models;
using Strings = FenriNix.Globalization.Strings;

namespace FenriNix.ViewModels.SalesPoints
{
    public class SalesPointItemViewModel
    {
        /// <summary>
        /// The constructor dereferences this at once in ProcessMapAttributes, so the model passed
        /// in must not be null.
        /// </summary>
        SalesPoint SalesPoint { get; set; }

        /// <summary>
        /// Filled only when both IndoorMapsId and the airport's template are non-blank; otherwise
        /// it stays null and the details page hides its map.
        /// </summary>
        public string MapIndoorsUrl { get; set; }
        public bool HasWebMap { get; private set; } = false;
        public bool HasImageMap { get; private set; } = false;

        public SalesPointItemViewModel(SalesPoint salesPoint)
        {
            SalesPoint = salesPoint;
            ProcessMapAttributes();
        }

        public SalesPointType SalesPointType => SalesPoint.SalesPointType;
        public int Id => SalesPoint.Id;
        public string SalesPointName => SalesPoint.Name;
        public string Terminal => SalesPoint.Location?.TerminalName;
        /// <summary>
        /// ?? binds tighter than ?:, so a missing Location counts as not before security and gives
        /// AfterSecurity.
        /// </summary>
        public string SecurityControlLocation => SalesPoint.Location?.BeforeSecurity ?? false ? Strings.BeforeSecurity : Strings.AfterSecurity;
        public string OpeningHours => SalesPoint.OpeningHours.CleanHtml();
        public string SalePointListImage => SalesPoint.AppImgUrl;
        public string Description => SalesPoint.Description;
        public string PhotoImageUrl => SalesPoint.PhotoImgURL;
        public bool IsBeforeSecurity => SalesPoint.Location?.BeforeSecurity ?? false;

        /// <summary>
        /// Joins the localized descriptions with " | " and trims the last separator, e.g. "Food"
        /// and "Bar" give "Food | Bar". A null or empty list gives "".
        /// </summary>
        public string CategoriesString
        {
            get
            {
                if (SalesPoint.Categories == null)
                    return "";
                string _categories = "";
                foreach (var category in SalesPoint.Categories)
                {
                    _categories += category.CategoryLocalizedDescription + " | ";
                }
                if (_categories.EndsWith(" | ", StringComparison.OrdinalIgnoreCase))
                    return _categories.Substring(0, _categories.Length - 3);
                else
                    return _categories;
            }
        }

        /// <summary>
        /// Case-insensitive substring search over name, description, category descriptions and
        /// keywords, skipping null fields. searchForText must not be null; an empty string matches
        /// any item with a non-null field.
        /// </summary>
        internal bool IsPartialMatch(string searchForText)
        {
            string searchFor = searchForText.ToUpperInvariant();
            return (SalesPoint.Name != null && SalesPoint.Name.ToUpperInvariant().Contains(searchFor))
                        || (SalesPoint.Description != null && SalesPoint.Description.ToUpperInvariant().Contains(searchFor))
                        || (SalesPoint.Categories != null && SalesPoint.Categories.Any(c => c.CategoryLocalizedDescription != null && c.CategoryLocalizedDescription.ToUpperInvariant().Contains(searchFor)))
                        || (SalesPoint.Keywords != null && SalesPoint.Keywords.Any(k => k != null && k.ToUpperInvariant().Contains(searchFor)));
        }

        private void ProcessMapAttributes()
        {
            // When this branch is taken, HasWebMap is true even if no template exists and
            // MapIndoorsUrl stays null.
            if (!string.IsNullOrWhiteSpace(SalesPoint.IndoorMapsId))
            {
                HasWebMap = true;
                HasImageMap = false;

                string _urlTemplate = ViewModelLocator.Instance.CurrentAirportViewModel.MobileSettings?.MapIndoorsUrl;
                if (!string.IsNullOrWhiteSpace(_urlTemplate))
                    MapIndoorsUrl = string.Format(CultureInfo.CurrentCulture, _urlTemplate, SalesPoint.IndoorMapsId);
            }
            else if (!string.IsNullOrWhiteSpace(SalesPoint.MapImgURL))
            {
                HasWebMap = false;
                HasImageMap = true;
            }
        }
    }
}
