/*
 * Holds one outgoing line of a FichaTecnicaProducaoOperacaoVO: a packaging and the quantities
 * behind it, with its own incremental Id. It stores the quantity from the FichaTecnica as history,
 * the requested, unit and packaging quantities, the final total used for stock, and whether
 * add-ons changed the line. None of these values is calculated inside this class; it only holds
 * them.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbOpr_FichaTecnicaProducaoOperacaoSaidaItem", Description = "Tabela de Saída de Itens de Operação de Ficha Técnica de Produção")]
    public class FichaTecnicaProducaoOperacaoSaidaItemVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cFichaTecnicaProducaoOperacaoSaidaItem", Header = "Código")]
        public Nullable<double> Id { get; set; }

        [BelongsTo(Name = "cFichaTecnicaProducaoOperacao", ForeignKey = "cFichaTecnicaProducaoOperacao")]
        public FichaTecnicaProducaoOperacaoVO FichaTecnicaProducaoOperacao { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }


        [Column(Name = "QuantidadeFichaTecnica", Header = "Quantidade Ficha",
            Description = "Quantidade do cadastro da Ficha Técnica para histórico", Scale = 4, Precision = 15)]
        public decimal QuantidadeFichaTecnica { get; set; }

        [Column(Name = "QuantidadeSolicitada", Header = "Quantidade Solicitada",
            Description = "Quantidade Solicitada para produção do produto vendido (resultado da produção)", Scale = 4, Precision = 15)]
        public decimal QuantidadeSolicitada { get; set; }

        /// <summary>
        /// The attribute gives 0 as the default here, and QuantidadeEmbalagem gets the same. The
        /// other three quantity columns declare no Default.
        /// </summary>
        [Column(Name = "QuantidadeUnitaria", Header = "Quantidade Unitaria", Default = 0,
            Scale = 4, Precision = 15, Description = "Quantidade Unitária sem multiplação pela quantidade do produto produzido como resultado")]
        public decimal QuantidadeUnitaria { get; set; }

        [Column(Name = "QuantidadeEmbalagem", Header = "Quantidade Embalagem", Scale = 4, Precision = 15,
            Description = "Quantidade Embalagem da embalagem solicitada para fechar o cálculo da Quantidade Total", Default = 0)]
        public decimal QuantidadeEmbalagem { get; set; }

        /// <summary>
        /// The Description names this as the final quantity that stock is calculated from.
        /// </summary>
        [Column(Name = "QuantidadeTotal", Header = "Quantidade Total", 
            Description = "Quantidade Total final (usada para calcular o estoque)", Scale = 4, Precision = 15)]
        public decimal QuantidadeTotal { get; set; }

        /// <summary>
        /// Defaults to false. Its Description says it is set true when add-ons raised or lowered
        /// this item.
        /// </summary>
        [Column(Name = "IsInfluenciadaAdicionais", Header = "IsInfluenciadaAdicionais", Default=false,
             Description = "Definido como TRUE se este item foi influenciado por adicionais para mais ou para menos")]
        public Boolean IsInfluenciadaAdicionais { get; set; }
    }
}
