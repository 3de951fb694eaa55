/*
 * Small view models for home-page widgets: a form to open with its URL and query string, per-user
 * widget visibility and grid position, the day range of the sales summary, and monthly totals of
 * received documents and recent sales.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.ViewModels.Widgets.Home
{
    public class WidgetOpenFormViewModel
    {
        /// <summary>
        /// Id, Descricao and Url have internal setters, so only this assembly fills them, while
        /// QueryString stays public.
        /// </summary>
        public string Id { get;internal set; }
        public string Descricao { get; internal set; }
        public string Url { get; internal set; }
        public Dictionary<string, string> QueryString { get; set; }
    }
    public class WidgetUsuarioConfigViewModel
    {
        public string PrimaryKey { get; set; }
        public string Descricao { get; set; }
        public bool Exibir { get; set; }
    }
    
    public class WidgetResumoVendasConfigViewModel
    {
        /// <summary>
        /// Only this property has an explicit JSON name, "quantidadeDias".
        /// </summary>
        [JsonProperty(PropertyName = "quantidadeDias")]
        public int QuantidadeDias { get; set; }
    }

    public class WidgetDocumentosRecebidosViewModel
    {
        public string Mes { get; set; }
        public string Ano { get; set; }
        public decimal ValorTotal { get; set; }
    }

    public class WidgetUltimasVendasViewModel
    {
        public string Mes { get; set; }
        public string Ano { get; set; }
        public decimal ValorTotal { get; set; }
    }
    public class WidgetUsuarioPositionViewModel
    {
        public string WidgetName { get; set; }
        public int PositionX { get; set; }
        public int PositionY { get; set; }
    }
}
