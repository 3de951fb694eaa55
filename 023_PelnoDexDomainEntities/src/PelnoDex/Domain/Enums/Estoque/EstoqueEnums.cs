using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Estoque
{
    /// <summary>
    /// Estados de um estorno
    /// </summary>
    public enum EstornoEstadoEnum {
        /// <summary> Estado aberto do estorno </summary>
        [Description("Aberto")] Aberto = 1,

        /// <summary> Estado concluido do estorno </summary>
        [Description("Concluído")] Concluido = 2,

        /// <summary> Estado cancelado do estorno </summary>
        [Description("Cancelado")] Cancelado = 10
    }

    /// <summary>
    /// Estado da Ficha Técnica de Operação
    /// </summary>
    public enum FichaTecnicaOperacaoEstadoEnum {
        /// <summary> Estado válido do estoque </summary>
        [Description("Válida")] Valida = 1,

        /// <summary> Estado cancelado do estoque </summary>
        [Description("Cancelada")] Cancelada = 10,

        /// <summary> Produção em processamento </summary>
        [Description("Processando")] Processando = 2
    }

    /// <summary>
    /// Estado da Saída Diversas
    /// </summary>
    public enum SaidaDiversaEstoqueEstadoEnum {
        /// <summary> Estado aberto da saída diversa </summary>
        [Description("Aberta")] Aberta = 1,

        /// <summary> Estado concluído da saída diversa </summary>
        [Description("Concluída")] Concluida = 2,

        /// <summary> Estado emitida NFe da saída diversa</summary>
        [Description("Emitida NFe")] EmitidaNFe = 3,
        
        /// <summary> Estado cancelada da saída diversa </summary>
        [Description("Cancelada")] Cancelada = 10
    }

    /// <summary>
    /// Tipos do estoque de entrada e saida
    /// </summary>
    public enum TipoEntradaSaidaEnum {
        /// <summary> Tipo entrada de NFe de fornecedor </summary>
        [Description("NFe Fornecedor")] EntradaNFeFornecedor = 1,

        /// <summary> Tipo saida de NFe propria</summary>
        [Description("NFe Propria Saida")] SaidaNFePropria = 2,

        /// <summary> Tipo entrada de NFe propria </summary>
        [Description("NFe Propria Entrada")] EntradaNFePropria = 3,

        /// <summary> Tipo saida de ECF </summary>
        [Description("ECF Saida")] SaidaECFSaida = 4,

        /// <summary> Tipo entrada de estoque inicial </summary>
        [Description("Estoque Inicial")] EntradaEstoqueInicial = 5,

        /// <summary> Tipo saida de vendas </summary>
        [Description("Venda")] Venda = 6,

        /// <summary> Tipo ajuste de entrada no estoque </summary>
        [Description("Ajuste Entrada Estoque")] AjusteEntradaEstoque = 7,

        /// <summary> Tipo ajuste de saida no estoque </summary>
        [Description("Ajuste Saida Estoque")] AjusteSaidaEstoque = 8,

        /// <summary> Tipo entrada de compras não fiscal </summary>
        [Description("Entrada Estoque")] EntradaEstoque = 9,

        /// <summary> Tipo entrada de retirada </summary>
        [Description("Venda Futura Faturamento")] EntradaVendaFuturaFaturamento = 10,

        /// <summary> Tipo entrada de venda de estorno </summary>
        [Description("Estorno")] EntradaEstorno = 11,

        /// <summary> Tipo saida de saida diversa </summary>
        [Description("Saida Diversa")] SaidaDiversa = 12,

        /// <summary> Tipo saída de atendimento condicional</summary>
        [Description("Condicional Saida")] CondicionalSaida = 13,

        /// <summary> Tipo saida de retirada de venda futura</summary>
        [Description("Venda Futura Retirada")] SaidaVendaFuturaRetirada = 14,

        /// <summary> Tipo entrada de atendimento condicional</summary>
        [Description("Condicional Entrada")] CondicionalEntrada = 15,

        /// <summary> Tipo de entrada de ficha técnica de operação</summary>
        [Description("Ficha Técnica Entrada")] FichaTecnicaEntrada = 16,
        
        /// <summary> Tipo de saída de ficha técnica de operação</summary>
        [Description("Ficha Técnica Saída")] FichaTecnicaSaida = 17,

        /// <summary>Tipo saida de vendas utilizada para estoque do atendimento NF</summary>
        [Description("Venda NF")] VendaNF = 18,

        /// <summary>Tipo saida de NFe propria Manual</summary>
        [Description("NFe Saida Manual")] SaidaNFePropriaManual = 19,

        /// <summary>Tipo entrada de NFe propria Manual</summary>
        [Description("NFe Entrada Manual")] EntradaNFePropriaManual = 20,
    }

    /// <summary>
    /// Tipos de operações do controle do estoque
    /// </summary>
    public enum TipoOperacaoEstoqueEnum {

        /// <summary>Tipo entrada de NFe de fornecedor</summary>
        EntradaFornecedorNFe=1,

        /// <summary>Tipo saida de NFe propria</summary>
        SaidaPropriaNFe=2,

        /// <summary>Tipo entrada de NFe propria</summary>
        EntradaPropriaNFe=3,

        /// <summary>Tipo saida de ECF</summary>
        SaidaECF=4, 

        /// <summary>Tipo saida de vendas</summary>
        Vendas=6, 

        /// <summary>Tipo entrada de estoque</summary>
        EntradaEstoque=7,

        /// <summary>Tipo saida de estoque não fiscal</summary>
        SaidaEstoque=8, 

        /// <summary>Tipo entrada de compras não fiscal</summary>
        [Description("Entrada de Estoque")] CompraNaoFiscal=9,

        /// <summary>Tipo entrada de retirada</summary>
        EntregaFuturaFaturamento=10, 

        /// <summary>Tipo entrada de venda de estorno</summary>
        VendaEstorno=11, 

        /// <summary>Tipo saida de saida diversa</summary>
        SaidaDiversa=12, 

        /// <summary>Tipo saída de atendimento condicional</summary>
        CondicionalSaida=13, 

        /// <summary>Tipo saida de retirada de venda futura</summary>
        EntregaFuturaRetirada=14, 

        /// <summary>Tipo entrada de atendimento condicional</summary>
        CondicionalEntrada=15, 

        /// <summary>Tipo de entrada de ficha técnica de operação</summary>
        FichaTecnicaEntrada=16,
        
        /// <summary>Tipo de saída de ficha técnica de operação</summary>
        FichaTecnicaSaida=17,

        /// <summary>Tipo saida de vendas utilizada para estoque do atendimento NF</summary>
        VendasNF=18, 

        /// <summary>Tipo saida de NFe propria Manual</summary>
        SaidaPropriaNFeManual=19,

        /// <summary>Tipo entrada de NFe propria Manual</summary>
        EntradaPropriaNFeManual=20,
    }

    /// <summary>
    /// Tipo de operação fiscal
    /// </summary>
    public enum TipoOperacaoFicalEnum {
        /// <summary> Tipo saída diversa de estoque </summary>
        [Description("Saida Diversa Estoque")] SaidaDiversaEstoque = 1,

        /// <summary> Tipo entrada diversa de estoque </summary>
        [Description("Entrada Diversa Estoque")] EntradaDiversaEstoque = 2,

        /// <summary>
        /// Values start at 1, so 0 is not a member. This namespace declares its own
        /// EstornoEstadoEnum, separate from the one in the Atendimento namespace and numbered
        /// differently (Aberto is 1 here and 0 there, Concluido is 2 here and Faturado is 2 there).
        /// Qualify the type by namespace and never convert between the two by number.
        /// TipoEntradaSaidaEnum and TipoOperacaoEstoqueEnum share numbers 1 to 20 for matching
        /// operations, except that TipoEntradaSaidaEnum defines 5 (EntradaEstoqueInicial) while
        /// TipoOperacaoEstoqueEnum has no 5. A cast from one to the other therefore yields an
        /// undefined member for 5. The names also differ at the same number: 7 is
        /// AjusteEntradaEstoque in one and EntradaEstoque in the other, and 9 is EntradaEstoque in
        /// one and CompraNaoFiscal in the other. Both enums must keep the same number for the same
        /// operation. Stock state enums here put cancellation at 10, leaving 3 to 9 for new active
        /// states.
        /// </summary>
        [Description("Estorno Venda ECF")] EstornoVendaEcf = 3
    }
}
