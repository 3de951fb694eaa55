using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Liberacao
{
    /// <summary>
    /// Whether the company's system is released for use, the reason when it is not, and the
    /// contract the answer was given for.
    /// </summary>
    public class LiberacaoSistemaDtoResponse : Entity
    {
        public bool IsLiberado { get; set; }
        public string Mensagem { get; set; }
        public string Contrato { get; set; }

        public static LiberacaoSistemaDtoResponse Liberado(string contrato) =>
            new LiberacaoSistemaDtoResponse { IsLiberado = true, Contrato = contrato };

        public static LiberacaoSistemaDtoResponse NaoLiberado(string mensagem, string contrato) =>
            new LiberacaoSistemaDtoResponse { IsLiberado = false, Mensagem = mensagem, Contrato = contrato };
    }
}
