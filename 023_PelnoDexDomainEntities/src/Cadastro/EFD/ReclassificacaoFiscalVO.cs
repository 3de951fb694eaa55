using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    /// <summary>
    ///     Tabela: TbCad_ReclassificacaoFiscal
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Reclassificação Fiscal
    /// </summary>
    [Table(Name = "TbCad_ReclassificacaoFiscal", Description = "Tabela de Reclassificação Fiscal")]
    public class ReclassificacaoFiscalVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cReclassificacaoFiscal
        ///     Cabeçalho: Código
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao:
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cReclassificacaoFiscal", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        ///     Coluna: cRegraTributariaSaida
        ///     Cabeçalho: Imposto Saída
        ///     Tamanho: (0,0)
        ///     Nulo: YES
        ///     Chave: FK
        ///     Descricao: Imposto de saída
        /// </summary>
        [BelongsTo(Name = "cRegraTributariaSaida", ForeignKey = "cRegraTributaria")]
        public RegraTributariaVO RegraTributariaSaida { get; set; }

        /// <summary>
        ///     Coluna: cRegraTributariaEntrada
        ///     Cabeçalho: Imposto Entrada
        ///     Tamanho: (0,0)
        ///     Nulo: YES
        ///     Chave: FK
        ///     Descricao: Imposto de Entrada
        /// </summary>
        [BelongsTo(Name = "cRegraTributariaEntrada", ForeignKey = "cRegraTributaria")]
        public RegraTributariaVO RegraTributariaEntrada { get; set; }

        /// <summary>
        ///     Coluna: IsUnitario
        ///     Cabeçalho: É Unitário?
        ///     Tamanho: (0,0)
        ///     Nulo:
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Reclassifica apenas a embalagem
        /// </summary>
        [Column(Name = "IsUnitario", Header = "É Unitário?", Default = false)]
        public bool IsUnitario { get; set; }

        #endregion

        /// <summary>
        /// Walks ProdutoEmbalagem and then Produto with no null checks. A reclassification whose
        /// package or product was not loaded throws NullReferenceException here. The package is the
        /// only key part, and its column is cReclassificacaoFiscal, mapped to cProdutoEmbalagem.
        /// </summary>
        public override string DefaultText { get { return ProdutoEmbalagem.Produto.Descricao; } }
    }
}
