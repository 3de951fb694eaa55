namespace PelnoDex.Business.Enums.Operacao.Liberacao
{
    /// <summary>
    /// Enumerador contendo os tipos de liberaçao tipo supervisor para os cadastros, operacoes e relatorios
    /// </summary>
    public enum SupervisorTipoOperacaoLiberacao
    {
        /// <summary>
        /// Filtrar Cliente Bloqueado Para Faturar,(carregarcombofaturamento)
        /// </summary>
        ClienteBloqueado = 1,
        /// <summary>
        /// Filtrar Cliente Limite Estourado Para Faturar,(carregarcombofaturamento)
        /// </summary>
        ClienteLimite = 2,
        /// <summary>
        /// Filtrar Cliente Inadimplente Para Faturar,(carregarcombofaturamento)
        /// </summary>
        ClienteInadimplente = 3,
        /// <summary>
        /// Filtrar Parcelas Inferiores Ao Minimo Para Faturar,(carregarcombofaturamento)
        /// </summary>
        ParcelaMenorMinimo = 4,
        /// <summary>
        /// Filtrar Clientes Sem Entrada Para Faturar,(carregarcombofaturamento)
        /// </summary>
        SemImplantacao = 5,
        /// <summary>
        /// Filtrar produtos sem estoque para faturar
        /// </summary>
        ProdutoSemEstoque = 6,
        /// <summary>
        /// Pedido de desconto maximo por produto ultrapassado
        /// </summary>
        ProdutoDescontoMaximoAtingido = 7,
        /// <summary>
        /// Pedido de desconto mamixo por atendimento ultrapassado
        /// </summary>
        AtendimentoDescontoMaximoAtingido = 8,
        /// <summary>
        /// Filtrar Cliente Limite De Credito Mensal Estourado Para Faturar,(carregarcombofaturamento)
        /// </summary>
        ClienteLimiteMensal = 9,
        /// <summary>
        /// Filtrar Preco Notafiscal Maior Que Pedido Para Faturar,(carregarcombofaturamento)
        /// </summary>
        PrecoNotaMaiorPedido = 10,
        /// <summary>
        /// Cancelar Produto Impresso na Mesa.
        /// </summary>
        CancelarProdutoMesa = 11,
        /// <summary>
        /// Ajuste de saldo na registradora
        /// </summary>
        AjusteRegistradora = 12,
        /// <summary>
        /// Inativar produtos sem movimentação
        /// </summary>
        InativarProdutosSemMovimentacao = 13,
        /// <summary>
        /// Pacotes atrasados na data exame
        /// </summary>
        CondicionalAtrasado = 14,
        /// <summary>
        /// Alteração da taxa da forma de pagamento cartão.
        /// </summary>
        TaxaCartaoAlterada = 15,
        /// <summary>
        /// Utilizado para gerar um pedido de venda liberado quando o lucro bruto for menor que o ponto de equilibrio
        /// </summary>
        PontoEquilibrio = 16,
        /// <summary>
        /// Liberação de diferença entre valor baixa faturamento a pagar e nota fiscal
        /// </summary>
        ValorFaturamentoPagarDiferenteOperacao = 17,
        /// <summary>
        /// Faturar todos os preços de compra de uma nota fiscal com fornecedor
        /// </summary>
        FaturarTodosPrecosCompraNotaFiscalFornecedor = 18,
        /// <summary>
        /// PDV - Encerrar registradora
        /// </summary>
        EncerrarRegistradoraPDVGestor = 19,
        /// <summary>
        /// PDV - Cancelar Retirada
        /// </summary>
        CancelarRetiradaItem = 20,
        /// <summary>
        /// PDV - Produto com retirada pendente
        /// </summary>
        ProdutoRetirarPendente = 21,
        /// <summary>
        /// Reverter lançamento de inventário do estoque
        /// </summary>
        ReverterBalancoEstoque = 22,
        /// <summary>
        /// Reverter Vinculação de Nota Com a Venda
        /// </summary>
        DesvincularNotaDaVenda = 23,
        /// <summary>
        /// Alterar movimentacao de documento a receber
        /// </summary>
        AlterarDocumentoReceber = 24,
        /// <summary>
        /// Conceder desconto ao receber um titulo
        /// </summary>
        DescontoRecebimento = 25,
        /// <summary>
        /// Abater Juros ao receber um titulo
        /// </summary>
        AbaterJurosRecebimento = 26,
        /// <summary>
        /// Abater Multa ao receber um titulo
        /// </summary>
        AbaterMultaRecebimento = 27,
        /// <summary>
        /// Editar Movimentação Tesouraria
        /// </summary>
        EditarMovimentacaoTesouraria = 28,
        /// <summary>
        /// Editar Movimentação Conta Bancária
        /// </summary>
        EditarMovimentacaoContaBancaria = 29,
        /// <summary>
        /// Editar Movimentação Registradora
        /// </summary>
        EditarMovimentacaoRegistradora = 30,
        /// <summary>
        /// Editar Motivo Desistência Lead.
        /// </summary>
        EditarMotivoDesistencia = 31,
        /// <summary>
        /// Cancelar Ficha Técnica
        /// </summary>
        CancelarFichaTecnica = 32,
        /// <summary>
        /// Operações sobre um atendimento que já passou por liberação de desconto.
        /// </summary>
        OperacaoSobreAtendimentoComDesconto = 33,
        /// <summary>
        /// Retornar atendimento.
        /// </summary>
        RetornarAtendimento = 34,
        /// <summary>
        /// Duplicar atendimento
        /// </summary>
        DuplicarAtendimento = 35,
        /// <summary>
        /// Reabrir Atendimento
        /// </summary>
        ReabrirAtendimento = 36,
        /// <summary>
        /// Reimprimir Vale a Faturar com data vencida
        /// </summary>
        ReimprimirVale = 37,
        /// <summary>
        /// Reativar produtos sem movimentação
        /// </summary>
        ReativarProdutosSemMovimentacao = 38,
        /// <summary>
        /// Saída com tipo de estoque supervisionada.
        /// </summary>
        SaidaEstoqueSupervisionada = 39,
        /// <summary>
        /// Entrada com tipo de estoque supervisionada.
        /// </summary>
        EntradaEstoqueSupervisionada = 40,
        /// <summary>
        /// Forma de pagamento com tipo de movimentação supervisionada.
        /// </summary>
        FormaPagamentoSupervisionada = 41,
        /// <summary>
        /// Cancelar Vale
        /// </summary>
        CancelarVale = 42,

        /// <summary>
        /// Gerar pré-venda com produtos sem estoque
        /// </summary>
        GerarPreVendaComProdutosSemEstoque = 43,

        /// <summary>
        /// Gerar venda com produtos sem estoque
        /// </summary>
        GerarVendaComProdutosSemEstoque = 44,

        /// <summary>
        /// Incluir Venda Item Condicional
        /// </summary>
        IncluirAtendimentoItemCondicional = 45,

        /// <summary>
        /// Alterar Venda Item Condicional
        /// </summary>
        EditarAtendimentoItemCondicional = 46,

        /// <summary>
        /// Excluir Venda Item Condicional
        /// </summary>
        ExcluirAtendimentoItemCondicional = 47,

        /// <summary>
        /// Liberar acesso remoto via PDV
        /// </summary>
        AutorizacaoRemotaPDV = 48,

        /// <summary>
        /// Finalizar um Atendimento e Registrar Venda como Condicional.
        /// </summary>
        FinalizarAtendimentoComoCondicional = 49,

        /// <summary>
        /// Lançamento de contrato sem mensalidade
        /// </summary>
        LancamentoContratoSemMensalidade = 50,

        /// <summary>
        /// Inclusão de movimentação na registradora
        /// </summary>
        InclusaoMovimentacaoRegistradora = 51,

        Cancelamento = 52,
        RegistrarCapturarCodigoProduto = 53,
        AlterarPreco = 54,
        PermitirInformarDescontoNoItem = 55,
        AlterarAliquotaItem = 56,
        SubstituirProduto = 57,
        CancelarPagamentoNFCe = 58,
        CancelarItensTodosOsItens = 59,
        Outro = 60
    }
}
