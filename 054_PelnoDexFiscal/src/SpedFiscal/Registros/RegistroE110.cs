using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E110 : Apuração do ICMS - Operações Próprias
    /// </summary>
    [Registro("Apuração do Icms – Operações Próprias")]
    public class RegistroE110 : Registro
    {
        // Construtor
        public RegistroE110()
        {
            // Both child lists start empty. The property order, E115 before E116, is the order
            // they are declared in, which a reflection-based writer may follow.
            REG = "E110";
            ///0-N:Obrigações do ICMS recolher/recolhido - Operações Próprias
            RegistroE116 = new RegistroList<RegistroE116>();
            ///0-N:Informações adicionais da apuração
            RegistroE115 = new RegistroList<RegistroE115>();
        }

        /// <summary>
        /// Valor total dos débitos por "Saídas e prestações com débito do imposto"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos débitos por 'Saídas e prestações com débito do imposto'")]
        public decimal VL_TOT_DEBITOS { get; set; }

        /// <summary>
        /// Valor total dos ajustes a débito decorrentes do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos ajustes a débito decorrentes do documento fiscal")]
        public decimal VL_AJ_DEBITOS { get; set; }

        /// <summary>
        /// Valor total de "Ajustes a débito"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de 'Ajustes a débito'")]
        public decimal VL_TOT_AJ_DEBITOS { get; set; }

        /// <summary>
        /// Valor total de Ajustes "Estornos de créditos"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de Ajustes 'Estornos de créditos'")]
        public decimal VL_ESTORNOS_CRED { get; set; }

        /// <summary>
        /// Valor total dos créditos por "Entradas e aquisições com crédito do imposto"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos créditos por 'Entradas e aquisições com crédito do imposto'")]
        public decimal VL_TOT_CREDITOS { get; set; }

        /// <summary>
        /// Valor total dos ajustes a crédito decorrentes do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos ajustes a crédito decorrentes do documento fiscal")]
        public decimal VL_AJ_CREDITOS { get; set; }

        /// <summary>
        /// Valor total de "Ajustes a crédito"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de 'Ajustes a crédito'")]
        public decimal VL_TOT_AJ_CREDITOS { get; set; }

        /// <summary>
        /// Valor total de Ajustes "Estornos de Débitos"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de Ajustes 'Estornos de Débitos'")]
        public decimal VL_ESTORNOS_DEB { get; set; }

        /// <summary>
        /// Valor total de "Saldo credor do período anterior"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de 'Saldo credor do período anterior'")]
        public decimal VL_SLD_CREDOR_ANT { get; set; }

        /// <summary>
        /// Valor do saldo devedor apurado
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor do saldo devedor apurado")]
        public decimal VL_SLD_APURADO { get; set; }

        /// <summary>
        /// Valor total de Deduções
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de Deduções")]
        public decimal VL_TOT_DED { get; set; }

        /// <summary>
        /// Valor total de ICMS a recolher (11-12)
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de ICMS a recolher (11-12)")]
        public decimal VL_ICMS_RECOLHER { get; set; }

        /// <summary>
        /// Valor total de "Saldo credor a transportar para o período seguinte"
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de 'Saldo credor a transportar para o período seguinte'")]
        public decimal VL_SLD_CREDOR_TRANSPORTAR { get; set; }

        /// <summary>
        /// Valores recolhidos ou a recolher, extra-apuração
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valores recolhidos ou a recolher, extraapuração")]
        public decimal DEB_ESP { get; set; }

        /// <summary>
        /// Lista de Informações adicionais da apuração
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroE115> RegistroE115 { get; set; }

        /// <summary>
        /// Lista de Obrigações do ICMS recolher/recolhido - Operações Próprias
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroE116> RegistroE116 { get; set; }
    }
}
