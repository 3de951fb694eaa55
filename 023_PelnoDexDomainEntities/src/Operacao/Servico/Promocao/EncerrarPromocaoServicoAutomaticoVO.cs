/*
 * Holds the switch and the daily check time for automatic closing of promotions, stored in
 * TbThr_EncerrarPromocaoServicoAutomatico.
 */
using System;
using Newtonsoft.Json;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Servico.Promocao
{
    [Table(Name = "TbThr_EncerrarPromocaoServicoAutomatico", Description = "Tabela de Configuração de Encerramento Automático de Promoção")]
    public class EncerrarPromocaoServicoAutomaticoVO : PelnoDexEntity
    {
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cEncerrarPromocaoServicoAutomaticoVO", Header = "Código", Description = "Código do Encerrar Promoção Serviço Automático")]
        public double? Id { get; set; }

        [ColumnAttribute(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }

        /// <summary>
        /// A required time of day for the check; for example, 23:00:00 means eleven at night.
        /// </summary>
        [ColumnAttribute(Name = "HoraVerificacao", Header = "Hora da Verificacao", Description = "Hora da Verificação", IsNullable = false)]
        public TimeSpan HoraVerificacao { get; set; }

        /// <summary>
        /// Marked Obsolete, so the C# compiler warns on each use. The link is nullable, so a row
        /// may have no company.
        /// </summary>
        [Obsolete]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsNullable = true)]
        public EmpresaVO Empresa { get; set; }

    }
}
