/*
 * Holds one adjustment to a COFINS credit (M510) and the M515 records that detail it, both in this
 * file. M510's constructor sets REG and creates an empty M515 list behind a private setter, so
 * detail records are added to that list. M515's constructor only sets REG. IND_MOV, an enum, gives
 * the kind of adjustment, and each M515 details part of the parent's VL_AJ.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;
using System;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("AJUSTES DO CRÉDITO DE COFINS APURADO")]
    public class RegistroM510 : Registro
    {
        public RegistroM510()
        {
            REG = "M510";
            RegistroM515 = new RegistroList<RegistroM515>();
        }

        [CampoSped(Tamanho = 1, Descricao = @"Indicador do tipo de ajuste")]
        public IndicadorTipoAjuste IND_MOV { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor de ajuste")]
        public decimal VL_AJ { get; set; }

        [CampoSped(Tamanho = 2, Descricao = @"Código do ajuste, conforme a Tabela indicada no item 4.3.8")]
        public string COD_AJ { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Número do processo, documento ou ato concessório ao qual o ajuste está vinculado, se houver")]
        public string NUM_DOC { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Descrição resumida do ajuste")]
        public string DESCR_AJ { get; set; }

        /// <summary>
        /// This field is optional and nullable, so an adjustment without a reference date can stay
        /// null. It is held as a DateTime rather than a ddmmaaaa string, so the eight-character
        /// form comes from whatever writes the line.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = @"Data de referência do ajuste (ddmmaaaa)")]
        public DateTime? DT_REF { get; set; }

        [CampoSped]
        public RegistroList<RegistroM515> RegistroM515 { get; private set; }
    }

    [Registro("AJUSTES DO CRÉDITO DE COFINS APURADO")]
    public class RegistroM515 : Registro
    {
        public RegistroM515()
        {
            REG = "M515";
        }

        /// <summary>
        /// Field 03 of M510 is VL_AJ. For example, an adjustment of 500 could be detailed as 300
        /// and 200 across two M515 records, though nothing here enforces the sum.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Detalhamento do valor do crédito reduzido ou acrescido, informado no Campo 03 (VL_AJ) do registro M510")]
        public decimal DET_VALOR_AJ { get; set; }

        [CampoSped(Tamanho = 2, Decimais = 2, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = @"Código de Situação Tributária referente à operação detalhada neste registro")]
        public string CST_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 3, Descricao = @"Detalhamento da base de cálculo geradora de ajuste de crédito")]
        public decimal DET_BC_CRED { get; set; }

        [CampoSped(Tamanho = 8, Decimais = 4, Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = @"Detalhamento da alíquota a que se refere o ajuste de crédito")]
        public decimal DET_ALIQ { get; set; }

        /// <summary>
        /// This field is required and not nullable, so an unset value is DateTime's default rather
        /// than empty.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = @"Data da operação a que se refere o ajuste informado neste registro")]
        public DateTime DT_OPER_AJ { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Descrição da(s) operação(ões) a que se refere o valor informado no Campo 02 (DET_VALOR_AJ)")]
        public string DESC_AJ { get; set; }

        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = @"Código da conta contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Informação complementar")]
        public string INFO_COMPL { get; set; }
    }
}
