/*
 * Maps TbCad_UsuarioAcessoEmpresa, the user-to-company access link with a Permissao flag.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Unlike the cube and widget links, this class declares no incremental Id.
    /// </summary>
    [Table(Name = "TbCad_UsuarioAcessoEmpresa", Description = "Tabela de Cadastro de Acesso do Usuario às Empresas")]
    public class UsuarioAcessoEmpresaVO : PelnoDexEntity
    {
        /// <summary>
        /// Its only key parts are these two references.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }

        [CompositeKeyPart()]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }


        /// <summary>
        /// No Default is declared here, unlike UsuarioAcessoCuboVO.Permissao.
        /// </summary>
        [Column(Name = "Permissao", Header = "Permissão", Description = "Permissão de Usuário para Acessar a Empresa")]
        public Boolean Permissao { get; set; }
    }
}
