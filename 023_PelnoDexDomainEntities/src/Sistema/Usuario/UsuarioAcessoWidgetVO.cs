/*
 * Maps TbCad_UsuarioAcessoWidget, the per-user access row for a widget. It has an incremental Id
 * with a protected setter. UsuarioConfigWidgetVO refers to this entity as its composite key part.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Widget;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe de Cadastro da tabela de Acesso do Usuario ao Widget
    /// </summary>
    [Table(Name = "TbCad_UsuarioAcessoWidget", Description = "Tabela de Cadastro de Acesso do usuario ao Widgets do sistema")]
    public class UsuarioAcessoWidgetVO : PelnoDexEntity
    {
        /// <summary>
        /// Esta propriedade define o código do UsuarioAcesso Widget
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cUsuarioAcessoWidget", Header = "Código", Description = "Código de Acesso do Widget")]
        public Nullable<Double> Id { get; protected set; }

        /// <summary>
        /// This is the only user reference in these access classes that sets IsNullable false.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Together with Usuario this forms the composite key parts. The widget is loaded lazily.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cWidget", ForeignKey = "cWidget", Description = "Código do Widget", Lazy= true)]
        public WidgetVO Widget { get; set; }

        /// <summary>
        /// Defaults to false, so a new row denies the widget.
        /// </summary>
        [Column(Name = "Permissao", Header = "Permissão", Description = "Descrição do Widget", Default = false)]
        public Boolean Permissao { get; set; }

    }
}
