/*
 * Maps TbOpr_FinanceiroContaBancariaOperacaoInclusao, whose only mapped column is the required
 * cOperacao key, so each row simply marks one operation. Since that key part is the whole key, an
 * operation appears in at most one row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria
{
    [Table(Name = "TbOpr_FinanceiroContaBancariaOperacaoInclusao", Description = "Tabela de Operações Inclusao de ContaBancaria")]
    public class ContaBancariaOperacaoInclusaoVO : PelnoDexPersistableEntity
    {
       #region Columns
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
        #endregion
    }
}
