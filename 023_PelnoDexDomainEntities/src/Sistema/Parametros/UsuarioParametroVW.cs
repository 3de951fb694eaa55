using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Sistema.Parametros
{
    /// <summary>
    /// View para Usuário
    /// </summary>
    [Table(Name = "VwSys_UsuarioParametro", Description = "View de Parâmetros de usuário", IsView = true, Resource = "View.VwSys_UsuarioParametro.sql")]
    public class UsuarioParametroVW : PelnoDexEntity
    {
        /// <summary>
        /// Usuario
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Header = "Código Usuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Header = "Código Usuario")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Código do Vendedor padrão
        /// </summary>
        [Column(Name = "AtendimentoVendedor", Header = "Código Vendedor")]
        public double? AtendimentoVendedor { get; set; }

        /// <summary>
        /// Registradora padrão
        /// </summary>
        [Column(Name = "RegistradoraPadrao", Header = "Registradora Padrão")]
        public double? RegistradoraPadrao { get; set; }
       
    }
}
