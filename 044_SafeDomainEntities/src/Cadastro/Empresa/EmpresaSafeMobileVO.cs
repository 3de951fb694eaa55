/*
 * Maps one row of the Empresa table onto a plain property bag. Each property carries attributes
 * from the imported data-framework namespace, giving its column name, display header, nullability
 * and maximum length. The properties hold company registration and address data, sales and
 * cost-centre defaults, mail server settings and many switches for the mobile side. There are no
 * methods, so no call order applies and all state is the property values.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Cadastro.Empresa
{
    /// <summary>
    /// The class name differs from the table name, so the Name given here ties the class to
    /// "Empresa".
    /// </summary>
    [Table(Name = "Empresa", Description = "Tabela de Cadastro de Empresas")]
    public class EmpresaSafeMobileVO : SafeEntity
    {
        /// <summary>
        /// Id maps to the column Codigo and is marked as the incremental key. The setter is
        /// protected, so only this class or a subclass can assign it. Double? lets Id be null on an
        /// instance that has not been given a key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public Double? Id { get; protected set; }

        /// <summary>
        /// Razao is declared non-nullable with a limit of 50 characters; Fantasia has the same
        /// length but no nullability setting.
        /// </summary>
        [Column(Name = "Razao", Header = "Razão", IsNullable = false, Length = 50)]
        public String Razao { get; set; }

        [Column(Name = "Fantasia", Header = "Fantasia", Length = 50)]
        public String Fantasia { get; set; }

        /// <summary>
        /// The property Cnpj reads the column CGC; only the header says CNPJ, so searches by column
        /// name must use CGC.
        /// </summary>
        [Column(Name = "CGC", Header = "CNPJ", IsNullable = false, Length = 14)]
        public String Cnpj { get; set; }

        [Column(Name = "InscricaoEstadual", Header = "IE", IsNullable = false, Length = 14)]
        public String Ie { get; set; }

        /// <summary>
        /// Ie and InscricaoMunicipal share the non-nullable, 14-character declaration of Cnpj.
        /// </summary>
        [Column(Name = "InscricaoMunicipal", Header = "InscricaoMunicipal", IsNullable = false, Length = 14)]
        public String InscricaoMunicipal { get; set; }

        /// <summary>
        /// No Length or IsNullable is given here, so whatever defaults the attribute has apply.
        /// </summary>
        [Column(Name = "RegimeTributario", Header = "Regime Tributario")]
        public String RegimeTributario { get; set; }

        /// <summary>
        /// The address block from CEP to Fone is explicitly nullable, with tight lengths: 8 for
        /// CEP, 2 for UF and 11 for Fone.
        /// </summary>
        [Column(Name = "CEP", Header = "CEP do Endereço", IsNullable = true, Length = 8)]
        public String CEP { get; set; }

        [Column(Name = "Endereco", Header = "Endereço", IsNullable = true, Length = 60)]
        public String Endereco { get; set; }

        [Column(Name = "Numero", Header = "Número do Endereço", IsNullable = true, Length = 10)]
        public String Numero { get; set; }

        [Column(Name = "Complemento", Header = "Complemento do Endereço", IsNullable = true, Length = 60)]
        public String Complemento { get; set; }

        [Column(Name = "Bairro", Header = "Bairro do Endereço", IsNullable = true, Length = 60)]
        public String Bairro { get; set; }

        /// <summary>
        /// The property Municipio maps to the column Cidade.
        /// </summary>
        [Column(Name = "Cidade", Header = "Município do Endereço", IsNullable = true, Length = 60)]
        public String Municipio { get; set; }

        [Column(Name = "UF", Header = "UF do Município", IsNullable = true, Length = 2)]
        public String UF { get; set; }

        [Column(Name = "Fone", Header = "Fone", IsNullable = true, Length = 11)]
        public String Fone { get; set; }

        /// <summary>
        /// ClienteConsumidor and the cost-centre fields below are non-nullable Double values. Only
        /// CentroCustoCancelamento is Double?, so it alone can be left unset.
        /// </summary>
        [Column(Name = "ClienteaVista", Header = "Cliente Consumidor")]
        public Double ClienteConsumidor { get; set; }

        [Column(Name = "cCustoVendaVista", Header = "Centro de Custo Venda Dinheiro")]
        public Double CentroCustoVendaVista { get; set; }

        /// <summary>
        /// Column and property names diverge in this group: cCustoCartao feeds
        /// CentroCustoVendaCartao and cCustoCHVendaPrazo feeds CentroCustoVendaCheque.
        /// </summary>
        [Column(Name = "cCustoCartao", Header = "Centro de Custo Venda Cartão")]
        public Double CentroCustoVendaCartao { get; set; }

        [Column(Name = "cCustoVendaPrazo", Header = "Centro de Custo Venda Prazo")]
        public Double CentroCustoVendaPrazo { get; set; }

        [Column(Name = "cCustoCHVendaPrazo", Header = "Centro de Custo Venda Cheque")]
        public Double CentroCustoVendaCheque { get; set; }

        [Column(Name = "cCustoCancelamento", Header = "Centro de Custo Cancelamento Venda")]
        public Double? CentroCustoCancelamento { get; set; }

        /// <summary>
        /// The money and rate settings are Decimal with no scale declared. DiasProtestoBoleto is
        /// also Decimal even though its header counts days.
        /// </summary>
        [Column(Name = "DescontoMaximo", Header = "Desconto Máximo Venda")]
        public Decimal DescontoMaximo { get; set; }

        [Column(Name = "LimiteCredAuto", Header = "Limite Crédito Automático")]
        public Decimal LimiteCreditoAutomatico { get; set; }

        [Column(Name = "TxJuros", Header = "Taxa Juros")]
        public Decimal TaxaJuros { get; set; }

        [Column(Name = "TxMulta", Header = "Taxa Multa")]
        public Decimal TaxaMulta { get; set; }

        [Column(Name = "DiasProtestoBoleto", Header = "Dias de protesto do boleto")]
        public Decimal DiasProtestoBoleto { get; set; }

        /// <summary>
        /// Email through SmtpEnableSsl together describe the outgoing mail server: host, port,
        /// credentials and whether SSL is used.
        /// </summary>
        [Column(Name = "Email", Header = "E-mail", IsNullable = true, Length = 50)]
        public String Email { get; set; }

        [Column(Name = "SMTP", Header = "Servidor SMTP", IsNullable = true, Length = 50)]
        public String SmtpHost { get; set; }

        /// <summary>
        /// The attribute marks PortaSMTP as nullable, but the property is a non-nullable Int32.
        /// </summary>
        [Column(Name = "PortaSMTP", Header = "Porta Servidor SMTP", IsNullable = true)]
        public Int32 SmtpPort { get; set; }

        [Column(Name = "UsuarioSMTP", Header = "Usuário Servidor SMTP", IsNullable = true, Length = 50)]
        public String SmtpUserName { get; set; }

        [Column(Name = "SenhaSMTP", Header = "Senha Servidor SMTP", IsNullable = true, Length = 30)]
        public String SmtpPassword { get; set; }

        [Column(Name = "ConexaoSSL", Header = "Servidor SMTP Rerquer SSL?")]
        public Boolean SmtpEnableSsl { get; set; }

        /// <summary>
        /// The flags up to CondicionalAvancada are plain Boolean and always hold true or false.
        /// From MultPrecoPDA on, most flags are Boolean?, so null is a third state separate from
        /// false.
        /// </summary>
        [Column(Name = "EstoqueVendaPend", Header = "Baixa Estoque?")]
        public Boolean BaixaEstoqueVendaPendente { get; set; }

        [Column(Name = "BaixarEstoqueEmpresas", Header = "Baixa Estoque entre Empresas?")]
        public Boolean BaixarEstoqueEmpresas { get; set; }

        [Column(Name = "CondAvancado", Header = "Condicional Avançada?")]
        public Boolean CondicionalAvancada { get; set; }

        [Column(Name = "MultPrecoPDA", Header = "MultiPreco PDA")]
        public Boolean? MultPrecoPDA { get; set; }

        [Column(Name = "PrecoClientePDA", Header = "Preço por Cliente")]
        public Boolean? PrecoClientePDA { get; set; }

        [Column(Name = "BuscaAutoPDA", Header = "Busca automatica")]
        public Boolean? BuscaAutoPDA { get; set; }

        [Column(Name = "EnviarEmailPedidoPda", Header = "EnviarEmailPedidoPda", IsNullable = true)]
        public Boolean? EnviarEmailPedidoPda { get; set; }

        [Column(Name = "EmitirBoletoVendaPda", Header = "EmitirBoletoVendaPda", IsNullable = true)]
        public Boolean? EmitirBoletoVendaPDA { get; set; }

        /// <summary>
        /// This holds a row count for the product grid, according to its header, stored as Double?.
        /// </summary>
        [Column(Name = "LinhasConsultaPDA", Header = "Quantidade linhas Grid Produtos", IsNullable = true)]
        public Double? LinhasConsultaPDA { get; set; }

        [Column(Name = "PermitirAlteracaoPlanoPDA", Header = "PermitirAlteracaoPlano")]
        public Boolean? PermitirAlteracaoPlanoPDA { get; set; }

        /// <summary>
        /// This switch works with ExcluirPedidosAntigosDiasPDA below; its header describes a number
        /// of days during which operations are not deleted.
        /// </summary>
        [Column(Name = "excluirPedidosAntigosPDA", Header = "Permite Excluir Pedidos")]
        public Boolean? ExcluirPedidosAntigosPDA { get; set; }

        [Column(Name = "ExcluirPedidosAntigosDiasPDA", Header = "Quantidade de dias a não excluir operações ", IsNullable = true)]
        public Double? ExcluirPedidosAntigosDiasPDA { get; set; }

        [Column(Name = "ChecarCorreioInternoPedidoVendaPDA", Header = "Checar se possui correio não lido ao efetuar pedido e venda")]
        public Boolean? ChecarCorreioInternoPedidoVendaPDA { get; set; }

        [Column(Name = "IsPesquisaCamposExtrasProdutosPDA", Header = "Validação para enviar campos extras dos produtos")]
        public Boolean? IsPesquisaCamposExtrasProdutosPDA { get; set; }

        [Column(Name = "IsPermiteDescontoFinalVendaPDA", Header = "Validação para permitir desconto final na venda")]
        public Boolean? IsPermiteDescontoFinalVendaPDA { get; set; }

        /// <summary>
        /// The property DiasCarenciaPedidoPDA reads the column CarenciaDplAtrasoPDA.
        /// </summary>
        [Column(Name = "CarenciaDplAtrasoPDA", Header = "Quantidade dias de carência para pedidos", IsNullable = true)]
        public Double? DiasCarenciaPedidoPDA { get; set; }

        /// <summary>
        /// This is an Int32? count of decimal places for prices. Its column,
        /// CasasDecimaisPrecoVenda, lacks the PDA suffix that the property name has.
        /// </summary>
        [Column(Name = "CasasDecimaisPrecoVenda", Header = "Quantidade casas decimais preços", IsNullable = true)]
        public Int32? QuantidadeCasasDecimaisPrecoPDA { get; set; }

        /// <summary>
        /// This and NaoUtilizarPrecoCondicionalPDA declare no Header.
        /// </summary>
        [Column(Name = "ReceberDadosParcialPDA", IsNullable = true)]
        public Boolean? ReceberDadosParcialPDA { get; set; }

        [Column(Name = "NaoUtilizarPrecoCondicionalPDA", IsNullable = true)]
        public Boolean? NaoUtilizarPrecoCondicionalPDA { get; set; }

        [Column(Name = "PrecoPlanoPDA", Header = "Preco por Planos")]
        public Boolean? PrecoPlanoPDA { get; set; }

        [Column(Name = "NaoBloquearCadNovoClientePDA", Header = "Não bloquear cadastros novos no Safe enviados pelo PDA")]
        public Boolean? NaoBloquearCadNovoClientePDA { get; set; }

        /// <summary>
        /// SaldoDescontoVendedor and SaldoDescontoVendedorPercMax form a pair: a non-nullable
        /// switch and a Decimal maximum percentage, both with no Header.
        /// </summary>
        [Column(Name = "SaldoDescontoVendedor")]
        public Boolean SaldoDescontoVendedor { get; set; }

        [Column(Name = "SaldoDescontoVendedorPercMax")]
        public Decimal SaldoDescontoVendedorPercMax { get; set; }

        /// <summary>
        /// DescFlex, NaoAgruparItemPDA and ConsiderarFamiliaTabelaProgressiva give only a column
        /// name. Of these, only NaoAgruparItemPDA is nullable.
        /// </summary>
        [Column(Name = "DescFlex")]
        public Boolean DescFlex { get; set; }

        [Column(Name = "NaoAgruparItemPDA")]
        public Boolean? NaoAgruparItemPDA { get; set; }

        [Column(Name = "ConsiderarFamiliaTabelaProgressiva")]
        public Boolean ConsiderarFamiliaTabelaProgressiva { get; set; }

        /// <summary>
        /// These four flags restrict which products, stock, clients and plans are listed per seller
        /// or client, going by their headers.
        /// </summary>
        [Column(Name = "ProdutosVendedorPDA", Header = "Produtos por Vendedor")]
        public Boolean? ProdutosVendedorPDA { get; set; }

        [Column(Name = "EstoqueDemaisProdutosPDA", Header = "Listar Estoque demais Produtos")]
        public Boolean? EstoqueDemaisProdutosPDA { get; set; }

        [Column(Name = "ClientesVendedorPDA", Header = "Clientes por Vendedor")]
        public Boolean? ClientesVendedorPDA { get; set; }

        [Column(Name = "PlanosClientePDA", Header = "Planos por Cliente")]
        public Boolean? PlanosClientePDA { get; set; }

        /// <summary>
        /// EfetuarPedidoPDA through AtualizarPrecosAbertoPedidoPDA group the order settings:
        /// whether orders are allowed, stock display and checks, receipt printing, cash plans and
        /// price refresh.
        /// </summary>
        [Column(Name = "EfetuarPedidoPDA", Header = "Efetua Pedido")]
        public Boolean? EfetuarPedidoPDA { get; set; }

        [Column(Name = "MostraEstoquePedidoPDA", Header = "Mostra estoque ao efetuar Pedido")]
        public Boolean? MostrarEstoquePedidoPDA { get; set; }

        [Column(Name = "ChecaEstoquePedidoPDA", Header = "Checa estoque ao efetuar Pedido")]
        public Boolean? ChecaEstoquePedidoPDA { get; set; }

        [Column(Name = "ComprovanteEfetuarPedidoPDA", Header = "Imprime Comprovante ao efetuar Pedido")]
        public Boolean? ComprovanteEfetuarPedidoPDA { get; set; }

        [Column(Name = "PlanoAvistaPedidoPDA", Header = "Utiliza planos a vista ao efetuar Pedido")]
        public Boolean? PlanoAvistaPedidoPDA { get; set; }

        [Column(Name = "AtualizarPrecosAbertoPedidoPDA", Header = "Atualizar preços de pedidos em Aberto ou Prontos")]
        public Boolean? AtualizarPrecosAbertoPedidoPDA { get; set; }

        /// <summary>
        /// EfetuarVendaPDA through ChecaEstoqueVendaPDA repeat the order pattern for sales and add
        /// DANFESimplificadoVendaPDA.
        /// </summary>
        [Column(Name = "EfetuarVendaPDA", Header = "Efetua Venda")]
        public Boolean? EfetuarVendaPDA { get; set; }

        [Column(Name = "MostrarEstoqueVendaPDA", Header = "Mostra Estoque ao Efetuar Venda")]
        public Boolean? MostrarEstoqueVendaPDA { get; set; }

        [Column(Name = "ComprovanteEfetuarVendaPDA", Header = "Imprime comprovante ao efetuar Venda")]
        public Boolean? ComprovanteEfetuarVendaPDA { get; set; }

        [Column(Name = "DANFESimplificadoVendaPDA", Header = "Danfe Simplificada")]
        public Boolean? DANFESimplificadoVendaPDA { get; set; }

        [Column(Name = "ChecaEstoqueVendaPDA", Header = "Checa estoque ao efetuar Venda")]
        public Boolean? ChecaEstoqueVendaPDA { get; set; }

        /// <summary>
        /// The property EfetuarOrcamentoPDA maps to the shorter column name OrcamentoPDA.
        /// </summary>
        [Column(Name = "OrcamentoPDA", Header = "Efetua Orçamento")]
        public Boolean? EfetuarOrcamentoPDA { get; set; }
    }
}
