/*
 * Maps TbCad_UsuarioAcessoRelatorio, the per-user row for a report. It holds whether the user may
 * open the report and whether e-mail sending is on for it.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Relatorio;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe de Cadastro da tabela de Acesso do Usuario ós Relatorios
    /// </summary>
    [Table(Name = "TbCad_UsuarioAcessoRelatorio", 
        Description = "Tabela Acesso a Relatórios")]
    public class UsuarioAcessoRelatorioVO : PelnoDexEntity
    {
        /// <summary>
        /// User and report together are the composite key parts, with no separate Id.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// The report reference is lazy, while the user reference is not marked so.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cRelatorio", ForeignKey = "cRelatorio", Description = "Código do Relatorio", Lazy = true)]
        public RelatorioVO Relatorio { get; set; }

        /// <summary>
        /// Defaults to false, so e-mail sending is off for a new row unless set.
        /// </summary>
        [Column(Name = "IsEnviaEmail", Header = "IsEnviaEmail", Default = false)]
        public bool IsEnviaEmail { get; set; }

        /// <summary>
        /// No Default is declared here, unlike IsEnviaEmail.
        /// </summary>
        [Column(Name = "Permissao", Header = "Permissão", Description = "Permissão de Usuário para acessar o Relatorio")]
        public Boolean Permissao { get; set; }

    }
}
