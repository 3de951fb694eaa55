using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Presentation.Generic;

namespace PelnoDex.Web.Presentation.Operacoes.Atendimento
{
    /// <summary>
    /// Classe de configuração na tela de grid panel
    /// </summary>
    public class AtendimentoBalcaoProdutosUcGridPanelPresentation : UcGridPanelPresentation
    {
        /// <summary>
        /// Propriedade que informa o atendimento que deve ser mostrado
        /// </summary>
        public string AtendimentoPrimaryKey
        {
            // Key of the service desk entry whose products the grid shows.
            get;
            set;
        }
    }
}
