// Stand-in for the Ext.NET fluent builders (this.X().FileUploadField().ID(...)...): each builder sets the
// options on a new component and converts to it; and for the progress bar the upload page shows.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ext.Net
{
    public static class BuilderExtensions
    {
        public static BuilderFactory X(this Control control)
        {
            return new BuilderFactory();
        }
    }

    public class BuilderFactory
    {
        public ComponentBuilder<FileUploadField> FileUploadField() => new ComponentBuilder<FileUploadField>(new FileUploadField());

        public ComponentBuilder<ProgressBar> ProgressBar() => new ComponentBuilder<ProgressBar>(new ProgressBar());

        public ComponentBuilder<Checkbox> Checkbox() => new ComponentBuilder<Checkbox>(new Checkbox());

        public ComponentBuilder<TextArea> TextArea() => new ComponentBuilder<TextArea>(new TextArea());
    }

    public class ComponentBuilder<T> where T : Component
    {
        private readonly T component;

        public ComponentBuilder(T component)
        {
            this.component = component;
        }

        public ComponentBuilder<T> ID(string id) { component.ID = id; return this; }

        public ComponentBuilder<T> FieldLabel(string label) { component.FieldLabel = label; return this; }

        public ComponentBuilder<T> Cls(string cls) { component.Cls = cls; return this; }

        public ComponentBuilder<T> IconCls(string iconCls) { component.IconCls = iconCls; return this; }

        public ComponentBuilder<T> Width(int width) { component.Width = Unit.Pixel(width); return this; }

        /// <summary>
        /// Text, ButtonText, EmptyText and MaxLength cast the component, so on a builder of a
        /// component without that option they throw InvalidCastException; Ext.NET's builders offer
        /// each option only on the components that have it.
        /// </summary>
        public ComponentBuilder<T> EmptyText(string text) { ((TextFieldBase)(Component)component).EmptyText = text; return this; }

        public ComponentBuilder<T> MaxLength(int length) { ((TextFieldBase)(Component)component).MaxLength = length; return this; }

        public ComponentBuilder<T> ButtonText(string text) { ((FileUploadField)(Component)component).ButtonText = text; return this; }

        public ComponentBuilder<T> Text(string text) { ((ProgressBar)(Component)component).Text = text; return this; }

        public static implicit operator T(ComponentBuilder<T> builder) => builder.component;
    }

    public class ProgressBar : Component
    {
        public string Text { get; set; }
    }
}
