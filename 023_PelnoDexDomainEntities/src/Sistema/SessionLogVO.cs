/*
 * Maps one row of TbSys_SessionLog, a log entry about a session. It stores the user and company as
 * copied codes and names in plain columns rather than BelongsTo references, so a log row keeps its
 * values on its own. It also holds the session id, an optional note and a timestamp that keeps the
 * time of day.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Sistema
{
    /// <summary>
    /// Classe de Log de Sessões
    /// </summary>
    [Table(Name = "TbSys_SessionLog", Description = "Tabela de Log de Sessões")]
    public class SessionLogVO : PelnoDexEntity
    {
        /// <summary>
        /// Esta propriedade define o código da Sessão
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cSessionLog")]
        public Nullable<Double> Id { get; set; }

        /// <summary>
        /// This is a plain nullable code, not a reference to a user entity, so nothing is loaded or
        /// checked through it.
        /// </summary>
        [Column(Name = "UsuarioCodigo")]
        public Nullable<Double> UsuarioCodigo { get; set; }        
        [Column(Name = "UsuarioLogin", Length = 60)]
        public String UsuarioLogin { get; set; }

        /// <summary>
        /// As with the user fields, the company is kept as a copied code and name.
        /// </summary>
        [Column(Name = "EmpresaCodigo")]
        public Nullable<Double> EmpresaCodigo { get; set; }
        [Column(Name = "EmpresaNome", Length = 100)]
        public String EmpresaNome { get; set; }

        [Column(Name = "SessionId", Length = 60)]
        public String SessionId { get; set; }

        /// <summary>
        /// Para mensagens de erro
        /// </summary>
        [Column(Name = "Observacao", Length = 500, IsNullable = true)]
        public String Observacao { get; set; }

        /// <summary>
        /// With IsOnlyDatePart false, the time of day is kept as well as the date.
        /// </summary>
        [Column(Name = "DataHora", IsOnlyDatePart = false)]
        public DateTime? DataHora { get; set; }

    }

}
