/*
 * Location with an id and a description; ToString falls back to the type name only when Descricao
 * is null.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Comanda
{
    public class LocalizacaoComandaDto : Contracts.Entity
    {
        public double Id { get; set; }
        public string Descricao { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
