/*
 * Edit form for one product section. On form load it binds the code, description and alteration
 * date controls to the section's properties. Before a manual save it sets DataAlteracao to the
 * current time and tells the master the operation succeeded.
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
    public partial class FrmCad_ProdutoSecaoOperacao : WPCadastroOperacao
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
        /// Both master events are subscribed again on every request, postbacks included.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        /// <summary>
        /// Stamps the server's local time and flags success. The catch rethrows, so an
        /// InvalidCastException for a non-section entity reaches the master.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                ((ProdutoSecaoVO)args.EntityInstance).DataAlteracao = DateTime.Now;
                args.IsOperationOk = true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The instance only names Id, Descricao and DataAlteracao for the bindings.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            ProdutoSecaoVO produtoSecaoVO = new ProdutoSecaoVO();

            txtCodigo.SetDataColumn(() => produtoSecaoVO.Id);
            txtDescricao.SetDataColumn(() => produtoSecaoVO.Descricao);
            txtDataAlteracao.SetDataColumn(() => produtoSecaoVO.DataAlteracao);
        }
        #endregion Eventos de página   
    }
}
