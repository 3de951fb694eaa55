/*
 * Holds one packaging line of a FichaTecnicaProducaoVO with its quantity. Each line has its own
 * incremental Id and refers to its parent through cFichaTecnicaProducao, so one parent can list
 * many packagings.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbCad_FichaTecnicaProducaoEmbalagem", Description = "Tabela de Embalagens de Fichas Técnicas de Produção")]
    public class FichaTecnicaProducaoEmbalagemVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cFichaTecnicaProducaoEmbalagem", Header = "Código")]
        public Nullable<double> Id { get; set; }

        [BelongsTo(Name = "cFichaTecnicaProducao", ForeignKey = "cFichaTecnicaProducao")]
        public FichaTecnicaProducaoVO FichaTecnicaProducao { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Precision 15 and Scale 4 allow four decimal places, as in 0.2500.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Scale = 4, Precision = 15)]
        public decimal Quantidade { get; set; }
    }
}
