using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Atendimento {
    /// <summary>
    /// Fases de um atendimento.
    /// </summary>
    public enum AtendimentoEstadoEnum {
        /// <summary> Estado aberto do Atendimento </summary>
        [Description("Aberto")] Aberto = 1,

        /// <summary> Itens do atendimento separados (balcão web) </summary>
        [Description("Separação Finalizada")] SeparacaoFinalizada = 2,

        /// <summary> Pagamento do atendimento informado (balcão web) </summary>
        [Description("Dados Financeiros Finalizados")] DadosFinanceiroFinalizado = 3,

        /// <summary> Estado encerrado com dados de Pré-Venda </summary>
        [Description("Pré-Venda")] EncerradoPreVenda = 10,

        /// <summary> Estado encerrado com dados de DAV </summary>
        [Description("DAV")] EncerradoDAV = 11,

        /// <summary> Estado encerrado com dados de Venda(NFe) </summary>
        [Description("Venda(NFe)")] EncerradoVendaNFe = 12, 

        /// <summary> Estado encerrado com dados de Venda(NFCe) </summary>
        [Description("Venda(NFCe)")] EncerradoVendaNFCe = 13,

        /// <summary> Estado encerrado com dados de Venda(ECF) </summary>
        [Description("Venda(ECF)")] EncerradoVendaECF = 14,

        /// <summary> Estado encerrado com dados de Venda </summary>
        [Description("Venda")] EncerradoVenda = 15,

        /// <summary> Estado com dependencia no condicional</summary>
        [Description("Condicional")] Condicional = 16, 

        /// <summary> Estado de cancelamento do atendimento </summary>
        [Description("Cancelado")] Cancelado = 100,

        /// <summary> Estado de cancelamento do atendimento sem conclusão </summary>
        [Description("Cancelado Sem Conclusão")] CanceladoSemConclusao = 101,
    }

    /// <summary>
    /// Estados de um item de um atendimento.
    /// </summary>
    public enum AtendimentoItemEstadoEnum {
        /// <summary> Estado válido de um atendimento </summary>
        [Description("Válido")] Valido = 0,

        /// <summary> Estado cancelado de um atendimento </summary>
        [Description("Cancelado")] Cancelado = 1,

        /// <summary> Estado inválido de um atendimento </summary>
        [Description("Inválido")] Invalido = 2,
    }

    /// <summary>
    /// Tipos de log de um item de atendimento
    /// </summary>
    public enum AtendimentoItemLogTipoEnum {
        /// <summary> Registro de gravações de um item de atendimento </summary>
        [Description("Inclusão")] Inclusao = 0,

        /// <summary> Registro de edições de um item de atendimento </summary>
        [Description("Edição")] Edicao = 1,

        /// <summary> Registro de cancelamento de um item de atendimento </summary>
        [Description("Cancelamento")] Cancelamento = 2,

        /// <summary> Registro de gravações de um item de atendimento condicional </summary>
        [Description("Inclusão Condicional")] InclusaoCondicional = 3,

        /// <summary> Registro de edições de um item de atendimento condicional</summary>
        [Description("Edição Condicional")] EdicaoCondicional = 4,

        /// <summary> Registro de cancelamento de um item de atendimento condicional </summary>
        [Description("Cancelamento Condicional")] CancelamentoCondicional = 5,
    }

    /// <summary>
    /// Tipo de preço utilizado em um item de um atendimento
    /// </summary>
    public enum AtendimentoItemTipoPrecoEnum {
        PrecoVenda = 0, PrecoAtacado = 1, Convenio = 2, PromocaoScanntech = 3
    }

    /// <summary>
    /// Tipo de atendimento
    /// </summary>
    public enum AtendimentoTipoEnum {
        /// <summary>Tipo Atendimento</summary>
        [Description("Atendimento")] Atendimento = 0,

        /// <summary>Tipo Ordem de Serviço</summary>
        [Description("Ordem de Serviço")] OrdemServico = 1
    }

    /// <summary>
    /// Estados de um condicional
    /// </summary>
    public enum CondicionalEstadoEnum {
        /// <summary> Estado pendente do condicional </summary>
        [Description("Pendente")] Pendente = 0,

        /// <summary> Estado concluído do condicional </summary>
        [Description("Concluido")] Concluido = 1,

        /// <summary> Estado cancelado do condicional </summary>
        [Description("Cancelado")] Cancelado = 2
    }

    /// <summary>
    /// Origem do condicional
    /// </summary>
    public enum CondicionalOrigemEnum {
        /// <summary>Venda através de um atendimento</summary>
        [Description("Atendimento")] Atendimento = 0,

        /// <summary>Venda através de um condicional</summary>
        [Description("Condicional")] Condicional = 1
    }

    /// <summary>
    /// Estados de um DAV
    /// </summary>
    public enum DAVEstadoEnum {
        /// <summary> Estado pendente de DAV </summary>
        [Description("Pendente")] Pendente = 0,

        /// <summary> Estado concluido (encerrado) de DAV </summary>
        [Description("Pré-Venda")] ConcluidoPreVenda = 1,

        /// <summary> Estado cancelado de DAV </summary>
        [Description("Cancelado")] Cancelado = 2,

        /// <summary> DAV devolvido ao balcão </summary>
        [Description("Retornado")] Retornado = 3
    }

    /// <summary>
    /// Estados de um estorno
    /// </summary>
    public enum EstornoEstadoEnum {
        /// <summary> Estado aberto do estorno </summary>
        [Description("Aberto")] Aberto = 0,

        /// <summary> Estado em faturamento do estorno </summary>
        [Description("Em Faturamento")] EmFaturamento = 1,

        /// <summary> Estado faturado do estorno </summary>
        [Description("Faturado")] Faturado = 2,

        /// <summary> Estado faturado NFE do estorno </summary>
        [Description("Faturado NFe")] FaturadoNfe = 3,
        
        /// <summary> Estado cancelado do estorno </summary>
        [Description("Cancelado")] Cancelado = 10
    }

    /// <summary>
    /// Tipos de formação de preço
    /// </summary>
    public enum FormacaoPrecoTipoEnum {
        /// <summary> Tipo padrão de formação de preço </summary>
        [Description("Padrão")] Padrao = 0,
        
        /// <summary> Tipo simples de formação de preço</summary>
        [Description("Simples")] Simples = 1,

        /// <summary> Tipo simplificada de formação de preço da tabela dois</summary>
        [Description("Tabela Dois")] SimplificadaTabelaDois = 2
    }

    /// <summary>
    /// Tipos dos campos das Ordem de Serviço
    /// </summary>
    public enum OrdemServicoCampoTipoEnum {
        /// <summary> Campo do tipo texto </summary>
        [Description("Texto")] Texto = 0,

        /// <summary> Campo do tipo numero inteiro </summary>
        [Description("Número")] Numero = 1,

        /// <summary> Campo do tipo numero decimal </summary>
        [Description("Decimal")] Decimal = 2,

        /// <summary> Campo do boleano </summary>
        [Description("Check")] Bool = 3,

        /// <summary> Campo do texto longo </summary>
        [Description("Área de texto")] AreaTexto = 4
    }

    /// <summary>
    /// Estados de uma Ordem de Serviço
    /// </summary>
    public enum OrdemServicoEstadoEnum {
        /// <summary> Estado aberto da O.S </summary>
        [Description("Aberto")] Aberto = 1,

        /// <summary> Estado liberado da O.S </summary>
        [Description("Liberado")] Liberado = 2,

        /// <summary> Estado encerrado da O.S </summary>
        [Description("Concluido")] Concluido = 3,
    }

    /// <summary>
    /// Estados do processamento da redução Z do PAF
    /// </summary>
    public enum PafReducaoZEstadoProcessamentoEnum {
        /// <summary> Aguardando segregação dos CSTs por NCM </summary>
        Aguardando = 0,
        /// <summary> Redução Z Processada com Sucesso </summary>
        Sucesso = 1,
        /// <summary> Erro ao processar a redução Z em NCM </summary>
        Erro = 2,
    }

    /// <summary>
    /// Estados de uma pré-venda
    /// </summary>
    public enum PreVendaEstadoEnum {
        /// <summary> Estado pendente de pré-venda </summary>
        [Description("Pendente")] Pendente = 0,

        /// <summary> Estado concluido (encerrado) de pré-venda com dados de Venda ECF </summary>
        [Description("Venda ECF")] ConcluidoVendaECF = 1,

        /// <summary> Estado concluido (encerrado) de pré-venda com dados de Venda NFE </summary>
        [Description("Venda NFe")] ConcluidoVendaNFe = 2,

        /// <summary> Estado concluido (encerrado) de pré-venda com dados de Venda </summary>
        [Description("Venda")] ConcluidoVenda = 3,

        /// <summary> Estado concluido (encerrado) de pré-venda com dados de Venda NFCe </summary>
        [Description("Venda NFCe")] ConcluidoVendaNFCe = 4, 

        /// <summary> Estado cancelado de pré-venda </summary>
        [Description("Cancelado")] Cancelado = 5,

        /// <summary> Estado retornada de pré-venda </summary>
        [Description("Retornada")] Retornada = 6,

        /// <summary> Pré-venda mesclada em outra </summary>
        [Description("Mesclado")] Mesclado = 7
    }

    /// <summary>
    /// Estado de um serviço item.
    /// </summary>
    public enum ServicoItemEstadoEnum {
        /// <summary> Estado válido de um serviço </summary>
        [Description("Válido")] Valido = 0,

        /// <summary> Estado cancelado de um serviço </summary>
        [Description("Cancelado")] Cancelado = 1,

        /// <summary> Estado inválido de um serviço </summary>
        [Description("Inválido")] Invalido = 2,
    }

    /// <summary>
    /// Estados de uma Venda de um Atendimento 
    /// </summary>
    public enum VendaEcfEstadoEnum {
        /// <summary> Estado de Concluída de uma Venda do ECF</summary>
        Concluida = 0,

        /// <summary> Estado de Cancelada de uma Venda do ECF</summary>
        Cancelada = 1,
    }

    /// <summary>
    /// Estados de uma Venda de um Atendimento
    /// </summary>
    public enum VendaEstadoEnum {
        /// <summary> Estado de Concluída de uma Venda </summary>
        [Description("Concluída")] Concluida = 0,

        /// <summary> Estado de NFe Emitida de uma Venda </summary>
        [Description("Emitida NFe")] EmitidaNFe = 1,

        /// <summary> Estado de NFCe Emitida de uma Venda </summary>
        [Description("Emitida NFCe")] EmitidaNFCe = 2,

        /// <summary> Estado de Cupom Fiscal Emitido de uma Venda </summary>
        [Description("Emitido Cupom Fiscal")] EmitidaECF = 3,

        /// <summary> Estado de Cancelada de uma Venda </summary>
        [Description("Cancelada")] Cancelada = 10,

        /// <summary> Estado de Pendente Entrega de uma Venda </summary>
        [Description("Pendente Entrega")] PendenteEntrega = 11,

        /// <summary> Estado de Pendente Entrega NFe de uma Venda </summary>
        [Description("Pendente Entrega NFe")] PendenteEntregaNFe = 12,

        /// <summary> Estado de Pendente Entrega NFCe de uma Venda </summary>
        [Description("Pendente Entrega NFCe")] PendenteEntregaNFCe = 13,

        /// <summary> Estado de Pendente Parcial de uma Venda </summary>
        [Description("Pendente Parcial")] PendenteParcial = 14,

        /// <summary> Venda gerada de um atendimento, ainda sem documento fiscal </summary>
        [Description("Pedido")] Pedido = 15,

        /// <summary> Venda com nota emitida e ainda não impressa </summary>
        [Description("Fechado Não Impresso")] FechadoNaoImpresso = 16,
    }
}
