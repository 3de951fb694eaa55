
/// <summary>
/// Mutable data holder pairing an integer order, a string index and a decimal total.
/// </summary>
public sealed class RetornoTEFOrderedGrouped
{
    public int OrdemPagamento { get; set; }

    public string IndicePagamento { get; set; }

    public decimal ValorTotal { get; set; }
}
