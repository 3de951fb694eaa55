/*
 * Describes an origin item for price formation on a supplier invoice. It holds the packaging,
 * quantity and gross unit price, plus the freight, other expenses, discount and tax figures (ICMS,
 * ICMS ST, MVA, pauta, FCP ST, IPI, PIS, COFINS). Implementers are both entities and managed
 * entities, and every figure except Id is a non-nullable Decimal.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Enums.Compra;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor {
    public interface IFormacaoPrecoItemOrigem : IEntity, IManagedEntity {
        /// <summary>
        /// Only Id is nullable, so an item can exist before it is given an Id.
        /// </summary>
        Double? Id { get; set; }
        ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        Decimal Quantidade { get; set; }
        Decimal ValorUnitarioBruto { get; set; }

        Decimal FreteValor { get; set; }
        Decimal OutrasDespesas { get; set; }
        Decimal DescontoValor { get; set; }

        /// <summary>
        /// Rates and amounts are separate members, such as IcmsStPercentual beside IcmsStValor and
        /// IpiPercentual beside IpiValor, so an item can carry both.
        /// </summary>
        Decimal IcmsPercentual { get; set; }
        Decimal IcmsDesoneradoValor { get; set; }
        Decimal ReducaoIcmsPercentual { get; set; }
        Decimal ReducaoIcmsStPercentual { get; set; }
        Decimal IcmsStCreditoPercentual { get; set; }
        Decimal IcmsStPercentual { get; set; }
        Decimal IcmsStValor { get; set; }
        Decimal MvaPercentual { get; set; }
        Decimal PautaValor { get; set; }
        Decimal FcpStValor { get; set; }
        Decimal IpiPercentual { get; set; }
        Decimal IpiValor { get; set; }
        Decimal PisPercentual { get; set; }
        Decimal CofinsPercentual { get; set; }
    }
}
