/*
 * Holds one M505 record, which breaks down the base of its parent M500's credit by base code and
 * COFINS CST. It carries the total base from the documents, its cumulative and non-cumulative
 * parts, the share tied to the parent's credit type, and the matching quantities. The constructor
 * only sets REG to "M505". All values are plain properties, and nothing here keeps them consistent
 * with each other or with the M500.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("DETALHAMENTO DA BASE DE CALCULO DO CRÉDITO APURADO NO PERÍODO – COFINS")]
    public class RegistroM505 : Registro
    {
        public RegistroM505()
        {
            REG = "M505";
        }

        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = @"Código da Base de Cálculo do Crédito apurado no período, conforme a Tabela 4.3.7")]
        public string NAT_BC_CRED { get; set; }

        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = @"Código da Situação Tributária referente ao crédito de COFINS (Tabela 4.3.3) vinculado ao tipo de crédito escriturado em M500")]
        public string CST_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Valor Total da Base de Cálculo escriturada nos documentos e operações (Blocos “A”, “C”, “D” e “F”), referente ao CST_COFINS informado no Campo 03")]
        public decimal VL_BC_COFINS_TOT { get; set; }

        /// <summary>
        /// This field is nullable, so a taxpayer outside the mixed regime named in the description
        /// can leave it without a value instead of 0.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Parcela do Valor Total da Base de Cálculo informada no Campo 04, vinculada a receitas com incidência cumulativa. Campo de preenchimento específico para a pessoa jurídica sujeita ao regime cumulativo e não-cumulativo da contribuição (COD_INC_TRIB = 3 do Registro 0110)")]
        public decimal? VL_BC_COFINS_CUM { get; set; }

        /// <summary>
        /// Field 04 is VL_BC_COFINS_TOT and field 05 is VL_BC_COFINS_CUM: a total of 10000 with
        /// 3000 cumulative leaves 7000 here.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Valor Total da Base de Cálculo do Crédito, vinculada a receitas com incidência não-cumulativa (Campo 04 – Campo 05)")]
        public decimal VL_BC_COFINS_NC { get; set; }

        /// <summary>
        /// For the CSTs with a single revenue type this equals VL_BC_COFINS_NC, and for the mixed
        /// CSTs it is only a share of it. Per the description, this is the value the parent M500
        /// carries as its VL_BC_COFINS, so the two have to agree.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Valor da Base de Cálculo do Crédito, vinculada ao tipo de Crédito escriturado em M500. - Para os CST_COFINS = “50”, “51”, “52”, “60”, “61” e “62”: Informar o valor do Campo 06 (VL_BC_COFINS_NC); - Para os CST_COFINS = “53”, “54”, “55”, “56”, “63”, “64”, “65” e “66” (Crédito sobre operações vinculadas a mais de um tipo de receita): Informar a parcela do valor do Campo 06 (VL_BC_COFINS_NC) vinculada especificamente ao tipo de crédito escriturado em M500. O valor deste campo será transportado para o Campo 04 (VL_BC_COFINS) do registro M500")]
        public decimal VL_BC_COFINS { get; set; }

        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Quantidade Total da Base de Cálculo do Crédito apurado em Unidade de Medida de Produto, escriturada nos documentos e operações (Blocos “A”, “C”, “D” e “F”), referente ao CST_COFINS informado no Campo 03")]
        public decimal? QUANT_BC_COFINS_TOT { get; set; }

        /// <summary>
        /// This is the quantity counterpart of VL_BC_COFINS and feeds M500.QUANT_BC_COFINS. Field
        /// 08 in the description is QUANT_BC_COFINS_TOT, the field just above.
        /// </summary>
        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Parcela da base de cálculo do crédito em quantidade (campo 08) vinculada ao tipo de crédito escriturado em M500. - Para os CST_COFINS = “50”, “51” e “52”: Informar o valor do Campo 08 (QUANT_BC_COFINS); - Para os CST_COFINS = “53”, “54”, “55” e “56” (crédito inculado a mais de um tipo de receita): Informar a parcela do valor do Campo 08 (QUANT_BC_COFINS) vinculada ao tipo de crédito escriturado em M500. O valor deste campo será transportado para o Campo 06 (QUANT_BC_COFINS) do registro M500")]
        public decimal QUANT_BC_COFINS { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Descrição do crédito")]
        public string DESC_CRED { get; set; }
    }
}
