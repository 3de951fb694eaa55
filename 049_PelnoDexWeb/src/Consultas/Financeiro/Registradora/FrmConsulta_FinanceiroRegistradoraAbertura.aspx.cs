/*
 * Adds three filters, built on RegistradoraAberturaVO properties, to the grid of the WMCadastro
 * master's CadastroConsulta control. Page_Load subscribes the filter handler to
 * PrepareGridFiltersAfterXml. The handler then adds date-range filters on the opening and closing
 * dates and an equality filter on IsEncerrada.
 */
using System;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Data;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using System.Data.Common;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;

namespace PelnoDex.Web.Consultas.Financeiro.Registradora
{
    public partial class FrmConsulta_FinanceiroRegistradoraAbertura : WPCadastro
    {
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            
            // Without this subscription none of the three filters is added.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
        }

        /// <summary>
        /// There is no try/catch here. An exception thrown by any AddFilter call leaves the handler
        /// at that point, and the filters after it are not added.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            var entityInstance = new RegistradoraAberturaVO();

            // OperatorEnum.BetweenDate is used for both date properties. Both pass null in the
            // values position.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.DataAbertura, 
               OperatorEnum.BetweenDate, "Abertura", false, null, "Abertura");

            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.DataEncerramento,
               OperatorEnum.BetweenDate, "Encerramento", false, null, "Encerramento");

            // This filter uses OperatorEnum.IsEqual. In the values position where the date filters
            // pass null, it passes a one-element array holding false.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsEncerrada,
                OperatorEnum.IsEqual, "Encerrada?", false, new object[] { false }, "Encerrada");
        }
    }
}
