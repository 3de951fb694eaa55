/*
 * Maps CFOP parameter records, each keyed by Id and holding two flags, IsPrecoCompra and
 * IsPrecoCusto.
 */
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table(Name = "TbCad_EFD_CFOP_Parametros", Description = "Tabela de Cadastro de Parâmetos de CFOP / Natureza de Operações")]
    public class EfdCfopParametrosVO : PelnoDexEntity
    {
        /// <summary>
        /// The double? type lets Id stay null on a new instance. It is declared a CompositeKeyPart,
        /// not an IncrementalKey, and is the only key part here.
        /// </summary>
        [CompositeKeyPart, Column(Name = "cCfopParametros", Header = "Código", Description = "Código da Natureza da Operação")]
        public double? Id { get; set; }

        [Column(Name = "IsPrecoCompra")]
        public bool IsPrecoCompra { get; set; }

        [Column(Name = "IsPrecoCusto")]
        public bool IsPrecoCusto { get; set; }
    }
}
