/*
 * Bundles the ICMS inputs for one tax check: base and ST rates, their reductions, an ECF rate, an
 * ST credit rate, MVA, pauta and ST modality, plus regime, CFOP and CST entries. It has no logic,
 * so unset decimals stay 0 and unset entries stay null.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Business.Arguments.EFD
{
    public class ValidacaoIcmsArgs
    {
        public decimal AliquotaReducaoIcms { get; set; }

        public decimal AliquotaIcms { get; set; }

        public decimal AliquotaIcmsEcf { get; set; }

        public decimal AliquotaReducaoIcmsSt { get; set; }

        public decimal AliquotaIcmsSt { get; set; }

        public decimal AliquotaIcmsStCredito { get; set; }

        public decimal Mva { get; set; }

        public decimal Pauta { get; set; }

        public ModalidadeSt ModalidadeSt { get; set; }

        public EfdRegimeFiscalVO RegimeFiscal { get; set; }

        public EfdCfopVO Cfop { get; set; }

        public EfdCstIcmsVO CstIcms { get; set; }
    }
}
