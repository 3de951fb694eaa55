/*
 * Summarizes a distribution query reply as a status code, a reason text and a count.
 */
namespace Veltatec.NFe.Business.Service.WsResults
{
    public class NFeDistDFeInteresseResult
    {
        //------------------------------

        public int cStat { get; set; }

        //------------------------------

        public string xMotivo { get; set; }

        //------------------------------

        public int Count { get; set; }

        //------------------------------

        public NFeDistDFeInteresseResult()
        {
            // The count starts at zero until a caller sets it.
            this.Count = 0;
        }

        //------------------------------

        public override string ToString()
        {
            // Shows the reason text, or the type name while it is null.
            return this.xMotivo ?? base.ToString();
        }
    }
}
