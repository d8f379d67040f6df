/*
 * JSON models for sales points with their location and categories, plus two converters that turn
 * loose server values into typed fields. Most properties map to a JSON key of the same name. The
 * byte-array image fields and map coordinates have no attribute, so Json.NET binds them by
 * property name when such keys exist; otherwise they keep their defaults. Both converters only
 * read: their WriteJson bodies are empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class Location
    {
        [JsonProperty(PropertyName = "TerminalName")]
        public string TerminalName { get; set; }

        [JsonProperty(PropertyName = "TerminalId")]
        public string TerminalId { get; set; }

        /// <summary>
        /// The JSON key "Place" is read through SecurityConverter into a bool, so only
        /// before-or-not survives parsing. For example, "Before" gives true.
        /// </summary>
        [JsonProperty(PropertyName = "Place")]
        [JsonConverter(typeof(SecurityConverter))]
        public bool BeforeSecurity { get; set; }
    }

    public class Category
    {
        [JsonProperty(PropertyName = "CategoryLocalizedDescription")]
        public string CategoryLocalizedDescription { get; set; }

        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }
    }

    public class SalesPoint
    {
        [JsonProperty(PropertyName = "Id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "YelpId")]
        public string YelpId { get; set; }

        [JsonProperty(PropertyName = "Telephone")]
        public string Telephone { get; set; }

        [JsonProperty(PropertyName = "OpeningHours")]
        public string OpeningHours { get; set; }

        [JsonProperty(PropertyName = "PhotoImgURL")]
        public string PhotoImgURL { get; set; }

        public byte[] PhotoImageByteArray { get; set; }

        [JsonProperty(PropertyName = "AppImgUrl")]
        public string AppImgUrl { get; set; }

        public byte[] AppImageByteArray { get; set; }

        [JsonProperty(PropertyName = "MapImgURL")]
        public string MapImgURL { get; set; }

        public int MapXCoordinate { get; set; }

        public int MapYCoordinate { get; set; }

        [JsonProperty(PropertyName = "IndoorMapsId")]
        public string IndoorMapsId { get; set; }

        [JsonProperty(PropertyName = "Keywords")]
        public List<string> Keywords { get; set; }

        public byte[] MapImageByteArray { get; set; }

        [JsonProperty(PropertyName = "Location")]
        public Location Location { get; set; }

        /// <summary>
        /// The integer code in the JSON is mapped to the enum by SalespointTypeConverter.
        /// </summary>
        [JsonProperty(PropertyName = "SalesPointType")]
        [JsonConverter(typeof(SalespointTypeConverter))]
        public SalesPointType SalesPointType { get; set; }

        [JsonProperty(PropertyName = "Category")]
        public Category Category { get; set; }

        [JsonProperty(PropertyName = "Categories")]
        public List<Category> Categories { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "PublishedDate")]
        public DateTime PublishedDate { get; set; }
    }

    public class SalespointTypeConverter : JsonConverter
    {
        /// <summary>
        /// Empty, so this converter is meant for reading only.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {

        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonValue = reader.Value;

            // Json.NET reports JSON integers as long, so only integer tokens match. Strings,
            // floats and null fall through to Unknown.
            if (jsonValue is long jsonConvertableValue)
            {
                // 0 maps to Service and 1 to Restaurant. Every other integer, for example 2 or -1,
                // maps to Shop.
                return
                    jsonConvertableValue == 0 ? SalesPointType.Service :
                    jsonConvertableValue == 1 ? SalesPointType.Restaurant
                                              : SalesPointType.Shop;
            }

            return SalesPointType.Unknown;
        }

        public override bool CanConvert(Type objectType)
        {
            // we can only handle string --> object
            // never in the direction object --> string
            return objectType == typeof(SalesPointType);
        }
    }

    public class SecurityConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {

        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonValue = reader.Value;

            // Any non-string token, including null, gives false.
            if (jsonValue is string jsonStringValue)
            {
                // Case-insensitive match on "before" or "före". For example, "BEFORE" and "FÖRE"
                // give true, while "after" gives false.
                return jsonStringValue.ToString().ToLowerInvariant() == "before" || jsonStringValue.ToString().ToLowerInvariant() == "före";
            }

            return false;
        }

        public override bool CanConvert(Type objectType)
        {
            // we can only handle string --> object
            // never in the direction object --> string
            return objectType == typeof(bool);
        }
    }
}
