namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// The consumer identified on a table/tab attendance; the customer's photo may come with it.
    /// </summary>
    public class AtendimentoIdentificaConsumidorGourmet : AtendimentoIdentificaConsumidor
    {
    }
}
