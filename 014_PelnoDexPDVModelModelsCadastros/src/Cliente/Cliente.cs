/*
 * Flat data record of a customer. Identity, one address, contact details, credit figures, payment
 * restrictions and invoice flags all sit on the same object, and Column names the key and
 * reference columns. It has no behaviour apart from ToString.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// A customer with its main address and its credit situation in the back office.
    /// </summary>
    public class Cliente : Entity
    {
        [Column("cCliente")]
        public double Id { get; set; }
        public string NomeRazao { get; set; }
        public string ApelidoFantasia { get; set; }
        public string CpfCnpj { get; set; }
        public string RgIe { get; set; }
        public string IeProdutor { get; set; }
        /// <summary>
        /// The address text fields sit beside EnderecoId, so the record carries a single address
        /// directly rather than a list.
        /// </summary>
        [Column("cEndereco")]
        public double? EnderecoId { get; set; }
        public string Endereco { get; set; }
        public string Cep { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Complemento { get; set; }
        public string EnderecoTipoDescricao { get; set; }
        public bool? IsEnderecoPadrao { get; set; }
        [Column("cMunicipio")]
        public double? MunicipioId { get; set; }
        public string Municipio { get; set; }
        public string UF { get; set; }
        public string Fone { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// The decimal figures are zero when unset, while the due dates and DiaVencimento are
        /// nullable and can stay null.
        /// </summary>
        public decimal Limite { get; set; }
        public decimal ValorTitulosEmAberto { get; set; }
        public DateTime? PrimeiroVencimento { get; set; }
        public DateTime? UltimoVencimento { get; set; }
        public int CarenciaAtraso { get; set; }
        public int? DiaVencimento { get; set; }
        [Column("cFormaPagamento")]
        public double? FormaPagamentoId { get; set; }
        public int Estado { get; set; }
        public decimal Credito { get; set; }
        public string ImagemChecksum { get; set; }
        public DateTime? DataHoraUltimaAlteracao { get; set; }
        /// <summary>
        /// Links the customer to a tab by its cComanda key; null leaves no tab linked.
        /// </summary>
        [Column("cComanda")]
        public double? ComandaId { get; set; }
        public decimal DescontoVendaPercentual { get; set; }
        public bool IsDescontoVendaAutomatico { get; set; }
        public string Senha { get; set; }
        public bool NaoEmitirNFe { get; set; }
        public bool NaoEmitirNFCe { get; set; }
        public bool IsSomenteCheque { get; set; }
        public bool IsSomentePrazo { get; set; }
        public bool IsSomenteNF { get; set; }
        public string ObservacaoNF { get; set; }

        /// <summary>
        /// Falls back to the base text when NomeRazao is null, so a customer without a name still
        /// displays something.
        /// </summary>
        public override string ToString() => this.NomeRazao ?? base.ToString();
    }
}
