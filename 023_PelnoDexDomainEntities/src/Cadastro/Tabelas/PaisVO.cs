/*
 * Maps countries to TbCad_Pais in the dbo schema, with an incremental code, a required name of up
 * to 60 characters and a flag for rows native to the system. The name serves as the display text.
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
    [Table(Name = "TbCad_Pais", Schema = "dbo")]
    public class PaisVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificadores

        /// <summary>
        /// The column description calls this the IBGE country code. It is null until assigned and
        /// settable only inside this class or subclasses.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPais", Header = "Código", Description = "Código do País IBGE")]       
        public double? Id { get; protected set; }

        #endregion

        #region Colunas

        [Column(Name = "Nome", Header = "Pais", Description = "Nome do País", IsNullable = false, Length = 60)]
        public string Nome { get; set; }

        [Column(Name = "Sistema", Header = "Sistema", Description = "Define se o registro é nativo do sistema")]
        public bool Sistema { get; set; }

        #endregion

        #endregion

        #region DefaultText

        public override string DefaultText
        {
            get
            {
                // No fallback to the base text: a null Nome gives a null display text.
                return Nome;
            }
        }

        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Lists the key and Nome, the member DefaultText reads.
                PaisVO entityInstance = this;
                return ExpressionList.New<object>(
                (() => entityInstance.Id),
                (() => entityInstance.Nome)
                );
            }
        }

        #endregion
    }
}
