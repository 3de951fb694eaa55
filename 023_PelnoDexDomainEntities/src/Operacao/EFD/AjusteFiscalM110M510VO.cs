/*
 * Maps one fiscal adjustment header per row of TbOpr_AjusteFiscalM110M510. Each row belongs to a
 * company and carries the adjustment type, a code, a document number, an optional description and
 * an optional date. AjusteFiscalM115M515VO rows point back to it through cAjusteFiscalM110M510.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
    [Table(Name = "TbOpr_AjusteFiscalM110M510", Description = "Ajuste Fiscal M110/M510")]
    public class AjusteFiscalM110M510VO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cAjusteFiscalM110M510", Header = "AjusteFiscalM110M510")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The company reference is flagged as a composite key part alongside the incremental Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name   = "cEmpresa",
                  ForeignKey = "cEmpresa",
                  Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "TipoAjuste", Header = "Tipo ajuste")]
        public IndicadorTipoAjusteEnum TipoAjuste { get; set; }

        /// <summary>
        /// Declared with length 2, so the column holds at most two characters.
        /// </summary>
        [Column(Name = "CodigoAjuste", Header = "Código do ajuste", Length = 2)]
        public string CodigoAjuste { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Número do documento", Length = 200)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "DescricaoAjuste", Header = "Descrição Ajuste", IsNullable = true, Length = 200)]
        public string DescricaoAjuste { get; set; }

        /// <summary>
        /// Nullable and marked IsOnlyDatePart, so only the calendar date is kept, and an adjustment
        /// may have no date.
        /// </summary>
        [Column(Name = "DataAjuste", Header = "Data Ajuste", IsOnlyDatePart = true)]
        public DateTime? DataAjuste { get; set; }

    }
}
