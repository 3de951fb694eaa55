/*
 * Picks the icon for an order item's state: a valid item renders nothing, and every other enum
 * value gets the same red cross icon.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Entity.Rendering
{
    public static class AtendimentoMesaRendering
    {
        public static Renderer EstadoRenderer(object obj)
        {
            // A direct cast, so an object that is not an AtendimentoItemVO throws
            // InvalidCastException.
            return EstadoRenderer((AtendimentoItemVO)obj);
        }

        public static Renderer EstadoRenderer(AtendimentoItemVO entityInstance)
        {
            if (entityInstance.Estado == AtendimentoItemEstadoEnum.Valido)
            {
                return new EmptyRenderer();
            }

            return new ImageRenderer { ImageClass = "css-class-icon-RedCross", Renderer = new EmptyRenderer() };
        }
    }
}
