/*
 * List of document references with one helper per reference kind. Each helper appends a new entry
 * with only that kind filled, and none of them validates its input or checks for duplicates, so
 * calling a helper twice adds two entries.
 */
using Veltatec.NFe.Model.Enums;
using System.Collections.Generic;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeIdeNFrefCollectionArgs : List<InfNFeIdeNFrefArgs>
    {
        public void AddRefNFe(string refNFe)
        {
            this.Add(new InfNFeIdeNFrefArgs
            {
                RefNFe = refNFe
            });
        }

        public void AddRefECF(string mod, int nECF, int nCOO)
        {
            this.Add(new InfNFeIdeNFrefArgs
            {
                RefECF = new Model.InfNFe.Identificacao.refECF
                {
                    mod = mod,
                    nECF = nECF,
                    nCOO = nCOO
                }
            });
        }

        /// <summary>
        /// The Estado value and the aamm string are stored as passed, without any format check.
        /// </summary>
        public void AddRefNF(Estado cUF, string aamm, string cnpj, string mod, string serie, int nNF)
        {
            this.Add(new InfNFeIdeNFrefArgs
            {
                RefNF = new Model.InfNFe.Identificacao.refNF
                {
                    cUF = cUF,
                    AAMM = aamm,
                    CNPJ = cnpj,
                    mod = mod,
                    serie = serie,
                    nNF = nNF
                }
            });
        }
    }
}
