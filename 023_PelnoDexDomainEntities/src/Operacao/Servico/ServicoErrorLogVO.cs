/*
 * Logs a failure of a background service, one row per error in TbOpr_ServicoErrorLog. Each row
 * holds when it happened, which service by enum code, an optional company, and a note of up to
 * 1000 characters.
 */
using System;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Servico;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Servico
{
    [Table(Name = "TbOpr_ServicoErrorLog", Description = "Tabela de Log de Erro do Serviço")]
    public class ServicoErrorLogVO : PelnoDexEntity
    {
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cServicoErrorLog", Header = "Código", Description = "Código do Log de Erro")]
        public double? Id { get; set; }

        /// <summary>
        /// The company is nullable, so errors that belong to no company can still be logged.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsNullable = true)]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "DataError", Header = "Data Erro", Description = "Data do Erro", IsOnlyDatePart = false)]
        public DateTime DataError { get; set; }

        /// <summary>
        /// Stored in column CodigoServico even though the property is named ServicoId; it holds a
        /// ServicoCodigoEnum value and is mapped as a plain column, not a BelongsTo link.
        /// </summary>
        [Column(Name = "CodigoServico", Header = "Código Serviço", Description = "Código do Serviço", IsNullable = false)]
        public ServicoCodigoEnum ServicoId { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Description = "Observação do Serviço", IsNullable = true, Length = 1000)]
        public string Observacao { get; set; }

    }
}
