/*
 * Maps a view that flattens a customer for the point of sale into one row. It holds identity, one
 * address with its municipality name and UF, phone and e-mail, credit figures, billing rules, a
 * linked tab and invoice options. Every related record is reduced to an id plus text, so the row
 * stands alone. Only the customer id is a key part, so the view is expected to yield one address
 * per customer.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The customers as the PDV keeps them (its TbCad_Cliente): person, main address, credit and
    /// invoice rules.
    /// </summary>
    [Table(Name = "VwCad_ClientePDV", Description = "TbCad_Cliente", IsView = true, Resource = "View.VwCad_ClientePDV.sql")]
    public class ClientePdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cCliente")]
        public double Id { get; set; }

        [Column(Name = "NomeRazao")]
        public string NomeRazao { get; set; }

        [Column(Name = "ApelidoFantasia")]
        public string ApelidoFantasia { get; set; }

        [Column(Name = "CpfCnpj")]
        public string CpfCnpj { get; set; }

        [Column(Name = "RgIe")]
        public string RgIe { get; set; }

        [Column(Name = "IeProdutor")]
        public string IeProdutor { get; set; }

        /// <summary>
        /// Nullable along with the address text fields, and IsEnderecoPadrao is bool?, so a
        /// customer without an address can come with all of these empty.
        /// </summary>
        [Column(Name = "cEndereco")]
        public double? EnderecoId { get; set; }

        [Column(Name = "Endereco")]
        public string Endereco { get; set; }

        [Column(Name = "Cep")]
        public string Cep { get; set; }

        [Column(Name = "Numero")]
        public string Numero { get; set; }

        [Column(Name = "Bairro")]
        public string Bairro { get; set; }

        [Column(Name = "Complemento")]
        public string Complemento { get; set; }

        [Column(Name = "EnderecoTipoDescricao")]
        public string EnderecoTipoDescricao { get; set; }

        [Column(Name = "IsEnderecoPadrao")]
        public bool? IsEnderecoPadrao { get; set; }

        [Column(Name = "cMunicipio")]
        public double? MunicipioId { get; set; }

        [Column(Name = "Municipio")]
        public string Municipio { get; set; }

        [Column(Name = "UF")]
        public string UF { get; set; }

        [Column(Name = "Fone")]
        public string Fone { get; set; }

        [Column(Name = "Email")]
        public string Email { get; set; }

        /// <summary>
        /// Credit figures as the view gives them; this class does no arithmetic, so any comparison
        /// of Limite with ValorTitulosEmAberto and Credito is left to the caller.
        /// </summary>
        [Column(Name = "Limite")]
        public decimal Limite { get; set; }

        [Column(Name = "ValorTitulosEmAberto")]
        public decimal ValorTitulosEmAberto { get; set; }

        /// <summary>
        /// Both dates are nullable, while CarenciaAtraso is a plain int and is never null.
        /// </summary>
        [Column(Name = "PrimeiroVencimento")]
        public DateTime? PrimeiroVencimento { get; set; }

        [Column(Name = "UltimoVencimento")]
        public DateTime? UltimoVencimento { get; set; }

        [Column(Name = "CarenciaAtraso")]
        public int CarenciaAtraso { get; set; }

        [Column(Name = "DiaVencimento")]
        public int? DiaVencimento { get; set; }

        [Column(Name = "cFormaPagamento")]
        public double? FormaPagamentoId { get; set; }

        /// <summary>
        /// Raw integer state, not an enum.
        /// </summary>
        [Column(Name = "Estado")]
        public int Estado { get; set; }

        [Column(Name = "Credito")]
        public decimal Credito { get; set; }

        /// <summary>
        /// Passed through as text; DataHoraUltimaAlteracao next to it is nullable.
        /// </summary>
        [Column(Name = "ImagemChecksum")]
        public string ImagemChecksum { get; set; }

        [Column(Name = "DataHoraUltimaAlteracao")]
        public DateTime? DataHoraUltimaAlteracao { get; set; }

        [Column(Name = "cComanda")]
        public double? ComandaId { get; set; }

        /// <summary>
        /// A percent discount, plus a flag that says whether it is applied on its own.
        /// </summary>
        [Column(Name = "DescontoVendaPercentual")]
        public decimal DescontoVendaPercentual { get; set; }

        [Column(Name = "IsDescontoVendaAutomatico")]
        public bool IsDescontoVendaAutomatico { get; set; }

        [Column(Name = "Senha")]
        public string Senha { get; set; }

        /// <summary>
        /// Independent boolean rules for invoices and payment; ObservacaoNF carries the note text
        /// for invoices.
        /// </summary>
        [Column(Name = "NaoEmitirNFe")]
        public bool NaoEmitirNFe { get; set; }

        [Column(Name = "NaoEmitirNFCe")]
        public bool NaoEmitirNFCe { get; set; }

        [Column(Name = "IsSomenteCheque")]
        public bool IsSomenteCheque { get; set; }

        [Column(Name = "IsSomentePrazo")]
        public bool IsSomentePrazo { get; set; }

        [Column(Name = "IsSomenteNF")]
        public bool IsSomenteNF { get; set; }

        [Column(Name = "ObservacaoNF")]
        public string ObservacaoNF { get; set; }
    }
}
