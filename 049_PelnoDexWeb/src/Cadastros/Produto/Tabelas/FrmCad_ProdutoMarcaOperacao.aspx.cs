/*
 * Edit form for one product brand. On form load it binds code, description, alteration date and
 * sales commission percentage to the brand's properties. Before a manual save it stamps
 * DataAlteracao and reports success to the master.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
    public partial class FrmCad_ProdutoMarcaOperacao : WPCadastroOperacao
    {
        #region Propriedades
        /// <summary>
        /// Typed access to the operation master. The cast throws if another master type hosts the
        /// page.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
        #endregion Propriedades

        #region Eventos de página
        /// <summary>
        /// Both master events are subscribed on every request.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        /// <summary>
        /// Stamps the server's local time and marks the operation as done. There is no try block,
        /// so an InvalidCastException for a non-brand entity goes straight to the master.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            ((ProdutoMarcaVO)args.EntityInstance).DataAlteracao = DateTime.Now;
            args.IsOperationOk = true;
        }

        /// <summary>
        /// txtComissaoNaVendaPercentual maps to ComissaoNaVendaPercentual. The instance only names
        /// the properties.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            ProdutoMarcaVO marca = new ProdutoMarcaVO();

            txtCodigo.SetDataColumn(() => marca.Id);
            txtDescricao.SetDataColumn(() => marca.Descricao);
            txtDataAlteracao.SetDataColumn(() => marca.DataAlteracao);
            txtComissaoNaVendaPercentual.SetDataColumn(() => marca.ComissaoNaVendaPercentual);
        }
        #endregion Eventos de página   
    }
}
