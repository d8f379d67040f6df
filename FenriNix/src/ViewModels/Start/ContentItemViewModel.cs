/*
 * Wraps one web API content item for binding on the start page, choosing which source field fills
 * each display slot and sending link taps to deep-link navigation. The display properties read the
 * wrapped item on every get, so they show its values at the moment they are bound. OpenLinkCommand
 * receives the URL from the view, formats it with WebViewUrlHelper and passes it to the
 * deep-linking service.
 */
using Prism.Commands;
using Prism.Mvvm;
using FenriNix.Helpers;
using FenriNix.Services;
using FenriNix.WebApi.Models;
using System;

namespace FenriNix.ViewModels.Start
{
    public class ContentItemViewModel : BindableBase
    {
        private readonly IDeepLinkingService _deepLinkingService;
        private readonly ContentItem _item;

        public ContentItemViewModel(IDeepLinkingService deepLinkingService, ContentItem item)
        {
            if (deepLinkingService == null)
                throw new ArgumentNullException(nameof(deepLinkingService));

            if (item == null)
                throw new ArgumentNullException(nameof(item));

            _deepLinkingService = deepLinkingService;
            _item = item;

            OpenLinkCommand = new DelegateCommand<string>(OpenLink);
        }

        public DelegateCommand<string> OpenLinkCommand { get; }

        public string ContentType => _item.ContentType;

        public string Heading => _item.Heading;
        /// <summary>
        /// ProductName wins whenever it is non-empty; the main image's alt text is used only when
        /// MainHeading is empty. For example, no product name, an empty heading and alt text
        /// "Coffee" give "Coffee".
        /// </summary>
        public string MainHeading 
        { 
            get
            {
                if (!string.IsNullOrEmpty(_item.ProductName))
                    return _item.ProductName;

                if (string.IsNullOrEmpty(_item.MainHeading) && _item.MainImage != null)
                    if (!string.IsNullOrEmpty(_item.MainImage.AltText))
                        return _item.MainImage.AltText;

                return _item.MainHeading;
            }
        }

        /// <summary>
        /// A non-empty sale price text takes this slot in place of the body text.
        /// </summary>
        public string MainBody
        {
            get
            {
                if (_item.SalePrice != null && !string.IsNullOrEmpty(_item.SalePrice.Text))
                    return _item.SalePrice.Text;

                return _item.MainBody;
            }
        }

        /// <summary>
        /// Link is used unless it is null, empty or whitespace, in which case OfferLinkUrl is
        /// returned even if that is empty too.
        /// </summary>
        public string LinkUrl => string.IsNullOrWhiteSpace(_item.Link) ? _item.OfferLinkUrl : _item.Link;


        public string Usp => _item.Usp.Text;
        public string UspColor => _item.Usp.Style.Color;

        public string BackgroundColor => _item.BackgroundColor;

        public string PrimaryImageUrl => _item.PrimaryImage?.Url;

        public string SecondaryImageUrl => _item.SecondaryImage?.Url;
        
        public string MainImageUrl => _item.MainImage?.Url;

        void OpenLink(string url)
        {
            // A blank URL is ignored instead of being formatted and navigated.
            if (string.IsNullOrWhiteSpace(url))
                return;

            _deepLinkingService.NavigateTo(WebViewUrlHelper.FormatUrl(url));
        }
    }
}
