using Veltatec.Data.Framework.Attributes;
using System;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Sistema.Parametros
{
    /// <summary>
    /// View para Empresa
    /// </summary>
    [Table(Name = "VwSys_EmpresaParametro", Description = "View de Parâmetros de empresa", IsView = true, Resource = "View.VwSys_EmpresaParametro.sql")]
    public class EmpresaParametroVW : PelnoDexEntity
    {
        /// <summary>
        /// Código da Empresa
        /// </summary>
        
        [Column(Name = "cEmpresa", Header = "Código Empresa")]
        public double Empresa { get; set; }

        /// <summary>
        /// Codigo Empresa
        /// </summary>
        [Column(Name = "Codigo", Header = "Código Empresa")]
        public double Codigo { get; set; }

        /// <summary>
        /// Razao Social do Empresa
        /// </summary>
        [Column(Name = "Descricao", Header = "Razao Social da Empresa")]
        public string Descricao { get; set; }

        /// <summary>
        /// Código do Centro de Custo Transferencia Registradora Tesouraria
        /// </summary>
        [Column(Name = "CentroCustoTransferenciaRegistradoraTesouraria", Header = "Código Centro Custo Transferencia Registradora Tesouraria")]
        public double? CentroCustoTransferenciaRegistradoraTesouraria { get; set; }

        /// <summary>
        /// Código do Centro de Custo Transferencia Tesouraria Conta Bancária
        /// </summary>
        [Column(Name = "CentroCustoTransferenciaTesourariaContaBancaria", Header = "Código CentroCusto Transferencia Tesouraria ContaBancaria")]
        public double? CentroCustoTransferenciaTesourariaContaBancaria { get; set; }

        /// <summary>
        /// Codigo da Empresa Centro Custo Transferencia Tesouraria
        /// </summary>
        [Column(Name = "CentroCustoTransferenciaTesourariaRegistradora", Header = "Código Empresa Centro Custo Transferencia Tesouraria Registradora")]
        public double? CentroCustoTransferenciaTesourariaRegistradora { get; set; }

        /// <summary>
        /// IsJurosComposto? 
        /// </summary>
        [Column(Name = "IsJurosComposto", Header = "IsJurosComposto? ")]
        public bool IsJurosComposto { get; set; }

        /// <summary>
        /// Taxa Juros Diaria
        /// </summary>
        [Column(Name = "TaxaJurosDiaria", Header = "Taxa Juros Diaria")]
        public decimal? TaxaJurosDiaria { get; set; }

        /// <summary>
        /// Taxa Multa
        /// </summary>
        [Column(Name = "TaxaMulta", Header = "Taxa Multa")]
        public decimal? TaxaMulta { get; set; }

        /// <summary>
        /// Carência para juros e multa
        /// </summary>
        [Column(Name = "CarenciaJurosMulta", Header = "Carência para Juros e Multa")]
        public int CarenciaJurosMulta { get; set; }

        /// <summary>
        /// Código do Centro de Custo Padrão Registradora
        /// </summary>
        [Column(Name = "CentroCustoPadraoRegistradora", Header = "Código Centro de Custo Padrão Registradora")]
        public double? CentroCustoPadraoRegistradora { get; set; }

        /// <summary>
        /// Código do Centro de Custo Transferencia Tesouraria para Tesouraria
        /// </summary>
        [Column(Name = "CentroCustoTransferenciaTesourariaTesouraria", Header = "Código Centro Custo Transferencia Tesouraria para Tesouraria")]
        public double? CentroCustoTransferenciaTesourariaTesouraria { get; set; }

        /// <summary>
        /// Código do Centro de Custo Transferencia Conta Bancária para Tesouraria
        /// </summary>
        [Column(Name = "CentroCustoTransferenciaContaBancariaTesouraria", Header = "Código Centro Custo Transferencia Conta Bancária para Tesouraria")]
        public double? CentroCustoTransferenciaContaBancariaTesouraria { get; set; }

        /// <summary>
        /// Código do Centro de Custo da Central de Crédito
        /// </summary>
        [Column(Name = "CentralCreditoCentroCusto", Header = "Centro de Custo Central de Crédito")]
        public double? CentralCreditoCentroCusto { get; set; }

        /// <summary>
        /// Código de dias para fechar a fatura antes da data do vencimento
        /// </summary>
        [Column(Name = "DiasAntesVencimentoFechamentoFatura", Header = "Quantidade de dias para fechar a fatura antes da data do vencimento")]
        public int? DiasAntesVencimentoFechamentoFatura { get; set; }

        /// <summary>
        /// Regime Fiscal da Empresa
        /// </summary>
        [Column(Name = "RegimeFiscal", Header = "Regime Fiscal")]
        public double? RegimeFiscal { get; set; }

        /// <summary>
        /// Certificado Digital NFE
        /// </summary>
        [Column(Name = "CertificadoDigitalNFe", Header = "Certificado Digital NFE")]
        public double? CertificadoDigitalNFe { get; set; }

        /// <summary>
        /// Pacote de liberação NFE
        /// </summary>
        [Column(Name = "PacoteLiberacaoNFe", Header = "Pacote Liberação NFE")]
        public double? PacoteLiberacaoNFe { get; set; }

        /// <summary>
        /// Ambiente NFE
        /// </summary>
        [Column(Name = "AmbienteNFe", Header = "Ambiente NFE")]
        public double? AmbienteNFe { get; set; }

        /// <summary>
        /// Tipo de emissão NFE
        /// </summary>
        [Column(Name = "TipoEmissaoNFe", Header = "Tipo Emissão NFE")]
        public double? TipoEmissaoNFe { get; set; }

        /// <summary>
        /// Mensagem Padrão da NFE
        /// </summary>
        [Column(Name = "MensagemNFe", Header = "Mensagem Padrão NFE")]
        public double? MensagemNFe { get; set; }

        /// <summary>
        /// Host do SMTP
        /// </summary>
        [Column(Name = "SmtpHostNFe", Header = "Smtp Host")]
        public string SmtpHostNFe { get; set; }

        /// <summary>
        /// Porta do SMTP
        /// </summary>
        [Column(Name = "SmtpPortNFe", Header = "Smtp Porta")]
        public string SmtpPortNFe { get; set; }

        /// <summary>
        /// Usuário do SMTP
        /// </summary>
        [Column(Name = "SmtpUsuario", Header = "Usuário SMTP")]
        public string SmtpUsuario { get; set; }

        /// <summary>
        /// Email do SMTP
        /// </summary>
        [Column(Name = "SmtpEmail", Header = "Email SMTP")]
        public string SmtpEmail { get; set; }

        /// <summary>
        /// Senha do SMTP
        /// </summary>
        [Column(Name = "SmtpPasswordNFe", Header = "Senha Smtp")]
        public string SmtpPasswordNFe { get; set; }

        /// <summary>
        /// Código da tabela de preço padrão
        /// </summary>
        [Column(Name = "TabelaPrecoPadrao", Header = "Tabela Preço Padrão")]
        public double? TabelaPrecoPadrao { get; set; }
        
        /// <summary>
        /// Código do cliente caso seja cedente padrão
        /// </summary>
        [Column(Name = "CedentePadrao", Header = "Cedente Padrão")]
        public double? CedentePadrao { get; set; }

        /// <summary>
        /// Utiliza preço atacado na venda
        /// </summary>
        [Column(Name = "UtilizaPrecoAtacado", Header = "Utiliza Preço Atacado ?")]
        public bool UtilizaPrecoAtacado { get; set; }

        /// <summary>
        /// Nome do Banco de Dados
        /// </summary>
        [Column(Name = "BD", Header = "Nome do Banco de Dados")]
        public string BancoDadosVeltatecMobile { get; set; }

        /// <summary>
        /// Servidor do banco de dados
        /// </summary>
        [Column(Name = "Servidor", Header = "Nome ou IP do Servidor ")]
        public string ServidorVeltatecMobile { get; set; }

        /// <summary>
        /// Data limite para atualização Mobile
        /// </summary>
        [Column(Name = "DataLimiteAtualizacaoMobile", Header = "Data limite para atualização ")]
        public DateTime DataLimiteAtualizacaoMobile { get; set; }

        /// <summary>
        /// Habilitar Venda Mobile
        /// </summary>
        [Column(Name = "EfetuarVendaMobile", Header = "Efetuar Venda")]
        public bool EfetuarVendaMobile { get; set; }

        /// <summary>
        /// Mostrar estoque de demais produtos Mobile
        /// </summary>
        [Column(Name = "EstoqueDemaisProdutosMobile", Header = "Exibir estoque")]
        public bool EstoqueDemaisProdutosMobile { get; set; }

        /// <summary>
        /// Habilitar Busca Automatica Mobile
        /// </summary>
        [Column(Name = "BuscaAutomaticaMobile", Header = "Busca automática")]
        public bool BuscaAutoMobile { get; set; }

        /// <summary>
        /// Mostrar estoque na venda Mobile
        /// </summary>
        [Column(Name = "MostrarEstoqueNaVendaMobile", Header = "Mostra estoque")]
        public bool MostrarEstoqueVendaMobile { get; set; }

        /// <summary>
        /// Comprovante não fiscal na venda Mobile
        /// </summary>
        [Column(Name = "ComprovanteEfetuarVendaMobile", Header = "Comprovante Venda")]
        public bool ComprovanteEfetuarVendaMobile { get; set; }

        /// <summary>
        /// Danfe na venda Mobile
        /// </summary>
        [Column(Name = "ImprimirNFVendaMobile", Header = "Imprimir NF")]
        public bool ImprimirNFVendaMobile { get; set; }

        /// <summary>
        /// Danfe simplificado na venda Mobile
        /// </summary>
        [Column(Name = "DanfeSimplificadoVendaMobile", Header = "Danfe Simplificada")]
        public bool DanfeSimplificadoVendaMobile { get; set; }

        /// <summary>
        /// Checar estoque na venda Mobile
        /// </summary>
        [Column(Name = "ChecaEstoqueVendaMobile", Header = "Checar estoque")]
        public bool ChecaEstoqueVendaMobile { get; set; }

        /// <summary>
        /// Permissão para emitir Boleto Mobile
        /// </summary>
        [Column(Name = "EmitirBoletoVendaMobile", Header = "Permissão para emitir Boleto")]
        public bool EmitirBoletoVendaMobile { get; set; }

        /// <summary>
        /// Ação de alteração de plano
        /// </summary>
        [Column(Name = "PermitirAlteracaoPlanoMobile", Header = "Permitir Alteração de Plano")]
        public bool PermitirAlteracaoPlanoMobile { get; set; }

        /// <summary>
        /// Quantidade de linhas da consulta Mobile
        /// </summary>
        [Column(Name = "LinhasConsultaMobile", Header = "Efetuar Venda")]
        public int LinhasConsultaMobile { get; set; }

        /// <summary>
        /// Permitir múltiplos preços Mobile
        /// </summary>
        [Column(Name = "MultiplosPrecosMobile", Header = "Permitir Multiplos Precos")]
        public bool MultiplosPrecosMobile { get; set; }

        /// <summary>
        /// Preços por Cliente Mobile
        /// </summary>
        [Column(Name = "PrecoPorClienteMobile", Header = "Preco Por Cliente")]
        public bool PrecoPorClienteMobile { get; set; }

        /// <summary>
        /// Produtos por Vendedor Mobile
        /// </summary>
        [Column(Name = "ProdutosPorVendedorMobile", Header = "Produtos Por Vendedor")]
        public bool ProdutosPorVendedorMobile { get; set; }

        /// <summary>
        /// Planos por Cliente Mobile
        /// </summary>
        [Column(Name = "PlanosPorClienteMobile", Header = "Planos Por Cliente")]
        public bool PlanosPorClienteMobile { get; set; }

        /// <summary>
        /// Permite efetuar pedido Mobile
        /// </summary>
        [Column(Name = "EfetuarPedidoMobile", Header = "Efetuar Pedido")]
        public bool EfetuarPedidoMobile { get; set; }

        /// <summary>
        /// Permite ver o estoque dos produtos no pedido Mobile
        /// </summary>
        [Column(Name = "MostrarEstoquePedidoMobile", Header = "Mostrar estoque de produtos no pedido")]
        public bool MostrarEstoquePedidoMobile { get; set; }

        /// <summary>
        /// Habilita o Check do estoque de produtos no pedido Mobile
        /// </summary>
        [Column(Name = "ChecarEstoquePedidoMobile", Header = "Checar estoque de produtos no pedido")]
        public bool ChecarEstoquePedidoMobile { get; set; }

        /// <summary>
        /// Habilita o Check para imprimir comprovantes do pedido Mobile
        /// </summary>
        [Column(Name = "ImprimirComprovantePedidoMobile", Header = "Imprimir comprovantes do pedido")]
        public bool ImprimirComprovantePedidoMobile { get; set; }

        /// <summary>
        /// Habilitar o Check para utilizar o plano de pagamento à vista nos pedidos Mobile
        /// </summary>
        [Column(Name = "UtilizarPlanoAvistaPedidoMobile", Header = "Utiliza plano à vista no pedido")]
        public bool UtilizarPlanoAvistaPedidoMobile { get; set; }

        /// <summary>
        /// Habilitar o Check para atualizar os preços nos pedidos abertos Mobile
        /// </summary>
        [Column(Name = "AtualizarPrecoPedidoAbertoMobile", Header = "Atualizar preços em pedido abertos")]
        public bool AtualizarPrecoPedidoAbertoMobile { get; set; }

        /// <summary>
        /// Habilitar o Check para enviar email do pedido Mobile
        /// </summary>
        [Column(Name = "EnviarEmailPedidoMobile", Header = "Enviar email pedido")]
        public bool EnviarEmailPedidoMobile { get; set; }

        /// <summary>
        /// Habilitar o Check para permitir excluir pedido antigos função Mobile
        /// </summary>
        [Column(Name = "ExcluirPedidosAntigosMobile", Header = "Permitir excluir pedidos finalizados")]
        public bool ExcluirPedidosAntigosMobile { get; set; }

        /// <summary>
        /// Habilitar o Check que realiza pesquisa nos outros campos de número (GTIN2 E GTIN3)
        /// </summary>
        [Column(Name = "PesquisaCamposExtrasProdutosMobile", Header = "Realiza pesquisa nos campos numeros ")]
        public bool PesquisaCamposExtrasProdutosMobile { get; set; }

        /// <summary>
        /// Permite realizar o desconto ao final na venda Mobile
        /// </summary>
        [Column(Name = "PermiteDescontoFinalVendaMobile", Header = "Permite realizar desconto na venda")]
        public bool PermiteDescontoFinalVendaMobile { get; set; }

        /// <summary>
        /// Limite de crédito padrão Mobile
        /// </summary>
        [Column(Name = "LimiteCreditoPadraoMobile")]
        public decimal LimiteCreditoPadraoMobile { get; set; }
       
    }
}
