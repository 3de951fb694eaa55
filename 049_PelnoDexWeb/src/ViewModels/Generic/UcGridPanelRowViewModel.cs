/*
 * One grid row: its primary key plus the entity's fields as a name-to-value dictionary, serialized
 * under "entity".
 */
using Newtonsoft.Json;
using PelnoDex.Web.UI.Entity.Converters;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.ViewModels.Generic
{
    /// <summary>
    /// Resumo de dados. Inclui a primaryKey do item e a Entidade.
    /// </summary>
    public class UcGridPanelRowViewModel
    {
        /// <summary>
        /// PascalChildJsonProperty applies to this dictionary, and the constructor starts it empty,
        /// so fields can be added at once.
        /// </summary>
        [PascalChildJsonProperty]
        [JsonProperty("entity")]
        public Dictionary<string, object> Entity { get; set; }
        public string PrimaryKey { get; set; }
        public UcGridPanelRowViewModel()
        {
            Entity = new Dictionary<string, object>();
        }
    }
}
