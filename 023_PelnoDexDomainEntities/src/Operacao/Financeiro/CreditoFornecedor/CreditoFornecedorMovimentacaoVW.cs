/*
 * Maps the movement shape onto a database view built from an SQL resource instead of a table. It
 * adds no members, so it inherits every column and both subquery builders, and adds IPersisted and
 * IManagedEntity.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor
{
    [Table(Name = "VwOpr_FinanceiroCreditoFornecedorMovimentacao", Description = "View de Movimentação de Crédito Fornecedor", IsView = true, Resource = "View.VwOpr_FinanceiroCreditoFornecedorMovimentacao.sql")]
    public class CreditoFornecedorMovimentacaoVW : CreditoFornecedorMovimentacaoVO, IPersisted, IManagedEntity
    {
    }
}
