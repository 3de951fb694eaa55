/*
 * Maps the SupervisorECF table: a description and a password, plus a set of permissions for each
 * supervisor. Each bool column is a yes/no release, and its header names the operation it allows.
 * The decimal and int columns hold limits, such as maximum discounts and a day count. The class
 * only stores these values and enforces none of them.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "SupervisorECF")]
    public class SupervisorVO : SafeEntity
    {
        /// <summary>
        /// Incremental key; the protected setter keeps callers outside the type hierarchy from
        /// assigning it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "SenhaSupervisor", Header = "Senha", IsNullable = false, Length = 50)]
        public string Senha { get; set; }

        [Column(Name = "VendaDPL", Header = "Liberar cliente com DPL em atraso?")]
        public bool VendaDPL { get; set; }

        [Column(Name = "Limite", Header = "Liberar cliente com limite insuficiente?")]
        public bool Limite { get; set; }

        [Column(Name = "Bloqueado", Header = "Liberar cliente bloqueado?")]
        public bool Bloqueado { get; set; }

        [Column(Name = "LiberarEstoque0", Header = "Liberar estoque insuficiente?")]
        public bool LiberarEstoque0 { get; set; }

        [Column(Name = "Cancelar", Header = "Liberar cancelamento venda?")]
        public bool Cancelar { get; set; }

        [Column(Name = "CancelarItemPDV", Header = "Liberar cancelamento item PDV?")]
        public bool CancelarItemPDV { get; set; }

        [Column(Name = "VerSaldosECF", Header = "Liberar impressao saldo Registradora?")]
        public bool VerSaldosECF { get; set; }

        /// <summary>
        /// Int day count with no range set here, so this class does not reject zero or negative
        /// values.
        /// </summary>
        [Column(Name = "DiasLiberacao", Header = "Qtde dias liberar cliente com atraso")]
        public int DiasLiberacao { get; set; }

        /// <summary>
        /// Three decimal caps. This class states no unit or range for them, so whether 10 means a
        /// percentage or an amount is settled by the code that reads them.
        /// </summary>
        [Column(Name = "Desconto", Header = "Desconto máximo na venda")]
        public decimal Desconto { get; set; }

        [Column(Name = "DescontoBaixa", Header = "Desconto máximo na baixa")]
        public decimal DescontoBaixa { get; set; }

        [Column(Name = "DescontoBaixaCapital", Header = "Desconto máximo na baixa - valor capital")]
        public decimal DescontoBaixaCapital { get; set; }

        [Column(Name = "AberturaCaixa", Header = "Liberar Abertura Registradora?")]
        public bool AberturaCaixa { get; set; }

        [Column(Name = "FechamentoCaixa", Header = "Liberar Fechamento Registradora?")]
        public bool FechamentoCaixa { get; set; }

        [Column(Name = "Sangria", Header = "Liberar Sangria Registradora?")]
        public bool Sangria { get; set; }

        [Column(Name = "Suprimento", Header = "Liberar Suprimento Registradora?")]
        public bool Suprimento { get; set; }

        [Column(Name = "AbrirGavetaPDV", Header = "Liberar Abertura da Gaveta de Dinheiro?")]
        public bool AbrirGavetaPDV { get; set; }

        [Column(Name = "ReimpressaoPDV", Header = "Liberar Reimpressões?")]
        public bool ReimpressaoPDV { get; set; }

        [Column(Name = "BaixarDPLPDV", Header = "Liberar Baixa de DPL?")]
        public bool BaixarDPLPDV { get; set; }

        [Column(Name = "RetornarBalcaoPDV", Header = "Liberar Retornar Venda para o Balcão?")]
        public bool RetornarBalcaoPDV { get; set; }

        [Column(Name = "AlterarValoresEncerrantesPDV", Header = "Liberar alteração dos Encerrantes Abertura/Encerramento?")]
        public bool AlterarValoresEncerrantesPDV { get; set; }

        [Column(Name = "VendaChSemCadastroPDV", Header = "Liberar Venda Cheque para cliente sem cadastro?")]
        public bool VendaChSemCadastroPDV { get; set; }

        /// <summary>
        /// Unlike the other entities, an empty Descricao also falls back. With Descricao set to an
        /// empty string, IsNullOrEmpty is true and base.DefaultText is returned; with "ABC", the
        /// result is "ABC".
        /// </summary>
        public override string DefaultText => !string.IsNullOrEmpty(Descricao) ? Descricao : base.DefaultText;
    }
}
