namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// Whether an open table/tab attendance already has the consumer with a CPF/CNPJ, and which.
    /// </summary>
    public class AtendimentoMesaChecagemCpfCnpjResult
    {
        public bool IsExiste { get; set; }
        public string Mensagem { get; set; }
    }
}
