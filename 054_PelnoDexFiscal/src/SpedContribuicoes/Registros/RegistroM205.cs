/*
 * Splits an amount to be paid from M200 by revenue code, with one row per code and its debit
 * value.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CONTRIBUIÇÃO PARA O PIS/PASEP A RECOLHER – DETALHAMENTO POR CÓDIGO DE RECEITA")]
    public class RegistroM205 : Registro
    {
        public RegistroM205() : base()
        {
            this.REG = "M205";
        }

        /// <summary>
        /// A value of 08 points at M200's VL_CONT_NC_REC and 12 at VL_CONT_CUM_REC, which is why
        /// the codes are written with two digits.
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Informar o número do campo do registro “M200” (Campo 08 (contribuição não cumulativa) ou Campo 12 (contribuição cumulativa)), objeto de detalhamento neste registro")]
        public string NUM_CAMPO { get; set; }

        [CampoSped(Tamanho = 6, PreencherQuantidadeExata = true, Descricao = "Informar o código da receita referente à contribuição a recolher, detalhada neste registro")]
        public string COD_REC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do Débito correspondente ao código do Campo 03, conforme informação na DCTF")]
        public decimal VL_DEBITO { get; set; }
    }
}
