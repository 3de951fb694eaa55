/*
 * Holds, in settable properties with no checks or defaults, the company, user, supplier, date,
 * order number, notes and stock entry type of one purchase; unset references stay null and the
 * date stays DateTime.MinValue.
 */
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Business.Operacoes.Compra
{
    public class CompraNaoFiscalArgs
    {
        public EmpresaVO Empresa { get; set; }
        public UsuarioVO Usuario { get; set; }
        public FornecedorVO Fornecedor { get; set; }
        public DateTime Data { get; set; }
        public string NumeroPedido { get; set; }
        public string Observacoes { get; set; }
        public TipoEntradaDiversaEstoqueVO TipoEntrada { get; set; }
    }
}
