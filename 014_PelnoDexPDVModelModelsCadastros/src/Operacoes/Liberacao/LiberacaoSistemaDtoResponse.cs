
namespace PelnoDex.PDV.Model.Models.Operacoes.Liberacao
{
    /// <summary>
    /// The back office's answer about the licence of the company: whether it is released, why not, and the encrypted contract it holds.
    /// </summary>
    public class LiberacaoSistemaDtoResponse
    {
        public bool IsLiberado { get; set; }
        public string Mensagem { get; set; }
        public string Contrato { get; set; }

        public static LiberacaoSistemaDtoResponse Liberado(string contrato) => new LiberacaoSistemaDtoResponse { IsLiberado = true, Contrato = contrato };

        public static LiberacaoSistemaDtoResponse NaoLiberado(string mensagem, string contrato) => new LiberacaoSistemaDtoResponse { IsLiberado = false, Mensagem = mensagem, Contrato = contrato };
    }
}
