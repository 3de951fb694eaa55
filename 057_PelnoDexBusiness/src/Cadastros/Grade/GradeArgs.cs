/*
 * Plain settings object: a base product packaging plus a description and names for a grade's
 * column and row.
 */
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Business.Cadastros.Grade
{
    public class GradeArgs
    {
        public ProdutoEmbalagemVO ProdutoEmbalagemBase { get; set; }
        public string Descricao { get; set; }
        public string ColunaNome { get; set; }
        public string LinhaNome { get; set; }
    }
}
