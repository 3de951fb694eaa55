/*
 * Edit form for a page record: on the master's form-load event it binds the code, title, URL and
 * search-config fields to the matching PageVO properties, with no manual fill or save of its own.
 */
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Cadastros.Sistema
{
    public partial class FrmCad_PageOperacao : WPCadastroOperacao
    {
        #region [ Eventos ]
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
        }
        #endregion

        #region [ Métodos Private ]

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            PageVO pageVO = new PageVO();
            txtCodigo.SetDataColumn(() => pageVO.Id);
            txtDescricao.SetDataColumn(() => pageVO.Descricao);
            txtUrl.SetDataColumn(() => pageVO.Url);
            txtSearchConfig.SetDataColumn(() => pageVO.SearchConfig);
        }

        #endregion

        #region [ Atributos ]

        /// <summary>
        /// Typed view of the master page; the cast throws InvalidCastException if the page sits
        /// under a different master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; } }

        #endregion
    }
}
