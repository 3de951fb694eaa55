using System.ComponentModel;

namespace PelnoDex.Domain.Entities.CalreLia.Enums {
    /// <summary>
    /// Estados de um saneamento CalreLia
    /// </summary>
    public enum CalreLiaSaneamentoEstadoEnum {
        /// <summary> Estado aberto do saneamento </summary>
        Aberto = 0,
        /// <summary> Estado encerrado do saneamento </summary>
        Encerrado = 1,
        /// <summary> Estado em andamento do saneamento </summary>
        EmAndamento = 2,
    }

    /// <summary>
    /// Estados de um item de saneamento CalreLia
    /// </summary>
    public enum CalreLiaSaneamentoItemEstadoEnum {
        /// <summary> Estado pendente do item de saneamento </summary>
        [Description("")]
        Pendente = 0,
        /// <summary> Estado encontrado do item de saneamento </summary>
        [Description("ENCONTRADO")]
        Encontrado = 1,
        /// <summary> Estado não encontrado do item de saneamento </summary>
        [Description("NÃO ENCONTRADO")]
        NaoEncontrado = 2,
        /// <summary> Estado saneado do item de saneamento </summary>
        [Description("SANEADO")]
        Saneado = 3,
        /// <summary> Estado do item com regra retornada pelo serviço, ainda não ligada à embalagem </summary>
        [Description("CONSULTADO")]
        Consultado = 4,
    }

    /// <summary>
    /// Unlike the other two enums in this file, this one has no Description attributes, so a lookup
    /// that reads Description finds none here.
    /// </summary>
    public enum CalreLiaTipoOperacaoSaneamentoEnum {
        /// <summary>
        /// Zero is the default, so an unset field of this type means Completo.
        /// </summary>
        Completo = 0,
        /// <summary>
        /// Renumbering changes the meaning of any value already saved as a number.
        /// </summary>
        NotaFiscalFornecedor = 1,
    }
}
