using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe de Cadastro da tabela de Acesso do Usuario ós Menu / Preferencias de Empresa
    /// </summary>
    [Table(Name = "VwCad_UsuarioAcessoPreferenciaEmpresa", 
        Description = "View para vincular Menu com Preferencias de Empresa",
        IsView = true, Resource = "View.VwCad_UsuarioAcessoPreferenciaEmpresa.sql")]
    public class UsuarioAcessoPreferenciaEmpresaVW : UsuarioAcessoMenuVO
    {
    }
}
