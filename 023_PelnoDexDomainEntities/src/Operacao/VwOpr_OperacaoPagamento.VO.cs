/*
 * Declares an entity backed by the database view VwOpr_OperacaoPagamento, defined by the
 * View.VwOpr_OperacaoPagamento.sql resource. It declares no columns of its own, only the view
 * mapping and the base class.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using Veltatec.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao
{
    [Table(Name = "VwOpr_OperacaoPagamento", Description = "View de Operações de Pagamento", IsView = true, Resource = "View.VwOpr_OperacaoPagamento.sql")]
    public class OperacaoPagamentoVW : PelnoDexPersistableEntity
    {
    }
}
