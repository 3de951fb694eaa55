using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Atendimento.Distribuidora {
    /// <summary>
    /// Estados de uma distribuição de carga
    /// </summary>
    public enum DistribuicaoCargaEstadoEnum {
        /// <summary> Estado aberto da distribuição de carga </summary>
        [Description("Aberto")] Aberto = 0,

        /// <summary> Estado concluido da distribuição de carga </summary>
        [Description("Finalizada")] Finalizada = 1,

        /// <summary> Estado cancelado da distribuição de carga </summary>
        [Description("Cancelado")] Cancelado = 2,
    }

    /// <summary>
    /// Operação ocorrida na distribuição de carga
    /// </summary>
    public enum DistribuicaoCargaItemOperacaoEnum {
        /// <summary>Item foi incluído no carrinho</summary>
        [Description("Inclusão")] Inclusao = 0,

        /// <summary>Item foi alterado</summary>
        [Description("Edição")] Edicao = 1,

        /// <summary>Item foi excluído</summary>
        [Description("Exclusão")] Exclusao = 2,

        /// <summary> Item criado na empresa filial </summary>
        [Description("Criado na Empresa Filial")] CriadoNaEmpresaFilial = 3,

        /// <summary> Item da antiga venda, na reabertura da venda </summary>
        [Description("Antiga Reabertura da Venda")] AntigaReaberturaDaVenda = 4
    }
}
