using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Model.Enums;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// The back office's answer whether an attendance may be closed or cancelled, with its reason.
    /// </summary>
    public class AtendimentoMesaChecagemIntegridadeResult : Entity
    {
        public AtendimentoMesaChecagemIntegridadeResult()
        {
        }

        public AtendimentoMesaChecagemIntegridadeResult(AtendimentoMesaChecagemIntegridadeEnum checagemIntegridadeAtendimentoMesa)
        {
            ChecagemIntegridadeAtendimentoMesa = checagemIntegridadeAtendimentoMesa;
        }

        public AtendimentoMesaChecagemIntegridadeEnum ChecagemIntegridadeAtendimentoMesa { get; set; }
        public string Mensagem { get; set; }
    }
}
