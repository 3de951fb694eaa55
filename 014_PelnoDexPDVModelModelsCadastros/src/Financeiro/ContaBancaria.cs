/*
 * Holds one company's bank account, keyed by a double Id tagged cContaBancaria next to an int
 * company id, with branch data and Pix key and API settings. Its only behaviour is ToString, which
 * returns Descricao.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    public class ContaBancaria : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cContaBancaria")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        [Column("cBanco")]
        public double? BancoId { get; set; }

        /// <summary>
        /// Falls back to the base object text only when Descricao is null, so an empty description
        /// gives an empty string.
        /// </summary>
        public override string ToString() => this.Descricao ?? base.ToString();

        public string Agencia { get; set; }

        public string ChavePix { get; set; }
        public string ChavePixQrCode { get; set; }
        public bool IsChavePixPadrao { get; set; }


        public bool IsGeraQrCodeEstaticoPix { get; set; }
        public bool IsApenasPixOnline { get; set; }
        public string ChavePixApi { get; set; }
        public string IdeClientPixApi { get; set; }
        public string IdeAccountPixApi { get; set; }
    }
}
