/*
 * Edit form for one product line. On the master's form-load event it binds the code and
 * description boxes to the line's Id and Descricao. It subscribes to no manual-save event, so
 * unlike the group, brand and section forms it stamps no alteration date.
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
    public partial class FrmCad_ProdutoLinhaOperacao : WPCadastroOperacao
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
        /// The subscription is repeated on every request, since each request builds a new page
        /// instance.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        /// <summary>
        /// The instance only names Id and Descricao for the bindings and holds no data.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            ProdutoLinhaVO produtoLinhaVO = new ProdutoLinhaVO();

            txtCodigo.SetDataColumn(() => produtoLinhaVO.Id);
            txtDescricao.SetDataColumn(() => produtoLinhaVO.Descricao);
        }
        #endregion Eventos de página   
    }
}
