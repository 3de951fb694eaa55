/*
 * Maps a table-service order record to a status icon. Cancelled wins over sent, and a record that
 * is neither gets the hourglass icon. Each result is an ImageRenderer wrapping an EmptyRenderer,
 * so only the CSS class decides what is shown.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Entity.Rendering
{
    public static class AtendimentoMesaEnviadoRendering
    {
        public static Renderer EnviadoRenderer(object obj)
        {
            // A direct cast, so passing any other type throws InvalidCastException instead of
            // falling back to a default icon.
            return EnviadoRenderer((AtendimentoMesaPedidoVO)obj);
        }

        public static Renderer EnviadoRenderer(AtendimentoMesaPedidoVO entityInstance)
        {
            if(entityInstance.IsCancelado == true)
            {
                return new ImageRenderer { ImageClass = "css-class-icon-envio-cancelado", Renderer = new EmptyRenderer() };
            }
            else if (entityInstance.IsEnviado == true)
            {
                return new ImageRenderer { ImageClass = "css-class-icon-envio-enviado", Renderer = new EmptyRenderer() };
            }
            else
            {
                return new ImageRenderer { ImageClass = "css-class-icon-ampulheta", Renderer = new EmptyRenderer() };
            }
        }
    }
}
