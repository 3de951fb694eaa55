/*
 * Shape of the search field's JSON payload: the DefaultId and DefaultText strings, each under its
 * own name.
 */
using Newtonsoft.Json;

namespace PelnoDex.Web.UI.Entity.ViewModels
{
    public class PEntitySearchFieldViewModel
    {
        [JsonProperty("DefaultId")]
        public string DefaultId { get; set; }

        [JsonProperty("DefaultText")]
        public string DefaultText { get; set; }
    }
}
