/*
 * Maps a membership row that links one chat group to one user. There is no separate code column:
 * both required references are marked as composite key parts, so the pair of group and user codes
 * identifies a row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.Chat
{
    [Table(Name = "TbCad_ChatGrupoUsuario", Description = "Tabela de Grupo Usuário")]
    public class ChatGrupoUsuarioVO : PelnoDexEntity
    {

        /// <summary>
        /// Both references set IsNullable to false, as each is part of the key.
        /// </summary>
        [BelongsTo(Name = "cChatGrupo", ForeignKey = "cChatGrupo", Description = "Código do Grupo", IsNullable = false)]
        [CompositeKeyPart]
        public ChatGrupoVO ChatGrupo { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Grupo", IsNullable = false)]
        [CompositeKeyPart]
        public UsuarioVO Usuario { get; set; }
    }
}
