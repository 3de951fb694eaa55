/*
 * Reads movements from the VwOpr_FinanceiroContaBancariaMovimentacaoEspecie view, whose SQL comes
 * from the embedded View.VwOpr_FinanceiroContaBancariaMovimentacaoEspecie.sql resource, and reuses
 * every column mapping and both subquery methods inherited from
 * ContaBancariaMovimentacaoEspecieVO.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria
{
    [Table(Name = "VwOpr_FinanceiroContaBancariaMovimentacaoEspecie", Description = "View de Movimentação em Espécie das Contas Bancárias", IsView = true, Resource = "View.VwOpr_FinanceiroContaBancariaMovimentacaoEspecie.sql")]
    public class ContaBancariaMovimentacaoEspecieVW : ContaBancariaMovimentacaoEspecieVO, IPersisted { }
}
