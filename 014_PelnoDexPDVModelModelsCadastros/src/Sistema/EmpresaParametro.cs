/*
 * Gathers one company's settings in a single row: registration and address data, interest and fine
 * rates, sale and Nfce options, gourmet charges, scale barcode layout, integration logins and a
 * default price table. It only stores values. ToString returns EmpresaId as text, which is never
 * null because the value is an int.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Sistema
{
    public class EmpresaParametro : Entity
    {
        /// <summary>
        /// The class has two company ids: this untagged EmpresaId, which ToString shows, and Id,
        /// which carries the cEmpresa tag. Other models in this document put cEmpresa on EmpresaId
        /// instead.
        /// </summary>
        public int EmpresaId { get; set; }
        [Column("cEmpresa")]
        public int Id { get; set; }
        public string Razao { get; set; }
        public string Fantasia { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        [Column("cMunicipio")]
        public double? MunicipioId { get; set; }
        public string MunicipioNome { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
        public string Fone { get; set; }
        public int Crt { get; set; }
        public decimal TaxaJuros { get; set; }
        public decimal TaxaMulta { get; set; }
        public bool FinanceiroNaoEstornarPix { get; set; }
        public decimal DescontoMaximo { get; set; }
        /// <summary>
        /// The tag keeps the shortened ManterVenctoOrigDplRefatura, while the property spells it
        /// out.
        /// </summary>
        [Column("ManterVenctoOrigDplRefatura")]
        public bool ManterVencimentoOriginalDplRefatura { get; set; }
        public bool VendaExcluirIcmsDaBaseCalculoPisCofins { get; set; }
        public decimal VendaAproveitamentoIcmsStPercentual { get; set; }
        /// <summary>
        /// The default sale customers are nullable doubles, matching the double keys of other
        /// models, so null means none is set.
        /// </summary>
        [Column("VendaClienteConsumidor")]
        public double? VendaClienteConsumidorId { get; set; }
        [Column("VendaClienteZeDelivery")]
        public double? VendaClienteZeDeliveryId { get; set; }
        public string NfceMensagemPromocional { get; set; }
        public string NfceMensagemProcon { get; set; }
        public string NfceMensagemPadrao { get; set; }
        public string NfceAmbiente { get; set; }
        public string NfcePacoteLiberacao { get; set; }
        /// <summary>
        /// NfceToken, NfceCsc and NfceCertificadoDigital are held as plain strings on this object,
        /// as are the login and password fields further down.
        /// </summary>
        public string NfceToken { get; set; }
        public string NfceCsc { get; set; }
        public string NfceCertificadoDigital { get; set; }
        [Column("GourmetBloquearAtendConsumidor")]
        public bool GourmetBloquearAtendimentoConsumidor { get; set; }
        public string GourmetMensagemSaida { get; set; }
        [Column("GourmetLancarItensIndividual")]
        public bool GourmetLancarItensIndividualmente { get; set; }
        public decimal GourmetTaxaServicoGarcom { get; set; }
        public decimal GourmetCouvertArtistico { get; set; }
        public decimal GourmetTaxaEntregaPercentual { get; set; }
        public decimal GourmetTaxaEntregaValor { get; set; }
        /// <summary>
        /// Going by their names, these four ints set the scale barcode layout: prefix, code length,
        /// start position of the weight and weight length. Nothing here checks that the position
        /// plus the length fits within the code.
        /// </summary>
        public int BalancaPrefixoEan { get; set; }
        public int BalancaTamanhoCodigo { get; set; }
        public int BalancaPosicaoInicialPeso { get; set; }
        public int BalancaTamanhoPeso { get; set; }
        public bool BalancaImpressaoPorPeso { get; set; }
        public string EpharmaCodigoFarmacia { get; set; }
        public string EpharmaLogin { get; set; }
        public string EpharmaSenha { get; set; }
        [Column("cEpharmaCliente")]
        public double? EpharmaClienteId { get; set; }
        [Column("cEpharmaPlano")]
        public double? EpharmaPlanoId { get; set; }
        /// <summary>
        /// This is nullable here, whereas Produto.TabelaPrecoPadraoId is a non-nullable double.
        /// </summary>
        [Column("cTabelaPrecoPadrao")]
        public double? TabelaPrecoPadraoId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => Convert.ToString(this.EmpresaId);
    }
}
