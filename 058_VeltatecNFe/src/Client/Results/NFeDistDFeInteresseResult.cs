/*
 * Holds cStat, xMotivo and a Count starting at zero. ToString prints xMotivo, or the type name
 * when it is null.
 */
namespace Veltatec.NFe.Client.Results
{
    public class NFeDistDFeInteresseResult
    {
        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public int Count { get; set; } = 0;

        public override string ToString()
        {
            return this.xMotivo ?? base.ToString();
        }
    }
}
