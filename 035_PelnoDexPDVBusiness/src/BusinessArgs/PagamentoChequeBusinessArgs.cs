/*
 * Describes a cheque payment: client and bank ids, agency, account number, the holder's CPF/CNPJ,
 * name and phone, and the instalments as PagamentoParcelaBusinessArgs items.
 */
using System.Collections.Generic;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class PagamentoChequeBusinessArgs
    {
        public double ClienteId { get; set; }
        public double BancoId { get; set; }
        public string Agencia { get; set; }
        public string NumeroConta { get; set; }
        public string TitularCpfCnpj { get; set; }
        public string TitularNome { get; set; }
        public string TitularFone { get; set; }
        public IList<PagamentoParcelaBusinessArgs> PagamentoParcelas { get; set; }
    }
}
