/*
 * Carries one approved item's barcode, description, approved quantity and price figures; ToString
 * shows the description, else the barcode, else the type name.
 */
namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class AplicarPrecoEpharmaVendaItemBusinessArgs
    {
        #region declarations

        public string Ean { get; set; }
        public string Descricao { get; set; }
        public int QuantidadeAprovada { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoFabricaUnitario { get; set; }
        public decimal ValorRepasseVarejo { get; set; }
        #endregion

        public override string ToString()
        {
            return this.Descricao ?? this.Ean ?? base.ToString();
        }
    }
}
