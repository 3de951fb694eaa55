/*
 * During page initialization, after the base setup, turns on editing for gridGrade and names
 * gridGradeRendererFn as its renderer.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            gridGrade.HasEditor = true;
            // The renderer is referenced only by its name, as a string.
            gridGrade.RendererFn = "gridGradeRendererFn";
        }
    }
}
