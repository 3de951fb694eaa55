/*
 * Holds one M605 record, which splits an amount payable from the parent M600 by revenue code and
 * gives the debit for that code. The constructor only sets REG to "M605".
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CONTRIBUIÇÃO PARA O COFINS A RECOLHER – DETALHAMENTO POR CÓDIGO DE RECEITA")]
    public class RegistroM605 : Registro
    {
        public RegistroM605()
        {
            REG = "M605";
        }

        /// <summary>
        /// This holds a two-character field number: "08" for M600.VL_CONT_NC_REC or "12" for
        /// M600.VL_CONT_CUM_REC, matching their positions when REG counts as field 01.
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = @"Informar o número do campo do registro “M600” (Campo 08 (contribuição não cumulativa) ou Campo 12 (contribuição cumulativa)), objeto de detalhamento neste registro")]
        public string NUM_CAMPO { get; set; }

        [CampoSped(Tamanho = 6, PreencherQuantidadeExata = true, Descricao = @"Informar o código da receita referente à contribuição a recolher, detalhada neste registro")]
        public string COD_REC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor do Débito correspondente ao código do Campo 03, conforme informação na DCTF")]
        public decimal VL_DEBITO { get; set; }
    }
}
