/*
 * Links users to projects: each row pairs a ProjetoVO with a UsuarioVO through their foreign keys
 * and records whether that user receives notifications for that project, with only attribute
 * mapping and no logic.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.Projeto
{
    /// <summary>
    /// There is no Id of its own; both references are composite key parts, so a row is identified
    /// by the project and user pair, and IsReceberNotificacoes defaults to false.
    /// </summary>
    [Table(Name = "TbEgn_ProjetoUsuario", Description = "Tabela de Usuário Vinculados à Projetos")]
    public class ProjetoUsuarioVO : PelnoDexEntity
    {
        /// <summary>
        /// Projeto vinculado
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cProjeto", ForeignKey = "cProjeto")]
        public ProjetoVO Projeto { get; set; }

        /// <summary>
        /// Usuário vinculado
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Recebe Notificações
        /// </summary>
        [Column(Name = "IsReceberNotificacoes", Header = "Receber Notificações?", Default = false)]
        public bool IsReceberNotificacoes { get; set; }
    }
}
