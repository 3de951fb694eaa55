/*
 * Billing section: an optional invoice summary plus a duplicate list that is created once in the
 * constructor and, having a private setter, can be filled but not replaced.
 */
using Veltatec.NFe.Business.BusinessArgs.InfNFeCobranca;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeCobrArgs
    {
        public InfNFeCobrFaturaArgs Fatura { get; set; }
        public InfNFeCobrDuplicataCollectionArgs Duplicatas { get; private set; }

        public InfNFeCobrArgs()
        {
            this.Duplicatas = new InfNFeCobrDuplicataCollectionArgs();
        }
    }
}
