/*
 * Renders an AtendimentoSituacaoVO as a client-side call to getDivSituacaoRenderer, passing its
 * description and colours.
 */
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class SituacaoRenderer : Renderer
    {
        public override string Renderize(object obj)
        {
            AtendimentoSituacaoVO situacao = (AtendimentoSituacaoVO)obj;

            if (situacao == null)
                return null;

            // The outer "' + ... + '" closes and reopens Encapsulate's quotes, giving '' +
            // getDivSituacaoRenderer(...) + ''. Missing colours default to a #fff background and a
            // #000 font.
            return string.Format("' + getDivSituacaoRenderer('{0}', '{1}', '{2}') + '",
                JavaScriptUtils.EscapeString(situacao.Descricao ?? string.Empty),
                JavaScriptUtils.EscapeString(situacao.CorHex ?? "#fff"),
                JavaScriptUtils.EscapeString(situacao.CorFontHex ?? "#000"));
        }
    }
}
