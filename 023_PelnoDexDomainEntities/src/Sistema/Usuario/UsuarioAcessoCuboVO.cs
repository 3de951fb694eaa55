/*
 * Maps TbCad_UsuarioAcessoCubo, a link that says whether a user may access a given cube. It has an
 * incremental Id, and the Usuario and Cubo references form composite key parts.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.BI;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe de Cadastro da tabela de Acesso do Usuario ao Cubo
    /// </summary>
    [Table(Name = "TbCad_UsuarioAcessoCubo", Description = "Tabela de Cadastro de Acesso do usuario aos Cubos do sistema")]
    public class UsuarioAcessoCuboVO : PelnoDexEntity
    {
        /// <summary>
        /// Esta propriedade define o código do UsuarioAcesso Cubo
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cUsuarioAcessoCubo", Header = "Código", Description = "Código de Acesso do Cubo")]
        public Nullable<Double> Id { get; protected set; }

        /// <summary>
        /// The user and cube together form the composite key parts, so each pair maps to one row.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuario")]
        public UsuarioVO Usuario { get; set; }

        [CompositeKeyPart()]
        [BelongsTo(Name = "cCubo", ForeignKey = "cCubo", Description = "Código do Cubo")]
        public CuboVO Cubo { get; set; }

        /// <summary>
        /// Defaults to false, so a new link denies access until Permissao is set.
        /// </summary>
        [Column(Name = "Permissao", Header = "Permissão", Description = "Descrição do Cubo", Default = false)]
        public Boolean Permissao { get; set; }


    }
}
