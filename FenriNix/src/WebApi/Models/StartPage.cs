/*
 * JSON models for start-screen cards. StartScreenCardItems wraps the list read from the
 * "ContentItems" key, and each ContentItem is one broad shape whose fields are filled only as far
 * as a given item supplies them. The nested types describe images with an optional size and focus
 * point, prices made of text plus a style, and text-and-URL links. All properties use
 * NullValueHandling.Ignore: a null JSON value is skipped on read, so the property keeps its
 * default, and a null property is omitted on write.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class ContentItem
    {
        [JsonProperty("ContentType", NullValueHandling = NullValueHandling.Ignore)]
        public string ContentType { get; set; }

        [JsonProperty("Heading", NullValueHandling = NullValueHandling.Ignore)]
        public string Heading { get; set; }

        [JsonProperty("MainHeading", NullValueHandling = NullValueHandling.Ignore)]
        public string MainHeading { get; set; }

        [JsonProperty("MainBody", NullValueHandling = NullValueHandling.Ignore)]
        public string MainBody { get; set; }

        /// <summary>
        /// Usp reuses SalePrice, so it has the same text-plus-colour shape as a sale price.
        /// </summary>
        [JsonProperty("Usp", NullValueHandling = NullValueHandling.Ignore)]
        public SalePrice Usp { get; set; }

        [JsonProperty("TermsAndConditions", NullValueHandling = NullValueHandling.Ignore)]
        public string TermsAndConditions { get; set; }

        [JsonProperty("BackgroundColor", NullValueHandling = NullValueHandling.Ignore)]
        public string BackgroundColor { get; set; }

        [JsonProperty("Link", NullValueHandling = NullValueHandling.Ignore)]
        public string Link { get; set; }

        /// <summary>
        /// PrimaryImage, SecondaryImage, Image, MainImage and SealImage all share the Image type;
        /// each stays null unless the item supplies it.
        /// </summary>
        [JsonProperty("PrimaryImage", NullValueHandling = NullValueHandling.Ignore)]
        public Image PrimaryImage { get; set; }

        [JsonProperty("SecondaryImage", NullValueHandling = NullValueHandling.Ignore)]
        public Image SecondaryImage { get; set; }

        /// <summary>
        /// Nullable, so an absent or null ContentGuid stays null rather than Guid.Empty. A present
        /// but malformed value makes deserialization throw.
        /// </summary>
        [JsonProperty("ContentGuid", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? ContentGuid { get; set; }

        [JsonProperty("ContentName", NullValueHandling = NullValueHandling.Ignore)]
        public string ContentName { get; set; }

        [JsonProperty("Image", NullValueHandling = NullValueHandling.Ignore)]
        public Image Image { get; set; }

        [JsonProperty("BrandName", NullValueHandling = NullValueHandling.Ignore)]
        public string BrandName { get; set; }

        [JsonProperty("ProductName", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductName { get; set; }

        [JsonProperty("SalePrice", NullValueHandling = NullValueHandling.Ignore)]
        public SalePrice SalePrice { get; set; }

        /// <summary>
        /// DefaultPrice and SalePrice both pair text with a style, but their style types differ: a
        /// text decoration for DefaultPrice and a colour for SalePrice.
        /// </summary>
        [JsonProperty("DefaultPrice", NullValueHandling = NullValueHandling.Ignore)]
        public DefaultPrice DefaultPrice { get; set; }

        [JsonProperty("MainImage", NullValueHandling = NullValueHandling.Ignore)]
        public Image MainImage { get; set; }

        [JsonProperty("SealImage", NullValueHandling = NullValueHandling.Ignore)]
        public Image SealImage { get; set; }

        [JsonProperty("ContentLinks", NullValueHandling = NullValueHandling.Ignore)]
        public List<ContentLink> ContentLinks { get; set; }
        
        [JsonProperty("OfferLinkUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string OfferLinkUrl { get; set; }
    }

    public class ContentLink
    {
        [JsonProperty("Text", NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }

        [JsonProperty("Url", NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }
    }

    public class DefaultPrice
    {
        [JsonProperty("Text", NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }

        [JsonProperty("Style", NullValueHandling = NullValueHandling.Ignore)]
        public DefaultPriceStyle Style { get; set; }
    }

    public class DefaultPriceStyle
    {
        [JsonProperty("TextDecoration", NullValueHandling = NullValueHandling.Ignore)]
        public string TextDecoration { get; set; }
    }

    public class Image
    {
        [JsonProperty("Url", NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }

        [JsonProperty("AltText", NullValueHandling = NullValueHandling.Ignore)]
        public string AltText { get; set; }

        /// <summary>
        /// Width and Height are nullable, so a missing size stays null rather than 0.
        /// </summary>
        [JsonProperty("Width", NullValueHandling = NullValueHandling.Ignore)]
        public long? Width { get; set; }

        [JsonProperty("Height", NullValueHandling = NullValueHandling.Ignore)]
        public long? Height { get; set; }

        [JsonProperty("Focus", NullValueHandling = NullValueHandling.Ignore)]
        public Focus Focus { get; set; }
    }

    public class Focus
    {
        /// <summary>
        /// Nullable, so X and Y stay null when the JSON omits them.
        /// </summary>
        [JsonProperty("X", NullValueHandling = NullValueHandling.Ignore)]
        public double? X { get; set; }

        [JsonProperty("Y", NullValueHandling = NullValueHandling.Ignore)]
        public double? Y { get; set; }
    }

    public class SalePrice
    {
        [JsonProperty("Text", NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }

        [JsonProperty("Style", NullValueHandling = NullValueHandling.Ignore)]
        public SalePriceStyle Style { get; set; }
    }

    public class SalePriceStyle
    {
        [JsonProperty("Color", NullValueHandling = NullValueHandling.Ignore)]
        public string Color { get; set; }
    }

    public class StartScreenCardItems
    {
        /// <summary>
        /// The C# name differs from the JSON key. The property starts as an empty list, so a
        /// missing key leaves it empty. An explicit JSON null still sets it to null, because this
        /// attribute does not ignore nulls.
        /// </summary>
        [JsonProperty("ContentItems")]
        public List<ContentItem> Items { get; set; } = new List<ContentItem>();
    }
}
