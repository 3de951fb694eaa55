/*
 * Holds a bank account record together with its Pix settings, mapped by attributes to
 * TbCad_FinanceiroContaBancaria and keyed on its code alone. The Pix flags are independent
 * booleans, and nothing in the class keeps them consistent with each other or with the Pix key
 * strings beside them.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroContaBancaria", Description = "Contas Bancárias")]
    public class FinanceiroContaBancariaVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cContaBancaria", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 60, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// A bare number, not a BelongsTo reference, so the bank is reached through this id only,
        /// with no bank object attached.
        /// </summary>
        [Column(Name = "cBanco", Header = "Banco Id", IsNullable = true)]
        public double? BancoId { get; set; }

        [Column(Name = "Agencia", Header = "Agencia", Length = 20, IsNullable = true)]
        public string Agencia { get; set; }

        [Column(Name = "ChavePix", Header = "Chave Pix", Length = 100, IsNullable = true)]
        public string ChavePix { get; set; }

        [Column(Name = "ChavePixQrCode", Header = "Chave Pix Qr Code", Length = 600, IsNullable = true)]
        public string ChavePixQrCode { get; set; }

        [Column(Name = "IsChavePixPadrao", Header = "Is Chave Pix Padrao")]
        public bool IsChavePixPadrao { get; set; }

        [Column(Name = "IsGeraQrCodeEstaticoPix", Header = "Is Gera Qr Code Estatico Pix")]
        public bool IsGeraQrCodeEstaticoPix { get; set; }

        [Column(Name = "IsApenasPixOnline", Header = "Is Apenas Pix Online")]
        public bool IsApenasPixOnline { get; set; }

        [Column(Name = "ChavePixApi", Header = "Chave Pix Api", Length = 100, IsNullable = true)]
        public string ChavePixApi { get; set; }

        [Column(Name = "IdeClientPixApi", Header = "Ide Client Pix Api", Length = 100, IsNullable = true)]
        public string IdeClientPixApi { get; set; }

        [Column(Name = "IdeAccountPixApi", Header = "Ide Account Pix Api", Length = 100, IsNullable = true)]
        public string IdeAccountPixApi { get; set; }

        /// <summary>
        /// A null Descricao gives the base text; any non-null value, even an empty one, is used.
        /// </summary>
        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
