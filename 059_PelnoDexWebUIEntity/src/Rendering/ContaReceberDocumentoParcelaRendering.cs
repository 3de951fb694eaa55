/*
 * Picks the status icon for a receivable instalment, following the same order as the payable
 * rendering. A cancelled status comes first, then an unsettled instalment is coloured by how its
 * due date compares with today, and anything settled shows the green check.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.UI.Entity.Rendering
{
    public static class ContaReceberDocumentoParcelaRendering
    {
        public static Renderer SituacaoRenderer(object obj)
        {
            return SituacaoRenderer((DocumentoParcelaReceberVO)obj);
        }

        public static Renderer SituacaoRenderer(DocumentoParcelaReceberVO entityInstance)
        {
            // Situacao must be non-null here, because its Id is read directly.
            if(entityInstance.Situacao.Id == ((int)DocumentoSituacaoEnum.Cancelado))
            {
                return new ImageRenderer { ImageClass = "css-class-icon-RedCross", Renderer = new EmptyRenderer() };
            }
            else if (entityInstance.Situacao.Liquidado == false)
            {
                // DateTime.Now uses the server clock, not the user's. If it is the 10th, due on
                // the 9th gives red, due on the 10th gives blue, and due later gives green.
                if (entityInstance.DataVencimento.Date < DateTime.Now.Date)
                {
                    return new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
                }
                else if (entityInstance.DataVencimento.Date == DateTime.Now.Date)
                {
                    return new ImageRenderer { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() };
                }
                else
                {
                    return new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
                }
            }
            else
            {
                return new ImageRenderer { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() };
            }
        }
    }
}
