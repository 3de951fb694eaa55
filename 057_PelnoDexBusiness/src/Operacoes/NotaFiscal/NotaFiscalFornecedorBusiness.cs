/*
 * Declares five argument classes that are plain get/set property bags with no behaviour, so any
 * checking or filling of values happens in the code that builds or reads them. Only the last class
 * gives some of its properties initial values; every other property starts at its type's default.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// One instalment: a document number, a due date and an amount, with nothing in this class
    /// tying several instances to a total.
    /// </summary>
    public class NfeParcelaArgs
    {
        public string NumeroDocumento { get; set; }

        public DateTime DataVencimentoParcela { get; set; }

        public decimal ValorParcela { get; set; }
    }

    public class NotaFiscalFornecedorFinanceiroArgs
    {
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Parcelas has no initialiser, so it is null until a caller assigns a list.
        /// </summary>
        public List<NfeParcelaArgs> Parcelas { get; set; }

        /// <summary>
        /// ValorTotal is stored on its own; nothing here keeps it equal to the sum of the
        /// instalment amounts.
        /// </summary>
        public decimal ValorTotal { get; set; }

        public FaturamentoTipoEnum TipoPagamento { get; set; }

        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        public FinanceiroCentroCustoVO CentroCusto { get; set; }
    }

    public class NotaFiscalFornecedorImportarArgs
    {
        public ProdutoMarcaVO Marca
        {
            get; set;
        }
        public ProdutoGrupoVO Grupo
        {
            get; set;
        }
        public ProdutoSubGrupoVO SubGrupo
        {
            get; set;
        }
        public ProdutoFamiliaVO Familia
        {
            get; set;
        }
        public ProdutoLinhaVO Linha
        {
            get; set;
        }
        public ProdutoSecaoVO Secao
        {
            get; set;
        }
        public RegraTributariaVO RegraTributaria
        {
            get; set;
        }
        public PessoaVO PessoaFornecedor
        {
            get; set;
        }

        /// <summary>
        /// Unset, this flag is false.
        /// </summary>
        public bool IsConsiderarQtdTributavelNFFornecedor { get; set; }
    }

    public class NotaFiscalFornecedorArgs
    {
        public EmpresaVO Empresa { get; set; }
        public UsuarioVO Usuario { get; set; }
        public PessoaVO Pessoa { get; set; }
        public NotaFiscalModeloVO Modelo { get; set; }
        public string Serie { get; set; }
        public double Numero { get; set; }
        public EfdCfopVO Cfop { get; set; }
        public string Chave { get; set; }
        public string CpfCnpj { get; set; }
        /// <summary>
        /// The three dates and HoraSaida are nullable, so readers must handle an unset value rather
        /// than receive DateTime.MinValue.
        /// </summary>
        public DateTime? DataEmissao { get; set; }
        public DateTime? DataLancamento { get; set; }
        public DateTime? DataSaida { get; set; }
        public TimeSpan? HoraSaida { get; set; }
        public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }
        public bool IsAvulsa { get; set; }
        public bool IsNaoContabilizaEstoque { get; set; }
    }

    public class CadastrarProdutoNotaFiscalFornecedorArgs
    {
        public string Descricao { get; set; }
        public NotaFiscalFornecedorItemNaoCadastradoVO NotaFiscalItemNaoCadastrado { get; set; }
        public RegraTributariaVO RegraTributaria { get; set; }
        public ProdutoMarcaVO Marca { get; set; }
        public ProdutoGrupoVO Grupo { get; set; }
        public ProdutoSubGrupoVO SubGrupo { get; set; }
        public ProdutoFamiliaVO Familia { get; set; }
        public ProdutoLinhaVO Linha { get; set; }
        public ProdutoSecaoVO Secao { get; set; }
        public string Modelo { get; set; }
        public string Cor { get; set; }
        /// <summary>
        /// Produto and DefinirRefenciaComoPadrao are set explicitly to null and false, the same
        /// values the runtime would give them anyway.
        /// </summary>
        public ProdutoVO Produto { get; set; } = null;
        public decimal Quantidade { get; set; }
        /// <summary>
        /// QtdEmbalagem starts at 1 rather than 0, so a caller that never sets it gets a one-unit
        /// package.
        /// </summary>
        public decimal QtdEmbalagem { get; set; } = 1;
        public int QuantidadeSelecionadaGrid { get; set; }
        public bool DefinirRefenciaComoPadrao { get; set; } = false;
        /// <summary>
        /// GetEanCustom is an optional delegate that takes the uncadastrated item and returns a
        /// string; it stays null unless assigned, and invoking it while null throws
        /// NullReferenceException.
        /// </summary>
        public Func<NotaFiscalFornecedorItemNaoCadastradoVO, string> GetEanCustom { get; set; }
    }
}
