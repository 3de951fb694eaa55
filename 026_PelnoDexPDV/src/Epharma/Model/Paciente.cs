/*
 * Holds patient data; the name is left-padded with spaces to 24 characters, so "Ana" gains 21
 * leading spaces and longer names pass unchanged.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class Paciente
    {
        private string? nome;

        public string? Nome
        {
            get => nome;
            set => nome = (value ?? "").PadLeft(24, ' ');
        }

        public string? NumeroCartaoFidelidade { get; set; }
    }
}
