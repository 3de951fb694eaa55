/*
 * Links a TabelaPrecoVO to a FinanceiroFormaPagamentoVO; both references are composite key parts,
 * so the pair of table and payment method codes identifies each row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_TabelaPrecoFormaPagamento", Description = "Tabela de Formas de Pagamento de Tabela de Preços")]
    public class TabelaPrecoFormaPagamentoVO : PelnoDexEntity
    {
        /// <summary>
        /// Neither side carries an IsNullable flag, so both references are required.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela")]
        public TabelaPrecoVO TabelaPreco { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", Description = "Código da Forma de Pagamento")]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
    }
}
