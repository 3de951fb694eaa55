/*
 * Pairs an atendimento's string primary key with its numeric id; the only constructor requires
 * both, so the class has no parameterless constructor.
 */
using System.Web;

namespace PelnoDex.Web.ViewModels.Generic
{
    public class AbrirAtendimentoViewModel
    {
        public string AtendimentoPrimaryKey { get; set; }
        public int AtendimentoId { get; set; }

        public AbrirAtendimentoViewModel(string atendimentoPrimaryKey, int atendimentoId)
        {
            AtendimentoPrimaryKey = atendimentoPrimaryKey;
            AtendimentoId = atendimentoId;
        }
    }
}
