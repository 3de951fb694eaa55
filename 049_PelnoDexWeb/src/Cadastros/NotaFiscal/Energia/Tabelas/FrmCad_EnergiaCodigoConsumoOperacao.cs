/*
 * Edit form for CodigoConsumoEnergiaVO records. Page_Load runs the WPCadastroOperacao base load
 * and then attaches Master_OnFrmLoad to the WMCadastroOperacao master. That handler binds
 * txtCodigo to Id and txtDescricao to Descricao.
 */
using System;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas
{
    public partial class FrmCad_EnergiaCodigoConsumoOperacao : WPCadastroOperacao
    {
        #region Propriedades

        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }

        #endregion

        #region Page_Load

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        #endregion

        #region Master Events

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // This instance is only the typed target of the lambdas, so each SetDataColumn call
            // names one property of the VO.
            var valueObject = new CodigoConsumoEnergiaVO();

            txtCodigo.SetDataColumn(() => valueObject.Id);
            txtDescricao.SetDataColumn(() => valueObject.Descricao);
        }

        #endregion
    }
}
