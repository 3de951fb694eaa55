/*
 * Maps companies to TbCad_Empresa with an incremental code, a required unique link to a
 * legal-entity person, a contract string and an optional logo image. GetId derives the key text
 * from Id. DefaultText derives the display name from the person's NomeRazao, and
 * DefaultTextExpressions lists the members that text reads. The class extends
 * PelnoDexPersistableEntity rather than PelnoDexEntity.
 */
#region Usings
#region Default

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;

using Newtonsoft.Json;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Cadastro.Tabelas
{
    [Table(Name = "TbCad_Empresa", Description = "Tabela de Cadastro de Empresa")]
    public class EmpresaVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Passes the nullable double Id to FormaterUtils.FormatInteger and returns that string as
        /// the key text.
        /// </summary>
        public override String GetId => Veltatec.Base.Utils.FormaterUtils.FormatInteger(Id);

        #region Propriedades

        #region Identificadores

        [IncrementalKey]
        [Column(Name = "cEmpresa", Header = "Código", Description = "Código da Empresa")]
        public double? Id { get; set; }

        #endregion

        #region BelongsTo

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente Jurídica", IsNullable = false, IsUnique = true)]
        public PessoaJuridicaVO PessoaJuridica { get; set; }

        #endregion

        #region Columns

        /// <summary>
        /// Required contract column declaring an empty-string default and stored as non-Unicode
        /// text.
        /// </summary>
        [Column(Name = "Contrato", Header = "Contrato", IsNullable = false, Default = "", DbType = DbType.AnsiString)]
        public String Contrato { get; set; }

        /// <summary>
        /// Left out of Newtonsoft JSON output by JsonIgnore and marked non-serializable in the
        /// mapping, so the binary logo is excluded from both.
        /// </summary>
        [JsonIgnore]
        [Column(Name = "LogoImage", Header = "Logo", IsMax = true, DbType = DbType.Binary, IsNullable = true, IsSerializable = false)]
        public Byte[] LogoImage { get; set; }
        #endregion
        #endregion

        #region DefaultText

        /// <summary>
        /// Each ?. step yields null when PessoaJuridica or Pessoa is missing, and base.DefaultText
        /// is then used instead.
        /// </summary>
        public override String DefaultText => (PessoaJuridica?.Pessoa?.NomeRazao) ?? base.DefaultText;

        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                EmpresaVO entityInstance = this;
                return ExpressionList.New(
                (() => entityInstance.Id),
                (() => entityInstance.PessoaJuridica.Pessoa.NomeRazao)
                );
            }
        }

        #endregion
    }
}
