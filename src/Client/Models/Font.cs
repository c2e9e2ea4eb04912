/*
 * Models for font data: attribution and API response classes that Newtonsoft.Json fills through
 * their JsonProperty names, display classes for the main webview, and an error model that renders
 * as a CSS comment. FontModel and FontVariant compare by content rather than by reference.
 * FontModel equality walks its variant list in order using FontVariant's own equality.
 * GroupedVariant bundles one attribution and one display record with a map of integer lists and a
 * query string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace BrasaFen.Client.Models
{
    public class CascadedObj
    {
    }

    public class GroupedVariant
    {
        // Font attribution
        public FontAttribution? CurrAttr;

        // Genral font info
        public DisplayVariant? CurrVariant;

        public Dictionary<string, List<int>> Pairs = new Dictionary<string, List<int>>();
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string FontQuery = "";
    }

    // Used for deserializing the Font attributions
    #region Font Attribution
    public class FontAttribution
    {
        [JsonProperty("family")] public string? Family { get; set; }
        [JsonProperty("license_name")] public string? LicenseName { get; set; }
        [JsonProperty("license_url")] public string? LicenseUrl { get; set; }
        [JsonProperty("copyright")] public string? Copyright { get; set; }
    }

    /// <summary>
    /// Wraps the attribution list under "items" beside a "kind" string; Items stays null if the
    /// JSON has no "items" key.
    /// </summary>
    public class FontAttributionRoot
    {
        [JsonProperty("kind")]
        public string? Kind { get; set; }

        [JsonProperty("items")]
        public List<FontAttribution>? Items { get; set; }
    }
    #endregion

    // Used for displaying info in the main webview
    #region Display
    public class FontModel : System.IEquatable<FontModel>
    {
        public string? FontFamily { get; set; }
        
        /// <summary>
        /// Starts as an empty list, so Equals and GetHashCode can read it without a null check.
        /// </summary>
        public List<FontVariant> FontVariants = new List<FontVariant>();
        public bool Equals(FontModel? obj)
        {
            if (obj is null)
            {
                return false;
            }

            // SequenceEqual compares element by element in order, using FontVariant.Equals, so
            // lists [A, B] and [B, A] make the models unequal even when they hold the same
            // variants.
            if ((obj.FontFamily == FontFamily) && (obj.FontVariants.SequenceEqual(FontVariants)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any argument that is not a FontModel becomes null through "as", and the typed Equals
        /// then returns false.
        /// </summary>
        public override bool Equals(object? obj) => Equals(obj as FontModel);
        /// <summary>
        /// Hashes the family and the number of variants, which models that Equals calls equal
        /// always share, even when they hold separate but matching lists.
        /// </summary>
        public override int GetHashCode() => (FontFamily, FontVariants.Count).GetHashCode();

    }

    // Font attributes
    public class DisplayVariant
    {
        [JsonProperty("isVariable")]
        public bool IsVariable { get; set; }

        [JsonProperty("styles")]
        public List<string?>? Styles { get; set; }

        [JsonProperty("weights")]
        public List<int>? Weights { get; set; }

        [JsonProperty("familyName")]
        public string? FamilyName { get; set; }

        /// <summary>
        /// A public field rather than a property, which Newtonsoft.Json still fills; it keeps its
        /// empty initial dictionary when the JSON has no "variants" key.
        /// </summary>
        [JsonProperty("variants")]
        public Dictionary<string, int> Variants = new Dictionary<string, int>();

        /// <summary>
        /// The internal setter is still used by Newtonsoft.Json, because the member carries a
        /// JsonProperty attribute.
        /// </summary>
        [JsonProperty("defSubset")]
        public string? DefSubset { get; internal set; }

        [JsonProperty("category")]
        public string? Category { get; internal set; }

    }

    // Font Urls
    public class FontVariant : System.IEquatable<FontVariant>
    {
        public string? Language { get; set; }
        public string? FontStyle { get; set; }
        public string? FontWeight { get; set; }
        public string? FontDisplay { get; set; }
        
        public int FontType;
        public string? UnicodeRange { get; set; }

        /// <summary>
        /// Compares the six scalar members only; FontUrls is left out, so two variants that differ
        /// only in their URLs count as equal.
        /// </summary>
        public bool Equals(FontVariant? obj)
        {
            if (obj is null)
            {
                return false;
            }

            if ((obj.Language == Language) && (obj.FontStyle == FontStyle) && (obj.FontWeight == FontWeight) && (obj.FontDisplay == FontDisplay) && (obj.FontType == FontType) && (obj.UnicodeRange == UnicodeRange))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hashes the same six members that Equals compares, leaving out FontUrls, so equal
        /// variants get equal hashes; the "!" marks only silence nullable warnings, and null
        /// members still hash inside the tuple.
        /// </summary>
        public override int GetHashCode() => (Language!, FontStyle!, FontWeight!, FontDisplay!, FontType, UnicodeRange!).GetHashCode();

        public Dictionary<string, string?> FontUrls = new Dictionary<string, string?>();
    }

    public class UnicodeRangeContainer
    {
        public Dictionary<string, string?> Range = new Dictionary<string, string?>();
    }

    // Error model for displaying customised CSS file in case of font issues
    public class ErrorModel
    {
        public ErrorModel(string error, string details)
        {
            Error = error;
            Details = details;
        }

        public override string ToString()
            => $"/*\n    Error: {Error} \n    Details: {Details} \n*/";

        public string? Error { get; set; }
        public string? Details { get; set; }

    }
    #endregion

    #region API Responses

    // We'll use this for parsing the API Response
    public class FontResponse
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("family")]
        public string? Family { get; set; }


        [JsonProperty("subsets")]
        public List<string>? Subsets { get; set; }


        [JsonProperty("weights")]
        public List<int>? Weights { get; set; }

        [JsonProperty("styles")]
        public List<string>? Styles { get; set; }

        [JsonProperty("unicodeRange")]
        public Dictionary<string, string>? UnicodeRange { get; set; }


        [JsonProperty("defSubset")]
        public string? DefSubset { get; set; }

        [JsonProperty("variable")]
        public bool Variable { get; set; }

        [JsonProperty("lastModified")]
        public string? LastModified { get; set; }

        [JsonProperty("category")]
        public string? Category { get; set; }

        [JsonProperty("version")]
        public string? Version { get; set; }

        [JsonProperty("type")]
        public string? Type { get; set; }

        /// <summary>
        /// Each variant is kept as an untyped JObject, so its inner fields are not bound here and
        /// must be read by whatever consumes this response.
        /// </summary>
        [JsonProperty("variants")]
        public Dictionary<string, Newtonsoft.Json.Linq.JObject>? Variants { get; set; }
    }

    #endregion
}
