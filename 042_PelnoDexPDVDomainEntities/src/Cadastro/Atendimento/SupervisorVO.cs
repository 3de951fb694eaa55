/*
 * Maps table TbCad_Supervisor to an entity holding a Descricao, a Senha, a set of Liberar boolean
 * columns, a day count and three decimal discount values; DefaultText shows Descricao. None of the
 * boolean, integer or decimal columns is marked nullable, and their properties are value types, so
 * an entity that was not filled in has false, 0 and 0m throughout.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_Supervisor", Description = "Supervisores")]
    public class SupervisorVO : PdvEntity
    {
        /// <summary>
        /// Id is double?, so it is null until assigned.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cSupervisor", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 60, IsNullable = true)]
        public string Descricao { get; set; }

        [Column(Name = "Senha", Header = "Senha", Length = 100, IsNullable = true)]
        public string Senha { get; set; }

        /// <summary>
        /// Each Liberar column is a plain bool without IsNullable, unlike the text columns above.
        /// </summary>
        [Column(Name = "LiberarClienteComDplEmAtraso", Header = "Liberar Cliente Com Dpl Em Atraso")]
        public bool LiberarClienteComDplEmAtraso { get; set; }

        /// <summary>
        /// The table column is the attribute's Name, not the property name, so SQL text must use
        /// LiberarClienteComLimiteInsufi here; several columns below differ from their properties
        /// in the same way.
        /// </summary>
        [Column(Name = "LiberarClienteComLimiteInsufi", Header = "Liberar Cliente Com Limite Insuficiente")]
        public bool LiberarClienteComLimiteInsuficiente { get; set; }

        [Column(Name = "LiberarClienteBloqueado", Header = "Liberar Cliente Bloqueado")]
        public bool LiberarClienteBloqueado { get; set; }

        [Column(Name = "LiberarProdutoComEstoqueInsufi", Header = "Liberar Produto Com Estoque Insuficiente")]
        public bool LiberarProdutoComEstoqueInsuficiente { get; set; }

        [Column(Name = "LiberarCancelamentoVenda", Header = "Liberar Cancelamento Venda")]
        public bool LiberarCancelamentoVenda { get; set; }

        [Column(Name = "LiberarCancelamentoItem", Header = "Liberar Cancelamento Item")]
        public bool LiberarCancelamentoItem { get; set; }

        /// <summary>
        /// Column LiberarImpressaoSaldoRegistra backs property LiberarImpressaoSaldoRegistradora.
        /// </summary>
        [Column(Name = "LiberarImpressaoSaldoRegistra", Header = "Liberar Impressao Saldo Registradora")]
        public bool LiberarImpressaoSaldoRegistradora { get; set; }

        [Column(Name = "LiberarRetornoVendaBalcao", Header = "Liberar Retorno Venda Balcao")]
        public bool LiberarRetornoVendaBalcao { get; set; }

        [Column(Name = "LiberarAberturaRegistradora", Header = "Liberar Abertura Registradora")]
        public bool LiberarAberturaRegistradora { get; set; }

        [Column(Name = "LiberarFechamentoRegistradora", Header = "Liberar Fechamento Registradora")]
        public bool LiberarFechamentoRegistradora { get; set; }

        [Column(Name = "LiberarSangriaRegistradora", Header = "Liberar Sangria Registradora")]
        public bool LiberarSangriaRegistradora { get; set; }

        [Column(Name = "LiberarSuprimentoRegistradora", Header = "Liberar Suprimento Registradora")]
        public bool LiberarSuprimentoRegistradora { get; set; }

        [Column(Name = "LiberarAberturaGaveta", Header = "Liberar Abertura Gaveta")]
        public bool LiberarAberturaGaveta { get; set; }

        [Column(Name = "LiberarReimpressaoVenda", Header = "Liberar Reimpressao Venda")]
        public bool LiberarReimpressaoVenda { get; set; }

        [Column(Name = "LiberarBaixaDpl", Header = "Liberar Baixa Dpl")]
        public bool LiberarBaixaDpl { get; set; }

        [Column(Name = "LiberarAlterarEncerrantes", Header = "Liberar Alterar Encerrantes")]
        public bool LiberarAlterarEncerrantes { get; set; }

        [Column(Name = "LiberarAfericao", Header = "Liberar Afericao")]
        public bool LiberarAfericao { get; set; }

        /// <summary>
        /// Column LiberarVendaChClienteSemCad backs LiberarVendaChequeClienteSemCadastro; the
        /// Header carries the longer form.
        /// </summary>
        [Column(Name = "LiberarVendaChClienteSemCad", Header = "Liberar Venda Cheque Cliente Sem Cadastro")]
        public bool LiberarVendaChequeClienteSemCadastro { get; set; }

        /// <summary>
        /// An int count, stored in column QtdDiasLiberarClienteDplAtraso, whose name differs from
        /// the property QtdeDiasLiberarClienteComDplEmAtraso.
        /// </summary>
        [Column(Name = "QtdDiasLiberarClienteDplAtraso", Header = "Qtde Dias Liberar Cliente Com Dpl Em Atraso")]
        public int QtdeDiasLiberarClienteComDplEmAtraso { get; set; }

        /// <summary>
        /// The three discount values are decimals with no range set on the attribute.
        /// </summary>
        [Column(Name = "DescontoMaximoGeral", Header = "Desconto Maximo Geral")]
        public decimal DescontoMaximoGeral { get; set; }

        [Column(Name = "DescontoBaixa", Header = "Desconto Baixa")]
        public decimal DescontoBaixa { get; set; }

        [Column(Name = "DescontoBaixaValorCapital", Header = "Desconto Baixa Valor Capital")]
        public decimal DescontoBaixaValorCapital { get; set; }

        /// <summary>
        /// An empty Descricao is returned as is; only null falls back to the base text.
        /// </summary>
        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
