using System.ComponentModel;

namespace PelnoDex.Domain.Enums.EFD {
    /// <summary>
    /// Tipos do grupo da conta contabil
    /// </summary>
    public enum CodNaturezaContaGrupoContas {
        /// <summary>Grupo de contas de ativo </summary>
        [Description("01")] ContasAtivo = 0,

        /// <summary>Grupo de contas de passivo </summary>
        [Description("02")] ContasPassivo = 1,

        /// <summary>Grupo de conta de patrimônio liquido </summary>
        [Description("03")] PatrimonioLiquido = 2,

        /// <summary>Grupo de contas de resultado </summary>
        [Description("04")] ContasResultado = 3,

        /// <summary>Grupo de contas de compensação </summary>
        [Description("05")] ContasCompensacao = 4,

        /// <summary>Grupo de contas para outras finalidade </summary>
        [Description("09")] Outras = 5,
    }

    /// <summary>
    /// Indicador do tipo de ajuste do lancamento na apuração do ICMS/IPI 
    /// </summary>
    public enum IndicadorTipoAjusteEnum {
        /// <summary> Tipo de ajuste de redução </summary>
        [Description("Redução")] Reducao = 0,

        /// <summary> Tipo de ajuste de acréscimo </summary>
        [Description("Acrescimo")] Acrescimo = 1,
    }

    /// <summary>
    /// Indicador do tipo da conta no plano de contas.
    /// </summary>
    public enum IndicadorTipoConta {
        /// <summary>Conta sintetica</summary>
        [Description("S")] Sintetica = 0,

        /// <summary>Conta analitica</summary>
        [Description("A")] Analitica = 1
    }

    /// <summary>
    /// Indicador do tipo da instituicao de pagamento informada no Registro 0500 - Conta Contábil
    /// </summary>
    public enum IndicadorTipoInstituicaoPagamento {
        /// <summary>redes de cartão de crédito</summary>
        [Description("Rede Cartão Crédito")] RedeCartaoCredito = 0,

        /// <summary>redes de cartão de crédito ou bancos</summary>
        [Description("Conta Bancária")] ContaBancaria = 1
    }

    /// <summary>
    /// Informa se no registro 0000-Abertura do Arquivo Digital está como perfil A, B e C e deve ser marcado no combo SpedFiscal da tela Estabelecimento no PelnoDex
    /// </summary>
    public enum PerfilSpedFiscal {
        /// <summary>Perfil A</summary>
        [Description("A")] PerfilA = 0,
        
        /// <summary>
        /// The Description holds the single-letter profile code ("B"), not a human-readable label.
        /// </summary>
        [Description("B")] PerfilB = 1,

        /// <summary>
        /// The member value is 2 while the code is "C", so write the Description, not the number,
        /// when the letter is needed.
        /// </summary>
        [Description("C")] PerfilC = 2,
    }

    /// <summary>
    /// SPED Fiscal 5.04 Revisada
    ///
    /// Tabela 5.8
    /// </summary>
    public enum ModalidadeSt {
        /// <summary>MVA</summary>
        MVA,

        /// <summary>Pauta</summary>
        Pauta
    }

    /// <summary>
    /// Tipo de Impressão do DANFE
    /// (Format Stringtype="N" Size="1" - tamanho Máximo: 1 (um) - tipo numérico - 1-Retrato; 2- Paisagem;3 - DANFE NFC-e.)
    /// </summary>
    public enum TipoImpressaoDanfe {
        /// <summary>Impressão no estilo retrato.</summary>
        Retrato = 1,

        /// <summary>Impressão no estilo paisagem.</summary>
        Paisagem = 2,
        
        /// <summary>Impressão no estilo padrão do SAT.</summary>
        Simplificado = 3,

        /// <summary>Impressão no estilo Bobina 80mm.</summary>
        NFCe = 4,
    }
}
