/*
 * Maps one supervisor's operational permissions to the TbCad_SupervisorOperacional table through
 * the framework's attributes, keyed by the user it belongs to. Each row pairs a required user
 * reference and a required password column with a day count, several decimal limits and a set of
 * boolean release flags. DefaultText and DefaultTextExpressions together give the display text.
 * The first reads the user's name, and the second lists the same user members so the two stay
 * matched.
 */
#region Usings
#region Default

using System.Collections.Generic;
using System.Linq.Expressions;

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Cadastro.Supervisao
{
    [Table(Name = "TbCad_SupervisorOperacional", Description = "Tabela de Cadastro de Supervisores Operacionais")]
    public class SupervisorOperacionalVO : PelnoDexEntity
    {
        #region Propriedades

        #region BelongsTo

        /// <summary>
        /// Usuario is the only property marked as a composite key part here, so the user's code
        /// alone identifies a supervisor row. It is required and declared lazy, which is why
        /// DefaultText checks it for null.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false, Lazy = true)]
        public UsuarioVO Usuario { get; set; }

        #endregion

        #region Colunas

        /// <summary>
        /// Required column capped at 60 characters; any value stored here must fit that length.
        /// </summary>
        [Column(Name = "Senha", Header = "Senha", Description = "Senha do Supervisor Operacional", IsNullable = false, Length = 60)]
        public string Senha { get; set; }

        /// <summary>
        /// Int column declaring a default of 0; a new instance also starts at 0 in memory, since
        /// that is the int default.
        /// </summary>
        [Column(Name = "QtdDiasLiberarClienteComDplEmAtraso", Header = "Liberar Qtd Dias de Atraso", Default = 0)]
        public int QtdDiasLiberarClienteComDplEmAtraso { get; set; }

        /// <summary>
        /// Decimal limit with a declared column default of 0, as are DescontoMaximoRecebimento,
        /// JurosMinimoRecebimento, MultaMinimaRecebimento and ToleranciaLimiteCliente below.
        /// </summary>
        [Column(Name = "DescontoMaximoGeral", Header = "Desconto Máximo Venda", Default = 0)]
        public decimal DescontoMaximoGeral { get; set; }

        /// <summary>
        /// The declared column defaults differ between flags. The client, stock, sale-cancel and
        /// register open/close flags declare false, while the saldo print, sangria, suprimento,
        /// gaveta, encerrantes, aferição, cheque, pre-sale return, reprint and recebimento flags
        /// declare true. A freshly constructed object still has every bool at false until it is set
        /// or loaded.
        /// </summary>
        [Column(Name = "IsLiberarClienteContasEmAtraso", Header = "Liberar Cliente em Atraso", Default = false)]
        public bool IsLiberarClienteContasEmAtraso { get; set; }

        [Column(Name = "IsLiberarLimiteCliente", Header = "Liberar Limite de Cliente", Default = false)]
        public bool IsLiberarLimiteCliente { get; set; }

        [Column(Name = "IsLiberarClienteBloqueado", Header = "Liberar Cliente Bloqueado", Default = false)]
        public bool IsLiberarClienteBloqueado { get; set; }

        [Column(Name = "IsLiberarEstoqueProduto", Header = "Liberar Estoque de Produtos", Default = false)]
        public bool IsLiberarEstoqueProduto { get; set; }

        [Column(Name = "IsCancelamentoVenda", Header = "Liberar Cancelamento de Venda", Default = false)]
        public bool IsCancelamentoVenda { get; set; }

        [Column(Name = "IsCancelamentoVendaItem", Header = "Liberar Cancelamento de Itens de Venda", Default = false)]
        public bool IsCancelamentoVendaItem { get; set; }

        [Column(Name = "IsLiberarImpressaoSaldoCaixa", Header = "Liberar Impressão Saldo Caixa", Default = true)]
        public bool IsLiberarImpressaoSaldoCaixa { get; set; }

        [Column(Name = "IsLiberarAberturaRegistradora", Header = "Liberar Abertura Registradora", Default = false)]
        public bool IsLiberarAberturaRegistradora { get; set; }

        [Column(Name = "IsLiberarEncerramentoRegistradora", Header = "Liberar Encerramento Registradora", Default = false)]
        public bool IsLiberarEncerramentoRegistradora { get; set; }

        [Column(Name = "IsLiberarSangriaRegistradora", Header = "Liberar Sangria Registradora", Default = true)]
        public bool IsLiberarSangriaRegistradora { get; set; }

        [Column(Name = "IsLiberarSuprimentoRegistradora", Header = "Liberar Suprimento Registradora", Default = true)]
        public bool IsLiberarSuprimentoRegistradora { get; set; }

        [Column(Name = "IsLiberarAberturaGaveta", Header = "Liberar Abertura da Gaveta de Dinheiro", Default = true)]
        public bool IsLiberarAberturaGaveta { get; set; }

        [Column(Name = "IsLiberarAlteracaoEncerrantes", Header = "Liberar Alteração de Encerrantes na abertura/encerramento da Registradora", Default = true)]
        public bool IsLiberarAlteracaoEncerrantes { get; set; }

        [Column(Name = "IsLiberarAfericao", Header = "Liberar Aferição", Default = true)]
        public bool IsLiberarAfericao { get; set; }

        [Column(Name = "IsLiberarVendaChequeClienteSemCadastro", Header = "Liberar Venda com Cheque de cliente sem cadastro", Default = true)]
        public bool IsLiberarVendaChequeClienteSemCadastro { get; set; }

        [Column(Name = "IsLiberarRetornoPreVendaBalcao", Header = "Liberar Retorno Pré-Venda para o Balcão", Default = true)]
        public bool IsLiberarRetornoPreVendaBalcao { get; set; }

        [Column(Name = "IsLiberarReimpressaoVenda", Header = "Liberar Reimpressão de Venda", Default = true)]
        public bool IsLiberarReimpressaoVenda { get; set; }

        [Column(Name = "IsLiberarRecebimento", Header = "Liberar Recebeimento de Títulos", Default = true)]
        public bool IsLiberarRecebimento { get; set; }

        [Column(Name = "DescontoMaximoRecebimento", Header = "Desconto Máximo Recebimento", Default = 0)]
        public decimal DescontoMaximoRecebimento { get; set; }

        [Column(Name = "JurosMinimoRecebimento", Header = "Juros Mínimo Recebimento", Default = 0)]
        public decimal JurosMinimoRecebimento { get; set; }

        [Column(Name = "MultaMinimaRecebimento", Header = "Multa Mínima Recebimento", Default = 0)]
        public decimal MultaMinimaRecebimento { get; set; }

        [Column(Name = "ToleranciaLimiteCliente", Header = "Tolerância no Limite de Cliente", Default = 0)]
        public decimal ToleranciaLimiteCliente { get; set; }

        #endregion

        #endregion

        #region DefaultText

        /// <summary>
        /// Returns Usuario.Nome as is, so a loaded user whose Nome is null also yields null here.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                // Empty text when the lazy user reference is not set.
                return Usuario != null ? Usuario.Nome : string.Empty;
            }
        }

        /// <summary>
        /// Lists the key and name of Usuario, the members DefaultText reads; if DefaultText starts
        /// reading other members, this list should follow.
        /// </summary>
        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local, so each expression is a member chain rooted at
                // the captured instance.
                SupervisorOperacionalVO entityInstance = this;
                return ExpressionList.New<object>(
                    (() => entityInstance.Usuario.Id),
                    (() => entityInstance.Usuario.Nome)
                    );
            }
        }

        #endregion
    }
}
