/*
 * Exposes the VwOpr_ChatGrupoUltimaMensagem view, defined by its SQL resource. It inherits every
 * mapping of ChatGrupoUsuarioVO and adds one UltimaMensagem column.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Chat.Views
{
    [Table(
        Name = "VwOpr_ChatGrupoUltimaMensagem",
        Description = "View de Últimas Mensagens de Chat Por Grupo ",
        IsView = true,
        Resource = "View.VwOpr_ChatGrupoUltimaMensagem.sql"
    )]
    public class ChatGrupoUltimaMensagemVW : ChatGrupoUsuarioVO
    {
        #region Propriedades

        /// <summary>
        /// UltimaMensagem is a non-nullable double, so a null from the view has no null
        /// representation in this property.
        /// </summary>
        [Column(
           Name = "UltimaMensagem",
           Header = "Última Mensagem"
       )]
        public double UltimaMensagem { get; set; }

        #endregion Propriedades
    }
}
