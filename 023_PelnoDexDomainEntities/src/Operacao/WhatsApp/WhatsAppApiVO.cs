/*
 * Maps the TbCad_WhatsAppApi table, tying a required name of up to 150 characters and a required
 * Ide of up to 50 characters to a company.
 */
#region Usings
#region Default

using System;

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Operacao.WhatsApp
{
    [Table(Name = "TbCad_WhatsAppApi", Description = "WhatsApp API")]
    public class WhatsAppApiVO : PelnoDexEntity
    {
        #region Propriedades

        #region BelongsTo

        /// <summary>
        /// Empresa is the only composite key part declared, so the company's code alone identifies
        /// a row.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        #endregion

        #region Columns

        [Column(Name = "Nome", Header = "Nome", IsNullable = false, Description = "Nome", Length = 150)]
        public String Nome { get; set; }

        [Column(Name = "Ide", Header = "Ide", IsNullable = false, Description = "Ide", Length = 50)]
        public String Ide { get; set; }

        #endregion

        #endregion
    }
}
