using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Parametros;

namespace PelnoDex.Domain.Entities.Sistema.Empresa
{
    /// <summary>
    /// Classe que representa a tabela de preferências da Empresa (<see cref="EmpresaParametroVO"/>)
    /// </summary>
    [Table(Name = BaseVO.PrefixoTabela + "Cad_EmpresaParametroConfig", Description = "Tabela de Preferências de Empresa")]
    public class EmpresaParametroConfigVO : PelnoDexEntity, IParametroConfigVO
    {
        #region Propriedades

        /// <summary>
        /// Gets or sets um objeto que representa a preferência da Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresaParametro", ForeignKey = "cEmpresaParametro", Description = "Código da Preferência da Empresa", Lazy = true)]
        public EmpresaParametroVO EmpresaParametro { get; set; }

        /// <summary>
        /// Gets or sets um objeto que representa a Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Gets or sets o valor que será salvo para a preferência da empresa
        /// </summary>
        [Column(Name = "Value", Header = "Valor", Description = "Valor da Preferência", IsNullable = true, Length = 1000)]
        public string Value { get; set; }

        /// <summary>
        /// Gets texto padrão da preferência da Empresa
        /// </summary>
        public override string DefaultText => Value;

        /// <summary>
        /// Gets or sets o parâmetro associado a configuração geral
        /// </summary>
        public IParametroVO Parametro
        {
            // Reads back as the interface type; nothing is converted, the same instance is
            // returned.
            get => EmpresaParametro;

            // The cast throws InvalidCastException for any IParametroVO that is not an
            // EmpresaParametroVO, so only company preferences may be assigned here; null passes
            // through and clears the link.
            set => EmpresaParametro = (EmpresaParametroVO)value;
        }
        #endregion

    }
}
