using System.Collections.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Domain.Enums.Estoque;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal
{    
    /// <summary>
    /// Classe que recebe as informações no formato "comum" de uma Nota Fiscal, para gerar todos os outros tipos de Notas
    /// </summary>
    public class NotaFiscalInterface
    {
        /// <summary>
        /// Tipo de operação da nota fiscal
        /// </summary>
        public TipoOperacaoFicalEnum TipoOperacaoFiscal { get; set; }
        
        /// <summary>
        /// Empresa para qual a nota será gerada
        /// </summary>
        public EmpresaVW Empresa { get; set; }
        /// <summary>
        /// User on whose behalf the invoice is generated.
        /// </summary>
        public UsuarioVO Usuario { get; set; }
        /// <summary>
        /// Recipient person of the invoice.
        /// </summary>
        public Cadastro.Pessoa.PessoaVO DestinatarioPessoa { get; set; }
        /// <summary>
        /// Invoice model. Its flags decide which concrete invoice type is generated.
        /// </summary>
        public NotaFiscalModeloVO Modelo { get; set; }
        public EfdCfopVO Cfop { get; set; }
        /// <summary>
        /// Items in the common shape, each converted into an item of the concrete invoice.
        /// </summary>
        public List<NotaFiscalItemInterface> NotaFiscalItemInterfaceList { get; set; }
        public string Observacao { get; set; }
        public string Serie { get; set; }


        /// <summary>
        /// Entity that originated the fiscal operation. It stays null unless the caller sets it.
        /// </summary>
        public PelnoDexEntity EntityOperacaoFiscal { get; set; } = null;
    }

    /// <summary>
    /// Classe que recebe as informações dos itens de uma nota fiscal no formato "comum", para gerar todos os outros tipos de Notas
    /// </summary>
    public class NotaFiscalItemInterface
    {
        /// <summary>
        /// All item values are plain decimals, and nothing here checks that totals, discount and
        /// quantity agree with each other.
        /// </summary>
        public decimal Quantidade { get; set; }
        public Cadastro.Produto.ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        public decimal ValorUnitarioBruto { get; set; }
        public decimal DescontoValorTotal { get; set; }//desconto no valor total do item
        public decimal ValorTotalBruto { get; set; }
        public decimal ValorTotalLiquido { get; set; }
        public decimal DescontoPercentual { get; set; }
        public string Observacao { get; set; }
        public decimal FreteValor { get; set; }
    }
}
