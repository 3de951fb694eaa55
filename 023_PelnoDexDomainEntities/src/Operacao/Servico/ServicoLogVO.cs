/*
 * Logs a service activation, one row per entry in TbOpr_ServicoLog: the activation time, the
 * service name as text, an optional company, and an observation.
 */
using System;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Servico
{
    [Table(Name = "TbOpr_ServicoLog", Description = "Tabela de Log de Serviço")]
    public class ServicoLogVO : PelnoDexEntity
    {
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cServicoLog", Header = "Código", Description = "Código do Log")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsNullable = true)]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "DataAtivacao", Header = "Data Ativação", Description = "Data de Ativação", IsOnlyDatePart = false)]
        public DateTime DataAtivacao { get; set; }

        /// <summary>
        /// Unlike ServicoErrorLogVO, this log names the service by free text of up to 400
        /// characters rather than by ServicoCodigoEnum.
        /// </summary>
        [Column(Name = "NomeServico", Header = "Nome Serviço", Description = "Nome do Serviço", IsNullable = false, Length = 400)]
        public string NomeServico { get; set; }

        /// <summary>
        /// No Length is given here, unlike the 1000-character note in ServicoErrorLogVO.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Description = "Observação do Serviço", IsNullable = true)]
        public string Observacao { get; set; }
    }
}
