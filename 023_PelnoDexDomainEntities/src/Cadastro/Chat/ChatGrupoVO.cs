/*
 * Maps a chat group record with an incremental code and a required description of up to 60
 * characters; that description is also the group's default text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Chat
{
    /// <summary>
    /// Declares a named index over the Descricao column.
    /// </summary>
    [NamedIndex(Name = "IDX_Descricao_CUSTOM_INDEX", Fields = "Descricao")]
    [Table(Name = "TbCad_ChatGrupo", Description = "Tabela de Cadastro de Grupos")]
    public class ChatGrupoVO : PelnoDexEntity
    {

        /// <summary>
        /// The protected setter lets outside code read the key but not assign it.
        /// </summary>
        [IncrementalKey, Column(Name = "cChatGrupo", Header = "Código", Description = "Código do Grupo")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grupo", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Returns Descricao unchanged, so a group with no description yet yields null.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }

    }
}
