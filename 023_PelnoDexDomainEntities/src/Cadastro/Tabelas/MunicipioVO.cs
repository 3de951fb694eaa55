/*
 * Maps municipalities to TbCad_Municipio with an incremental code, a name, a state abbreviation
 * column and a flag for rows native to the system. Optional links to a federative unit and a
 * country complete the row. The display text joins the name and the abbreviation.
 */
#region Usings
#region Default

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
    [Table(Name = "TbCad_Municipio", Description = "Descrição dos Municipios")]
    public class MunicipioVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificadores

        /// <summary>
        /// Readable anywhere but assignable only inside this class or subclasses; null until keyed.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cMunicipio", Header = "Código", Description = "Código do Municipio")]
        public double? Id { get; protected set; }

        #endregion

        #region Colunas

        [Column(Name = "Nome", Header = "Nome", Description = "Nome")]
        public string Nome { get; set; }

        /// <summary>
        /// Sigla is stored in a column named UF, while the UF property below is a separate
        /// reference through cUF. Nothing in this class keeps the two in step.
        /// </summary>
        [Column(Name = "UF", Header = "Sigla", Description = "Sigla do Estado")]
        public string Sigla { get; set; }

        [BelongsTo(Name = "cUF", ForeignKey = "cUF", Description = "Código da UF", IsNullable = true)]
        public UnidadeFederativaVO UF { get; set; }

        [BelongsTo(Name = "cPais", Header = "País", ForeignKey = "cPais", Description = "Código do pais", IsNullable = true)]
        public PaisVO Pais { get; set; }

        [Column(Name = "Sistema", Header = "Sistema", Description = "Define se o registro é nativo do sistema")]
        public bool Sistema { get; set; }

        #endregion

        #endregion

        #region DefaultText

        public override string DefaultText
        {
            get
            {
                // Null parts format as empty text: Nome "Campinas" and Sigla "SP" give "Campinas -
                // SP", and both null give " - ".
                return string.Format("{0} - {1}", Nome, Sigla);
            }
        }

        /// <summary>
        /// Lists Id, Nome and Sigla; the UF and Pais references are not read by DefaultText.
        /// </summary>
        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                MunicipioVO entityInstance = this;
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
