/*
 * Holds a reason code and description pair from the initialization reply, both kept as plain
 * strings.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class TabelaMotivo
    {
        public string? CodigoMotivo { get; set; }
        public string? DescricaoMotivo { get; set; }
    }
}
