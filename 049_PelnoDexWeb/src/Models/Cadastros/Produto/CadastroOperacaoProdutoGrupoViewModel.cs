/*
 * Edit-form model for product groups: besides the inherited ProdutoGrupoVO entity, it holds text
 * box holders for the Id and the description, each created with its control name.
 */
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.MVC.Controls;
using System.Web;

namespace PelnoDex.Web.Models.Cadastros.Produto
{
    public class CadastroOperacaoProdutoGrupoViewModel : CadastroOperacaoViewModel<ProdutoGrupoVO>
    {
        public TextBoxHolder<double?> TxtId { get; set; } = new TextBoxHolder<double?>("TxtId");
        public TextBoxHolder<string> TxtDescricao { get; set; } = new TextBoxHolder<string>("TxtDescricao");
    }
}
