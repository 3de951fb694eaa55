/*
 * Maps an agenda appointment to the table TbOpr_AgendaCompromisso through the Veltatec attributes.
 * The key is a numeric Id marked as incremental, with a protected setter so code outside the class
 * hierarchy cannot assign it. Empresa is marked as a composite key part, while Usuario and
 * Operacao are plain references. The remaining columns hold a title of up to 100 characters, start
 * and end timestamps that keep the time of day, an all-day flag, a nullable note of up to 1000
 * characters and an inactive flag. AgendaId, IsDiaTodo and IsInativo declare column defaults of 1,
 * false and false.
 */
using Veltatec.Data.Framework.Attributes;

using System;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Agenda
{
    /// <summary>
    /// Tabela de Compromissos da Agenda
    /// </summary>
    [Table(Name = "TbOpr_AgendaCompromisso", Description = "Tabela de Compromissos da Agenda")]
    public class AgendaCompromissoVO: PelnoDexEntity
    {
        #region Propriedades de Chave

        /// <summary>
        /// Código do Compromisso
        /// </summary>
        [Column(Name = "cAgendaCompromisso", Header = "Código", Description = "Código do Compromisso")]
        [IncrementalKey]
        public double? Id { get; protected set; }

        /// <summary>
        /// Código da Empresa
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        [CompositeKeyPart]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Código do Usuário
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Código de Operação
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código de Operação")]
        public OperacaoVO Operacao { get; set; }
        #endregion

        /// <summary>
        /// Código da Agenda
        /// </summary>
        [Column(Name = "AgendaId", Header = "Código Agenda", Description = "Código da Agenda", Default = 1)]
        public double AgendaId { get; set; }
        
        /// <summary>
        /// Título
        /// </summary>
        [Column(Name = "Titulo", Header = "Título", Description = "Título", Length = 100)]
        public string Titulo { get; set; }
        
        /// <summary>
        /// Data de Inicio
        /// </summary>
        [Column(Name = "DataInicio", Header = "Data Inicio", IsOnlyDatePart = false, Description = "Data de Inicio")]
        public DateTime? DataInicio { get; set; }
        
        /// <summary>
        /// Data de Final
        /// </summary>
        [Column(Name = "DataFinal", Header = "Data Final", IsOnlyDatePart = false, Description = "Data de Final")]
        public DateTime? DataFinal { get; set; }
        
        /// <summary>
        /// Dia Todo?
        /// </summary>
        [Column(Name = "IsDiaTodo", Header = "Dia Todo?", Description = "Dia Todo?", Default = false)]
        public bool? IsDiaTodo { get; set; }
        
        /// <summary>
        /// Observação
        /// </summary>
        [Column(Name = "Observacao", Header = "Observacao", IsNullable = true, Description = "Observação", Length = 1000)]
        public string Observacao { get; set; }
        
        /// <summary>
        /// Ativo?
        /// </summary>
        [Column(Name = "IsInativo", Header = "Ativo?", Default = false)]
        public bool IsInativo { get; set; }
        #region Outros

        /// <summary>
        /// The display text is the title as stored, with no fallback, so an appointment without a
        /// title shows null or empty text.
        /// </summary>
        public override string DefaultText { get { return Titulo; } }

        #endregion
    }
}
