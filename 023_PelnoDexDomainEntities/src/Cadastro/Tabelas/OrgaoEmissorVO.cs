/*
 * Maps issuing bodies to TbCad_OrgaoEmissor with an incremental code, a required name of up to 60
 * characters and a required abbreviation of up to 10. Each body is shown by its abbreviation
 * alone.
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
    [Table(Name = "TbCad_OrgaoEmissor", Description = "Tabela de Orgãos Emissores")]
    public class OrgaoEmissorVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificador

        /// <summary>
        /// Id is readable anywhere but assignable only inside this class or subclasses.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cOrgaoEmissor", Header = "Código", Description = "Código do Orgão Emissor")]        
        public double? Id { get; protected set; }

        #endregion

        #region Colunas

        [Column(Name = "Nome", Header = "Nome", Description = "Nome", IsNullable = false, Length = 60)]
        public string Nome { get; set; }

        [Column(Name = "Sigla", Header = "Sigla", Description = "Sigla do Orgão Emissor", IsNullable = false, Length = 10)]
        public string Sigla { get; set; }

        #endregion

        #endregion

        #region DefaultText

        public override string DefaultText
        {
            get
            {                
                // Returns Sigla with no fallback, so an unset Sigla gives null.
                return Sigla;
            }
        }

        /// <summary>
        /// Also lists Nome, which DefaultText itself does not read.
        /// </summary>
        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                OrgaoEmissorVO entityInstance = this;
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
