/*
 * Maps rows of the SPED ICMS table 5.2 in TbCad_EFD_SpedIcmsTabela5_2, keyed by a string code,
 * with a description, a two-character UF and an optional validity window. Display text is the
 * description, and the display expressions are built on a fresh instance.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using Veltatec.Data.Framework.Criteria;
using System.Collections.Generic;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_SpedIcmsTabela5_2", Description = "Tabela SPED ICMS 5.2")]
    public class EfdSpedIcmsTabela5_2VO : PelnoDexEntity
    {

        #region [ Propriedades Pesquisa ]
        /// <summary>
        /// Text key part; codes are matched as exact strings.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cSpedIcmsTabela5_2", Header = "Código")]
        public virtual string Id
        {
            get; set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Length = 500)]
        public virtual string Descricao
        {
            get; set;
        }

        /// <summary>
        /// Limited to 2 characters by the column length.
        /// </summary>
        [Column(Name = "UF", Length = 2)]
        public virtual string UF
        {
            get; set;
        }
        
        /// <summary>
        /// Both ends of the validity window are nullable, so either may be left open.
        /// </summary>
        [Column(Name = "DataVigenciaInicio", Header = "Vigência Ini.", IsNullable = true)]
        public virtual DateTime? DataVigenciaInicio
        {
            get; set;
        }

        [Column(Name = "DataVigenciaFim", Header = "Vigência Fim", IsNullable = true)]
        public virtual DateTime? DataVigenciaFim
        {
            get; set;
        }
        #endregion

        /// <summary>
        /// Null when the description is unset.
        /// </summary>
        public override string DefaultText => Descricao;

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // A new instance rather than this one, so the expressions point at the Id and
                // Descricao properties rather than at this row's values.
                var efdSpedIcmsTabela5_2 = new EfdSpedIcmsTabela5_2VO();

                return ExpressionList.New(
                    () => efdSpedIcmsTabela5_2.Id,
                    () => efdSpedIcmsTabela5_2.Descricao);
            }
        }
    }
}
