using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E210 : Apuração do ICMS - Substituição Tributária
    /// </summary>
    [Registro("Apuração do Icms - Substituição Tributária")]
    public class RegistroE210 : Registro
    {
        // Construtor: Já inicializa o REG
        public RegistroE210()
        {
            // IND_MOV_ST is declared as Caractere, even though it holds an enum. How the enum is
            // turned into text depends on the writer. The amounts follow the settlement shown in
            // the field comments: VL_ICMS_RECOL_ST is field 11 minus field 12, that is,
            // VL_SLD_DEV_ANT_ST minus VL_DEDUÇÕES_ST. For example, 500.00 minus 120.00 gives
            // 380.00. A credit balance goes to VL_SLD_CRED_ST_TRANSPORTAR instead. The property
            // name VL_DEDUÇÕES_ST contains non-ASCII letters, so any lookup by name must match
            // them exactly.
            REG = "E210";
        }

        /// <summary>
        /// Indicador do movimento: 0- Sem operações com Substituição Tributária; 1- Com operações de Substituição Tributária.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public MovimentoSTFiscal IND_MOV_ST { get; set; }

        /// <summary>
        /// Valor do "Saldo credor do período anterior - Substituição Tributária"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor do 'Saldo credor do período anterior - Substituição Tributária'")]
        public decimal VL_SLD_CRED_ANT_ST { get; set; }

        /// <summary>
        /// Valor total do ICMS ST de devolução de mercadorias
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total do ICMS ST de devolução de mercadorias")]
        public decimal VL_DEVOL_ST { get; set; }

        /// <summary>
        /// Valor total do ICMS ST de ressarcimentos
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total do ICMS ST de ressarcimentos")]
        public decimal VL_RESSARC_ST { get; set; }

        /// <summary>
        /// Valor total de Ajustes "Outros créditos ST" e "Estorno de débitos ST"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de Ajustes 'Outros créditos ST' e 'Estorno de débitos ST'")]
        public decimal VL_OUT_CRED_ST { get; set; }

        /// <summary>
        /// Valor total dos ajustes a crédito de ICMS ST, proveninetes de ajustes do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos ajustes a crédito de ICMS ST, proveninetes de ajustes do documento fiscal")]
        public decimal VL_AJ_CREDITOS_ST { get; set; }

        /// <summary>
        /// Valor total do ICMS retido por substituição tributária
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total do ICMS retido por substituição tributária")]
        public decimal VL_RETENCAO_ST { get; set; }

        /// <summary>
        /// Valor total dos ajustes "Outros débitos ST" e "Estorno de créditos ST"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos ajustes 'Outros débitos ST' e 'Estorno de créditos ST'")]
        public decimal VL_OUT_DEB_ST { get; set; }

        /// <summary>
        /// Valor total dos ajustes a débito de ICMS ST, provenientes de ajustes do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos ajustes a débito de ICMS ST, provenientes de ajustes do documento fiscal")]
        public decimal VL_AJ_DEBITOS_ST { get; set; }

        /// <summary>
        /// Valor total do saldo devedor antes das deduções
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total do saldo devedor antes das deduções")]
        public decimal VL_SLD_DEV_ANT_ST { get; set; }

        /// <summary>
        /// Valor total dos ajustes "Deduções ST"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos ajustes 'Deduções ST'")]
        public decimal VL_DEDUÇÕES_ST { get; set; }

        /// <summary>
        /// Imposto a recolher ST (11-12)
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Imposto a recolher ST (11-12)")]
        public decimal VL_ICMS_RECOL_ST { get; set; }

        /// <summary>
        /// Saldo credor de ST a transportar para o período seguinte
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Saldo credor de ST a transportar para o período seguinte")]
        public decimal VL_SLD_CRED_ST_TRANSPORTAR { get; set; }

        /// <summary>
        /// Valores recohidos ou a recolher, extra-apuração
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valores recohidos ou a recolher, extra-apuração")]
        public decimal DEB_ESP_ST { get; set; }
    }
}
