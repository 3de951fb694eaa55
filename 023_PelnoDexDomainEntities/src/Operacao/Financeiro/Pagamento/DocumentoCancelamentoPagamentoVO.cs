using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Util;
using PelnoDex.Domain.Criteria.Operacao;
using PelnoDex.Domain.Cotacao;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Enums.Operacao.Entities.Generic;
using PelnoDex.Domain.Contracts.Prop;
using PelnoDex.Domain.Criteria.Financeiro;
using PelnoDex.Domain.Enum.Financeiro;
using PelnoDex.Domain.Enum.Shared;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Parceiro;
using PelnoDex.Domain.Enums.PessoaCadastro;
using PelnoDex.Domain.Entities.Cliente;
using PelnoDex.Domain.Entities.Fornecedor;
using PelnoDex.Domain.Entities.Motorista;
using PelnoDex.Domain.Entities.Administradora;
using PelnoDex.Domain.Entities.Proprietario;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento
{
    /// <summary>
    /// Payment counterpart of DocumentoCancelamentoRecebimentoVO, with one row per cancelling
    /// operation. Because the operation is the only key, each operation can cancel at most one
    /// payment.
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroDocumentoPagamentoCancelamento", Description = "Tabela de Operações de Cancelamento de Pagamentos")]
    public class DocumentoCancelamentoPagamentoVO : PelnoDexPersistableEntity
    {
        #region [[ prop ]]

        /// <summary>
        /// Required key part, so every cancellation must be tied to an existing operation.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        #endregion
    }
}
