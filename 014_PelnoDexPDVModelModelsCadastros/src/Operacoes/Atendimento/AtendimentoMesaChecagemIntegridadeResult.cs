using PelnoDex.PDV.Model.Enums;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// The back office's answer to whether a table/tab attendance may be closed or cancelled, with
    /// the reason when it may not.
    /// </summary>
    public class AtendimentoMesaChecagemIntegridadeResult
    {
        public AtendimentoMesaChecagemIntegridadeResult(AtendimentoMesaChecagemIntegridadeEnum checagemIntegridadeAtendimentoMesa)
        {
            ChecagemIntegridadeAtendimentoMesa = checagemIntegridadeAtendimentoMesa;
        }

        public AtendimentoMesaChecagemIntegridadeEnum ChecagemIntegridadeAtendimentoMesa { get; set; }
        public string Mensagem { get; set; }
    }
}
