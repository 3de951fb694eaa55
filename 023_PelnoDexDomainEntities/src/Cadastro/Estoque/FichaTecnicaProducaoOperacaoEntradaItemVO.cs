/*
 * Holds one incoming line of a FichaTecnicaProducaoOperacaoVO: the packaging that enters and the
 * requested quantity. Each line has its own incremental Id, so the same packaging may appear more
 * than once for one operation. The outgoing counterpart keeps several more quantity columns.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbOpr_FichaTecnicaProducaoOperacaoEntradaItem", Description = "Tabela de Entrada de Itens de Operação de Ficha Técnica de Produção")]
    public class FichaTecnicaProducaoOperacaoEntradaItemVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cFichaTecnicaProducaoOperacaoEntradaItem", Header = "Código")]
        public Nullable<double> Id { get; set; }

        [BelongsTo(Name = "cFichaTecnicaProducaoOperacao", ForeignKey = "cFichaTecnicaProducaoOperacao")]
        public FichaTecnicaProducaoOperacaoVO FichaTecnicaProducaoOperacao { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// The Description marks this as the requested quantity. It is stored with four decimal
        /// places.
        /// </summary>
        [Column(Name = "Quantidade", Description = "Quantidade solicitada", Header = "Quantidade", Scale = 4, Precision = 15)]
        public decimal Quantidade { get; set; }
    }
}
