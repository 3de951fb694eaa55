/*
 * Maps a financial record header that holds only its key, its owning EmpresaVO and a timestamp.
 * CentroCustoRateioVO rows reference it through cRegistroFinanceiro.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro
{
    /// <summary>
    /// TbFin_RegistroFinanceiro
    /// </summary>
    [Table(Name = "TbFin_RegistroFinanceiro", Description = "Tabela de Registro Financeiro")]
    public class RegistroFinanceiroVO : PelnoDexEntity
    {
        #region Atributos
        /// <summary>
        /// As in CentroCustoRateioVO, the key setter is protected and Id is null on a new instance.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cRegistroFinanceiro", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Empresa is flagged as a key part, so a record's identity combines the company with Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "DataHora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }
        #endregion
    }
}
