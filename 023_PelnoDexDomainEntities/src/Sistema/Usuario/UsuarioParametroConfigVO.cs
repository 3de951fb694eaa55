/*
 * Maps TbCad_UsuarioParametroConfig, a user's value for one preference parameter within a company.
 * It also implements IParametroConfigVO. Parametro wraps the UsuarioParametro reference, and
 * DefaultText returns the stored value.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe de Cadastro de Preferencia do Usuário 
    /// </summary>
    [Table(Name = "TbCad_UsuarioParametroConfig", Description = "Tabela de Preferências de Usuario")]
    public class UsuarioParametroConfigVO : PelnoDexEntity, IParametroConfigVO
    {
        /// <summary>
        /// Esta propriedade define a Preferência de Usuario
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuarioParametro", ForeignKey = "cUsuarioParametro", Description = "Código da Preferência da Usuario", Lazy = true)]
        public UsuarioParametroVO UsuarioParametro { get; set; }

        /// <summary>
        /// Esta propriedade define o Usuario
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código da Usuario")]
        public UsuarioVO Usuario { get; set; }
        
        /// <summary>
        /// The company is a third composite key part, declared with Default 1.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Default= 1)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Esta propriedade define o valor definido
        /// </summary>
        [Column(Name = "Value", Header = "Valor", Description = "Valor da Preferência", IsNullable = true, Length = 1000)]
        public String Value { get; set; }

        /// <summary>
        /// Returns Value with no fallback, so a row with a null value has null default text.
        /// </summary>
        public override string DefaultText
        {
            get { return Value; }
        }

        #region IParametroConfigVO Members

        public IParametroVO Parametro
        {
            get { return UsuarioParametro; }
            // The setter casts to UsuarioParametroVO, so an IParametroVO of another type throws
            // InvalidCastException. A null value is stored as null.
            set { UsuarioParametro = (UsuarioParametroVO)value; }
        }
        #endregion
    }
}
