/*
 * Maps the view named in the Table attribute, whose SQL comes from the VwCad_ProdutoEmbalagem.sql
 * resource, and inherits every packaging column, subquery and display text rule from
 * ProdutoEmbalagemVO, adding a promotion flag and a promotion item code.
 */
using Newtonsoft.Json;
using Veltatec.Data.Framework;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwCad_ProdutoEmbalagem", IsView = true, Resource = "VwCad_ProdutoEmbalagem.sql")]
    public class ProdutoEmbalagemVW : ProdutoEmbalagemVO
    {
        [Column(Name = "IsPromocaoAtiva", Header = "Promoção Ativa?", Default = false)]
        public bool IsPromocaoAtiva { get; set; }

        /// <summary>
        /// Nullable double, matching the key type used for Id.
        /// </summary>
        [Column(Name = "cPromocaoItem", Header = "Código no Item da Promoção")]
        public double? PromocaoItemId { get; set; }
    }
}
