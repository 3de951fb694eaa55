/*
 * Turns a DocumentoSituacaoEnum into a DocumentoSituacaoVO whose entity id is the enum's integer
 * value, marked loaded through MakeLoaded instead of being read by an entity manager.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Business.Operacoes.Financeiro
{
    public static class DocumentoSituacaoBusiness
    {
        public static DocumentoSituacaoVO GetDocumentoSituacao(DocumentoSituacaoEnum documentoSituacaoEnum)
        {
            var documentoSituacao = new DocumentoSituacaoVO();
            documentoSituacao.SetEntityId((int)documentoSituacaoEnum);
            documentoSituacao.MakeLoaded();

            return documentoSituacao;
        }
    }
}
