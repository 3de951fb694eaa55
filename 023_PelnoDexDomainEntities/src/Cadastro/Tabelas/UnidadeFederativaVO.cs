/*
 * Maps federative units to TbCad_UF with an incremental code, a required name of up to 60
 * characters, a two-character abbreviation and a native-row flag. The abbreviation is stored in
 * the UF column and serves as the display text.
 */
#region Usings
#region Default

using System;
using System.Collections.Generic;
using System.Linq.Expressions;

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

using PelnoDex.Domain.Contracts;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Cadastro.Tabelas
{
    [Table(Name = "TbCad_UF", Description = "Descrição das Unidades Federativos")]
    public class UnidadeFederativaVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificador

        /// <summary>
        /// Readable anywhere but settable only inside this class or subclasses; null until keyed.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cUF", Header = "Código", Description = "Código UF")]       
        public double? Id { get; protected set; }

        #endregion

        #region Colunas

        [Column(Name = "Nome", Header = "Nome", Description = "Nome", IsNullable = false, Length = 60)]
        public string Nome { get; set; }

        /// <summary>
        /// Length 2 fits abbreviations such as "SP". The column is not marked required, so Sigla
        /// may be null.
        /// </summary>
        [Column(Name = "UF", Header = "Sigla", Description = "Sigla do Estado", Length = 2)]
        public string Sigla { get; set; }

        [Column(Name = "Sistema", Header = "Sistema", Description = "Define se o registro é nativo do sistema")]
        public bool Sistema { get; set; }

        #endregion

        #endregion

        #region DefaultText

        public override string DefaultText
        {
            get
            {
                // Returns Sigla with no fallback, so a row without an abbreviation shows null.
                return Sigla;
            }
        }

        /// <summary>
        /// Nome is listed even though DefaultText reads only Sigla.
        /// </summary>
        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                UnidadeFederativaVO entityInstance = this;
                return ExpressionList.New<object>(
                (() => entityInstance.Id),
                (() => entityInstance.Nome),
                (() => entityInstance.Sigla)
                );
            }
        }

        #endregion
    }
}
