/*
 * Edit form for one product group, hosted by the operation master. On form load it binds five
 * controls to group properties. Before a manual save it stamps the alteration date and reports
 * success to the master. The gourmet checkbox is hidden when the company lacks the Restaurante
 * module, matching the search screen.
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
    public partial class FrmCad_ProdutoGrupoOperacao : WPCadastroOperacao
    {
        #region Propriedades
        /// <summary>
        /// Typed access to the operation master that raises the form-load and manual-save events.
        /// The cast throws if another master hosts the page.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
        #endregion Propriedades

        #region Eventos de página
        /// <summary>
        /// Both events are subscribed on every request. The module check that hides the checkbox
        /// runs only when IsPostBack is false.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualSaveEntity += new PelnoDex.Web.Delegates.ManualOperationEventHandler(Master_OnManualSaveEntity);

            if (!IsPostBack)
            {
                if (!ModuloBusiness.HasModulo(PageUtils.GetEmpresaLogada(Page), "Restaurante"))
                    chkIsGourmet.Hidden = true;
            }
        }

        /// <summary>
        /// Sets DataAlteracao to the server's local time and flags the operation as done. The cast
        /// throws InvalidCastException if the entity is not a ProdutoGrupoVO.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                ((ProdutoGrupoVO)args.EntityInstance).DataAlteracao = DateTime.Now;
                args.IsOperationOk = true;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each control is tied to a property through a lambda on a throwaway instance, for example
        /// txtComissao to Comissao.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            ProdutoGrupoVO produtoGrupoVO = new ProdutoGrupoVO();

            txtCodigo.SetDataColumn(() => produtoGrupoVO.Id);
            txtDescricao.SetDataColumn(() => produtoGrupoVO.Descricao);
            txtComissao.SetDataColumn(() => produtoGrupoVO.Comissao);
            chkIsGourmet.SetDataColumn(() => produtoGrupoVO.IsGourmet);
            txtDataAlteracao.SetDataColumn(() => produtoGrupoVO.DataAlteracao);
        }
        #endregion Eventos de página   
    }
}
