/*
 * Maps the product-packaging table for a lookup screen. It takes every packaging column from
 * ProdutoEmbalagemVO and adds one nullable flag.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.CalreLia
{
    [Table(Name = "TbCad_ProdutoEmbalagem", Description = "View de Consulta de Produtos", IsNotDefinition = true)]
    public class CalreLiaConsultaProdutoEmbalagemVC : ProdutoEmbalagemVO
    {
        /// <summary>
        /// IsAppComputed is set here and on no other column in this document, and the property is a
        /// nullable bool, so it can be left unset.
        /// </summary>
        [Column(Name = "FiltroSemRegraCalreLia", IsAppComputed = true)]
        public bool? FiltroSemRegraCalreLia { get; set; }
    }
}
