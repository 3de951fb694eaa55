using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe de Cadastro da tabela de Acesso do Usuario ós Menu / Preferencias de Usuario
    /// </summary>
    [Table(Name = "VwCad_UsuarioAcessoPreferenciaUsuario",
           Description = "View para vincular Menu com Preferencias de usuarios",
        IsView = true, Resource = "View.VwCad_UsuarioAcessoPreferenciaUsuario.sql")]
    public class UsuarioAcessoPreferenciaUsuarioVW : UsuarioAcessoMenuVO
    {

    }
}
