using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    ///     Tabela: TbCad_FinanceiroTaxaCartao
    ///     Engine: InnoDB
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Cadastro de Taxa de Cartões de Crédito ou Débito
    /// </summary>
    [Table(Name = "TbCad_FinanceiroTaxaCartao", Description = "Tabela de Cadastro de Taxa de Cartões de Crédito ou Débito")]
    public class FinanceiroTaxaCartaoVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cTaxaCartao
        ///     Cabeçalho: Código
        ///     Tamanho: (0,0)
        ///     Nulo:
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Código da Taxa do Cartão
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cTaxaCartao", Header = "Código", Description = "Código da Taxa do Cartão")]
        public double? Id { get; set; }

        /// <summary>
        ///     Coluna: cEmpresa
        ///     Cabeçalho: cEmpresa
        ///     Tamanho: (0,0)
        ///     Nulo:
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        ///     Coluna: cBandeiraCartao
        ///     Cabeçalho: Bandeira Cartão
        ///     Tamanho: (0,0)
        ///     Nulo: YES
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Bandeira Cartão
        /// </summary>
        [BelongsTo(Name = "cBandeiraCartao", ForeignKey = "cBandeiraCartao", IsNullable = true)]
        public FinanceiroBandeiraCartaoVO Bandeira { get; set; }

        /// <summary>
        ///     Coluna: cOperadoraCartao
        ///     Cabeçalho: Rede Cartão
        ///     Tamanho: (0,0)
        ///     Nulo: YES
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Rede Cartão
        /// </summary>
        [BelongsTo(Name = "cOperadoraCartao", ForeignKey = "cOperadoraCartao", IsNullable = true)]
        public FinanceiroRedeCartaoVO Rede { get; set; }

        /// <summary>
        ///     Coluna: cFormaPagamento
        ///     Cabeçalho: Forma Pagamento
        ///     Tamanho: (0,0)
        ///     Nulo: YES
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Forma Pagamento
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", IsNullable = true)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        /// <summary>
        ///     Coluna: Taxa
        ///     Cabeçalho: Taxa
        ///     Tamanho: (15,2)
        ///     Nulo:
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Taxa
        /// </summary>
        [Column(Name = "Taxa", Header = "Taxa", Description = "Taxa", Precision = 15, Scale = 2)]
        public decimal Taxa { get; set; }

        #endregion
    }
}
