/*
 * Reads balance lines from the view VwOpr_EstoqueBalancoItem. It inherits every column and
 * relation of the balance line and adds one relation to a packaging preference.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "VwOpr_EstoqueBalancoItem", Description = "View de Itens de Balanço", IsView = true)]
    public class EstoqueBalancoItemVW : EstoqueBalancoItemVO
    {
        /// <summary>
        /// Declared nullable, so a line may have no preference.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagemPreferencia", ForeignKey = "cProdutoEmbalagemPreferencia", IsNullable = true)]
        public ProdutoEmbalagemPreferenciaVO ProdutoEmbalagemPreferencia { get; set; }
    }
}
