/*
 * Maps one row of TbSys_Session, a stored session keyed by SessionId together with
 * ApplicationName. It keeps creation, expiry and lock times, lock id, timeout, lock flag and
 * flags, plus the session items as unbounded ANSI text. SessionObject has no Column attribute and
 * sits beside the mapped values.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Data;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Sistema
{
    /// <summary>
    /// Classe que define os atributos de uma Sessão
    /// </summary>
    [Table(Name = "TbSys_Session", Description = "Tabela de Sessões")]
    public class SessionVO: PelnoDexEntity
    {

        /// <summary>
        /// Esta propriedade define o código da Sessão
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "SESSIONID", Length = 50)]
        public String SessionId { get; set; }

        /// <summary>
        /// ApplicationName is a composite key part next to SessionId, so the same session id may
        /// appear once for each application name.
        /// </summary>
        [CompositeKeyPart()]
        [Column(Name = "APPLICATIONNAME", Length = 255)]
        public String  ApplicationName { get; set; }

        /// <summary>
        /// The date columns are non-nullable DateTime and keep the time of day; an unset one holds
        /// DateTime.MinValue.
        /// </summary>
        [Column(Name = "CREATED", IsOnlyDatePart = false)]
        public DateTime Created { get; set; }
        [Column(Name = "EXPIRES", IsOnlyDatePart = false)]
        public DateTime Expires { get; set; }
        [Column(Name = "LOCKDATE", IsOnlyDatePart = false)]
        public DateTime LockDate { get; set; }
        /// <summary>
        /// LockId and Timeout are doubles with scale 0, so only whole-number values fit these
        /// columns.
        /// </summary>
        [Column(Name = "LOCKID", Precision=18, Scale=0)]
        public Double  LockId { get; set; }
        [Column(Name = "TIMEOUT", Precision = 18, Scale = 0)]
        public double Timeout { get; set; }
        [Column(Name = "LOCKED")]
        public Boolean Locked { get; set; }

        [Column(Name = "SESSIONITEMS", DbType = DbType.AnsiString, IsNullable = true)]
        public String SessionItems { get; set; }
        [Column(Name = "FLAGS")]
        public Int32 Flags { get; set; }

        /// <summary>
        /// Has no Column attribute, so it is not one of the table's declared columns.
        /// </summary>
        public Object SessionObject { get; set; }

    }
}
