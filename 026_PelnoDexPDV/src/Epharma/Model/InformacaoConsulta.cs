/*
 * Pairs a 12-character zero-padded NSUHost with prescription data, which is written under the
 * element name InformacaoReceitaNaoCadastrada but reuses the InformacaoReceitaCadastrado type.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class InformacaoConsulta
    {
        private string nsuHost;

        public string NSUHost
        {
            get { return nsuHost; }
            set
            {
                nsuHost = (value ?? "").PadLeft(12, '0');
            }
        }
        public InformacaoReceitaCadastrado? InformacaoReceitaNaoCadastrada { get; set; }
    }
}
