using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// Whether another open attendance already holds a CPF/CNPJ, with the message to show.
    /// </summary>
    public class AtendimentoMesaChecagemCpfCnpjResult : Entity
    {
        public bool IsExiste { get; set; }
        public string Mensagem { get; set; }
    }
}
