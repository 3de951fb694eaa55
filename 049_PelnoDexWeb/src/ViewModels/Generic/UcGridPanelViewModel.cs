/*
 * Base grid payload with a page of rows and paging figures, serialized as data, total, limit and
 * start. The constructor creates an empty row list so Data starts non-null, and subclasses add
 * summary totals next to these fields.
 */
using Newtonsoft.Json;
using PelnoDex.Web.UI.Entity.Converters;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.ViewModels.Generic
{
    /// <summary>
    /// Grid com resumo de dados. TODAS as propriedades devem estar aqui
    /// </summary>
    public class UcGridPanelViewModel
    {
        [JsonProperty(PropertyName = "data")]
        public List<UcGridPanelRowViewModel> Data { get; set; }
        [JsonProperty(PropertyName = "total")]
        public int Total { get; set; }
        [JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }
        [JsonProperty(PropertyName = "start")]
        public int Start { get; set; }

        public UcGridPanelViewModel()
        {
            Data = new List<UcGridPanelRowViewModel>();
        }
    }
}
