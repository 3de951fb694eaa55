/*
 * Carries the optional filters for a full query: a company, a date range, a product, a customer, a
 * seller, an entry or exit type, a CFOP and a packaging. The nullable dates and enum allow a
 * filter to be left unset.
 */
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Estoque;
using System;

namespace PelnoDex.Business.Operacoes.Estoque
{
    public class ConsultaCompletaArgs
    {
        public EmpresaVO Empresa { get; set; }
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
        public ProdutoVO Produto { get; set; }
        public PessoaVO ClientePessoa { get; set; }
        public VendedorVO Vendedor { get; set; }
        public TipoEntradaSaidaEnum? TipoEntradaSaidaEnum { get; set; }
        public EfdCfopVO Cfop { get; set; }
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        public bool IsEstoqueFracionado { get; set; }
        /// <summary>
        /// Defaults to one, so a caller that never sets it gets a factor of 1 rather than 0.
        /// </summary>
        public decimal QtdeEmbalagem { get; set; } = decimal.One;
    }
}
