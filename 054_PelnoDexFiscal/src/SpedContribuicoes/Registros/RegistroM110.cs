/*
 * Records one adjustment to an M100 PIS/PASEP credit, with an M115 child list that details it.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;
using System;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("AJUSTES DO CRÉDITO DE PIS/PASEP APURADO")]
    public class RegistroM110 : Registro
    {
        public RegistroM110() : base()
        {
            this.REG = "M110";
            // The M115 list is created here with a private setter, so details are added to it
            // rather than replacing it.
            this.RegistroM115 = new RegistroList<RegistroM115>();
        }

        /// <summary>
        /// Despite its name, IND_MOV is typed IndicadorTipoAjuste, matching its description as the
        /// adjustment-type indicator.
        /// </summary>
        [CampoSped(Tamanho = 1, Descricao = "Indicador do tipo de ajuste")]
        public IndicadorTipoAjuste IND_MOV { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor de ajuste")]
        public decimal VL_AJ { get; set; }

        [CampoSped(Tamanho = 2, Descricao = "Código do ajuste, conforme a Tabela indicada no item 4.3.8")]
        public string COD_AJ { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = "Número do processo, documento ou ato concessório ao qual o ajuste está vinculado, se houver")]
        public string NUM_DOC { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = "Descrição resumida do ajuste")]
        public string DESCR_AJ { get; set; }

        /// <summary>
        /// DT_REF is nullable and optional, so a null value means no reference date is held. Set
        /// values are tagged with a width of 8 for the ddmmaaaa form.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Data de referência do ajuste (ddmmaaaa)")]
        public DateTime? DT_REF { get; set; }

        [CampoSped]
        public RegistroList<RegistroM115> RegistroM115 { get; private set; }
    }
}
