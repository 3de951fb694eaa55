namespace PelnoDex.PDV.Epharma.Model
{
    /// <summary>
    /// Base for request messages. The padded setters turn null into all zeros and never truncate
    /// longer values.
    /// </summary>
    public abstract class Autorizador
    {
        /// <summary>
        /// Unset fields stay null, so XmlSerializer omits them. Only tipoConvenio is set by the
        /// constructor.
        /// </summary>
        private string codigoConvenioSaude,
                       nsuPos,
                       tipoConvenio,
                       codigoFarmacia;

        public string Transacao { get; set; }

        public string NumeroCartao { get; set; }

        public string TipoTransacao { get; set; }

        /// <summary>
        /// Código do convênio na e-Pharma.
        /// O autorizador irá informar este campo na resposta da transação EP0300 - 
        /// Consulta de Sistemas (somente convênios de saúde).
        /// </summary>
        public string CodigoConvenioSaude
        {
            get { return this.codigoConvenioSaude; }
            // Twelve digits: "123" becomes "000000000123".
            set { this.codigoConvenioSaude = (value ?? "").PadLeft(12, '0'); }
        }

        /// <summary>
        /// NSU enviado pela CRM na transação de autorização ou cancelamento.
        /// (cada transação tem um NSU pos). 
        /// Obs.: Em autorizações com NewPOS, seqüência é idêntica ao campo da COMANDA
        /// </summary>
        public string NSUPos
        {
            get { return this.nsuPos; }
            // Six digits: "42" becomes "000042".
            set { this.nsuPos = (value ?? "").PadLeft(6, '0'); }
        }
        
        /// <summary>
        /// Tipo do convênio. 
        /// Todas as farmácias independentes deverão informar 0000 neste campo (indústria) — default = "0"
        /// </summary>
        public string TipoConvenio
        {
            get { return this.tipoConvenio; }
            // Four digits: the default "0" becomes "0000".
            set { this.tipoConvenio = (value ?? "").PadLeft(4, '0'); }
        }

        /// <summary>
        /// Código da unidade da farmácia na e-Pharma.
        /// O autorizador irá informar este campo na resposta da transação EP0300 - 
        /// Consulta de Sistemas (somente convênios de saúde).
        /// </summary>
        public string CodigoFarmacia
        {
            get { return this.codigoFarmacia; }
            // Fifteen digits, zero-padded on the left.
            set { this.codigoFarmacia = (value ?? "").PadLeft(15, '0'); }
        }

        public Autorizador()
        {
            TipoConvenio = "0"; // Todas as farmácias independentes deverão informar 0000 neste campo (indústria)
        }
    }
}
