using Veltatec.Api.Boleto.Client;
using PelnoDex.Business;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {

    }
}
