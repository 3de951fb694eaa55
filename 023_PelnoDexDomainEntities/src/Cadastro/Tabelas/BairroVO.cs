/*
 * Maps neighbourhoods to TbCad_Bairro with an incremental code, a required unique name of up to 60
 * characters and a deprecated flag, and builds their display text from the name.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.Tabelas
{
    [Table(Name = "TbCad_Bairro", Description = "Descrição de Bairros")]
    public class BairroVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificadores

        /// <summary>
        /// Id can be read anywhere but set only by this class or subclasses; it is null for a row
        /// not yet keyed.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cBairro", Header = "Código", Description = "Código do Bairro")]
        public double? Id { get; protected set; }

        #endregion

        #region Colunas

        [Column(Name = "Nome", Header = "Nome", Description = "Nome do Bairro", IsNullable = false, IsUnique = true, Length = 60)]
        public string Nome { get; set; }

        /// <summary>
        /// Marked IsDeprecated in the mapping and Obsolete in C#, so any code that reads or writes
        /// it gets a compiler warning.
        /// </summary>
        [Column(Name = "NomeLivre", Header = "Nome Livre", Description = "Nome livre do Bairro", IsNullable = false, IsDeprecated = true)]
        [System.Obsolete]
        public bool NomeLivre { get; set; }

        #endregion

        #endregion

        #region DefaultText
        public override string DefaultText
        {
            get
            {
                // Falls back to the base text only when Nome is null; an empty Nome is returned as
                // is.
                return Nome ?? base.DefaultText;

            }
        }

        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Lists the key and Nome, matching what DefaultText reads.
                BairroVO entityInstance = this;
                return ExpressionList.New<object>(
                (() => entityInstance.Id),
                (() => entityInstance.Nome)
                );
            }
        }

        #endregion
    }
}
