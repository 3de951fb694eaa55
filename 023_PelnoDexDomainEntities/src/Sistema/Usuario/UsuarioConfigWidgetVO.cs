/*
 * Maps TbSys_UsuarioWidgetConfig, a user's display settings for one widget access row.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;


namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    [Table(Name = "TbSys_UsuarioWidgetConfig", Description = "Tabela de Widgets Escolhidos pelo Usuario")]
    public class UsuarioConfigWidgetVO : PelnoDexEntity
    {
        /// <summary>
        /// Its only key part is the access row. The user and widget are reached through
        /// UsuarioAcessoWidgetVO.
        /// </summary>
        [CompositeKeyPart] 
        [BelongsTo(Name = "cUsuarioAcessoWidget", ForeignKey = "cUsuarioAcessoWidget", Description = "Código do Widget", Lazy= true)]
        public UsuarioAcessoWidgetVO UsuarioAcessoWidget { get; set; }

        [Column(Name = "Exibir", Header="Exibir", Description = "Exibir Widget?", Default = false)]
        public Boolean Exibir { get; set; }

        /// <summary>
        /// Column and position are nullable ints, so null means no placement has been stored.
        /// </summary>
        [Column(Name = "ColumnIndex", IsNullable = true)]
        public Int32? ColumnIndex { get; set; }

        [Column(Name = "Position", IsNullable = true)]
        public Int32? Position { get; set; }

        /// <summary>
        /// Holds unbounded text via IsMax and may be null.
        /// </summary>
        [Column(Name="ConfigJson", IsMax = true, IsNullable = true)]
        public String ConfigJson { get; set; }

    }
}
