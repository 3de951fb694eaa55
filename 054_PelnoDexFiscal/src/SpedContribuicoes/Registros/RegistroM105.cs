/*
 * Details one calculation base behind an M100 credit by credit-base code and CST, with the total
 * split into cumulative and non-cumulative parts. All values are plain settable properties. The
 * caller must work out the split and the amount that goes into M100's VL_BC_PIS, since nothing
 * here computes or copies them.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("DETALHAMENTO DA BASE DE CALCULO DO CRÉDITO APURADO NO PERÍODO – PIS/PASEP")]
    public class RegistroM105 : Registro
    {
        public RegistroM105() : base()
        {
            this.REG = "M105";
        }

        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Base de Cálculo do Crédito apurado no período, conforme a Tabela 4.3.7")]
        public string NAT_BC_CRED { get; set; }

        /// <summary>
        /// CST_PIS decides which rule VL_BC_PIS follows: the full non-cumulative base, or only the
        /// part tied to the M100 credit type.
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao crédito de PIS/Pasep (Tabela 4.3.3) vinculado ao tipo de crédito escriturado em M100")]
        public string CST_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor Total da Base de Cálculo escriturada nos documentos e operações (Blocos “A”, “C”, “D” e “F”), referente ao CST_PIS informado no Campo 03")]
        public decimal VL_BC_PIS_TOT { get; set; }

        /// <summary>
        /// VL_BC_PIS_CUM is nullable, so it can stay empty outside the mixed regime the description
        /// names, while VL_BC_PIS_NC is a plain decimal.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Parcela do Valor Total da Base de Cálculo informada no Campo 04, vinculada a receitas com incidência cumulativa. Campo de preenchimento específico para a pessoa jurídica sujeita ao regime cumulativo e não-cumulativo da contribuição (COD_INC_TRIB = 3 do Registro 0110)")]
        public decimal? VL_BC_PIS_CUM { get; set; }

        /// <summary>
        /// Field 04 is VL_BC_PIS_TOT and field 05 is VL_BC_PIS_CUM. With a total of 1000, of which
        /// 300 is cumulative, this holds 700.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor Total da Base de Cálculo do Crédito, vinculada a receitas com incidência não-cumulativa (Campo 04 – Campo 05)")]
        public decimal VL_BC_PIS_NC { get; set; }

        /// <summary>
        /// For a CST of 50 this equals VL_BC_PIS_NC (700 in the example above). For a CST such as
        /// 53, only the share of that 700 linked to the M100 credit type goes here. Either way it
        /// must match M100's VL_BC_PIS.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da Base de Cálculo do Crédito, vinculada ao tipo de Crédito escriturado em M100. - Para os CST_PIS = “50”, “51”, “52”, “60”, “61” e “62”: Informar o valor do Campo 06 (VL_BC_PIS_NC); - Para os CST_PIS = “53”, “54”, “55”, “56”, “63”, “64”, “65” e “66” (Crédito sobre operações vinculadas a mais de um tipo de receita): Informar a parcela do valor do Campo 06 (VL_BC_PIS_NC) vinculada especificamente ao tipo de crédito escriturado em M100. O valor deste campo será transportado para o Campo 04 (VL_BC_PIS) do registro M100")]
        public decimal VL_BC_PIS { get; set; }

        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Quantidade Total da Base de Cálculo do Crédito apurado em Unidade de Medida de Produto, escriturada nos documentos e operações (Blocos “A”, “C”, “D” e “F”), referente ao CST_PIS informado no Campo 03")]
        public decimal? QUANT_BC_PIS_TOT { get; set; }

        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Parcela da base de cálculo do crédito em quantidade (campo 08) vinculada ao tipo de crédito escriturado em M100. - Para os CST_PIS = “50”, “51” e “52”: Informar o valor do Campo 08 (QUANT_BC_PIS); - Para os CST_PIS = “53”, “54”, “55” e “56” (crédito inculado a mais de um tipo de receita): Informar a parcela do valor do Campo 08 (QUANT_BC_PIS) vinculada ao tipo de crédito escriturado em M100. O valor deste campo será transportado para o Campo 06 (QUANT_BC_PIS) do registro M100")]
        public decimal QUANT_BC_PIS { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = "Descrição do crédito")]
        public string DESC_CRED { get; set; }
    }
}
