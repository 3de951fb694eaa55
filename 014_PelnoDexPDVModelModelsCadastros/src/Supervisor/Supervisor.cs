/*
 * Describes one supervisor per company: a password, a set of Liberar flags naming the operations
 * it may release, a day limit for clients with overdue items, and three discount ceilings.
 * ToString returns Descricao, or the base text when it is null.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Supervisor
{
    public class Supervisor : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cSupervisor")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Senha { get; set; }
        public bool LiberarClienteComDplEmAtraso { get; set; }
        /// <summary>
        /// Several tags are cut-down forms of the property names: LiberarClienteComLimiteInsufi
        /// here, and LiberarProdutoComEstoqueInsufi, LiberarImpressaoSaldoRegistra and
        /// LiberarVendaChClienteSemCad below.
        /// </summary>
        [Column("LiberarClienteComLimiteInsufi")]
        public bool LiberarClienteComLimiteInsuficiente { get; set; }
        public bool LiberarClienteBloqueado { get; set; }
        [Column("LiberarProdutoComEstoqueInsufi")]
        public bool LiberarProdutoComEstoqueInsuficiente { get; set; }
        public bool LiberarCancelamentoVenda { get; set; }
        public bool LiberarCancelamentoItem { get; set; }
        [Column("LiberarImpressaoSaldoRegistra")]
        public bool LiberarImpressaoSaldoRegistradora { get; set; }
        public bool LiberarRetornoVendaBalcao { get; set; }
        public bool LiberarAberturaRegistradora { get; set; }
        public bool LiberarFechamentoRegistradora { get; set; }
        public bool LiberarSangriaRegistradora { get; set; }
        public bool LiberarSuprimentoRegistradora { get; set; }
        public bool LiberarAberturaGaveta { get; set; }
        public bool LiberarReimpressaoVenda { get; set; }
        public bool LiberarBaixaDpl { get; set; }
        public bool LiberarAlterarEncerrantes { get; set; }
        public bool LiberarAfericao { get; set; }
        [Column("LiberarVendaChClienteSemCad")]
        public bool LiberarVendaChequeClienteSemCadastro { get; set; }
        /// <summary>
        /// It is tagged QtdDiasLiberarClienteDplAtraso and sits beside the
        /// LiberarClienteComDplEmAtraso flag. As an int, it reads 0 when unset.
        /// </summary>
        [Column("QtdDiasLiberarClienteDplAtraso")]
        public int QtdeDiasLiberarClienteComDplEmAtraso { get; set; }
        /// <summary>
        /// All three discount fields are non-nullable decimals, so an unset limit reads as 0, never
        /// as null.
        /// </summary>
        public decimal DescontoMaximoGeral { get; set; }
        public decimal DescontoBaixa { get; set; }
        public decimal DescontoBaixaValorCapital { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
