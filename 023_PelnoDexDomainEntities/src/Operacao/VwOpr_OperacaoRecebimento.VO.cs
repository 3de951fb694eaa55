/*
 * Declares an entity backed by the database view VwOpr_OperacaoRecebimento, defined by the
 * View.VwOpr_OperacaoRecebimento.sql resource. It declares no columns of its own, only the view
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
    [Table(Name = "VwOpr_OperacaoRecebimento", Description = "View de Operações de Recebimento", IsView = true, Resource = "View.VwOpr_OperacaoRecebimento.sql")]
    public class OperacaoRecebimentoVW : PelnoDexPersistableEntity
    {
    }
}
