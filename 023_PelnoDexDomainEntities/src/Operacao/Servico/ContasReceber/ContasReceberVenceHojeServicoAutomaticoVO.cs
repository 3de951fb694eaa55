/*
 * Holds a company's settings for automatic notices about receivables due today. It has a master
 * switch, a switch for each channel (email and Ralbeto), the time of day for the check, the email
 * subject and body, and the Ralbeto text. It is stored in
 * TbThr_ContasReceberVenceHojeServicoAutomatico.
 */
using System;
using Newtonsoft.Json;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Servico.ContasReceber
{
    [Table(Name = "TbThr_ContasReceberVenceHojeServicoAutomatico", Description = "Tabela de Configuração de Envio Automático de Vencimento de Contas a Receber")]
    public class ContasReceberVenceHojeServicoAutomaticoVO : PelnoDexEntity
    {
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cContasReceberVenceHojeServicoAutomaticoVO", Header = "Código", Description = "Código do CR Vence Hoje Serviço Automático")]
        public double? Id { get; protected set; }
        
        /// <summary>
        /// IsAtivo turns the whole service on or off; IsAtivoEmail and IsAtivoRalbeto pick the channels
        /// within it.
        /// </summary>
        [ColumnAttribute(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }

        [ColumnAttribute(Name = "IsAtivoEmail", Header = "Ativo?", Default = false)]
        public bool IsAtivoEmail { get; set; }

        [ColumnAttribute(Name = "IsAtivoRalbeto", Header = "Ativo?", Default = false)]
        public bool IsAtivoRalbeto { get; set; }
        
        /// <summary>
        /// This is a required time of day held as a TimeSpan, not a date: for example, 08:30:00
        /// means half past eight.
        /// </summary>
        [ColumnAttribute(Name = "HoraVerificacao", Header = "Hora da Verificacao", Description = "Hora da Verificação", IsNullable = false)]
        public TimeSpan HoraVerificacao { get; set; }

        /// <summary>
        /// Corpo is the email body with no length limit; MensagemRalbeto is capped at 1000 characters
        /// to fit the RalbetoVO message column.
        /// </summary>
        [ColumnAttribute(Name = "Corpo", Header = "Corpo", Description = "Corpo da Mensagem", IsNullable = true, IsMax = true)]
        public string Corpo { get; set; }

        [ColumnAttribute(Name = "MensagemRalbeto", Header = "Corpo", Description = "Corpo da Mensagem", IsNullable = true, Length = 1000)]
        public string MensagemRalbeto { get; set; }

        /// <summary>
        /// The subject shares the 1000-character limit of MensagemRalbeto.
        /// </summary>
        [ColumnAttribute(Name = "Assunto", Header = "Assunto", Description = "Corpo do Assunto", IsNullable = true, Length = 1000)]
        public string Assunto { get; set; }

        /// <summary>
        /// The company link is declared without IsUnique, unlike the one in
        /// ImpressaoComandaAutomaticoVO, so this mapping does not limit a company to one row.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }
    }
}
