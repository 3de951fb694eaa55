/*
 * Carries a model, year, Cnpj, series, first and last number and justification as settable
 * strings, on top of what InfArgs holds.
 */
namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfInutArgs : InfArgs
    {
        public string Modelo { get
            ; 
            set; }
        public string Ano
        {
            get; set;
        }
        public string Cnpj
        {
            get; set;
        }
        public string Serie
        {
            get; set;
        }
        /// <summary>
        /// Neither number is parsed or checked for order here.
        /// </summary>
        public string NumeroNFInicial
        {
            get; set;
        }
        public string NumeroNFFinal
        {
            get; set;
        }
        public string Justificativa
        {
            get; set;
        }
    }
}
