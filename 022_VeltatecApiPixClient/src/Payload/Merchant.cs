namespace Veltatec.Pix.Models.PayloadModels
{
    /// <summary>
    /// The receiver as the payer's bank shows it: name, city and postal code.
    /// </summary>
    public class Merchant
    {
        public Merchant(string nome, string cidade, string cep)
        {
            Nome = nome;
            Cidade = cidade;
            Cep = cep;
        }

        public string Nome { get; }
        public string Cidade { get; }
        public string Cep { get; }
    }
}
