using System.ComponentModel;

namespace PelnoDex.Core.Enums
{
    /// <summary>
    /// Every value is numbered explicitly, with nothing at 0 and 8 unused, so
    /// default(TipoEmissaoNFe) and a cast from 8 match no member. Only OffLine carries a
    /// Description attribute, so code reading that attribute finds none on the others.
    /// </summary>
    public enum TipoEmissaoNFe
    {
        /// <summary>
        /// Emissão normal (não em contingência)
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Contingência FS-IA, com impressão do DANFE em formulário de segurança
        /// </summary>
        FSIA = 2,

        /// <summary>
        /// Contingência SCAN (SEFNOVA, ajustes NT 2012.004)
        /// </summary>
        SCAN = 3,

        /// <summary>
        /// Contingência EPEC (SEFNOVA, ajustes NT 2012.004)
        /// </summary>
        EPEC = 4,

        /// <summary>
        /// Contingência FS-DA, com impressão do DANFE em Impressora Térmica (SEFNOVA, ajustes NT 2013.003)
        /// </summary>
        FSDA = 5,

        /// <summary>
        /// Contingência SVC-AN ( SEFAZ Virtual de Contingência do Ambiente Nacional ) [https://cad.sefaz.mg.gov.br/svrs/Portal/sv_an.aspx , http://www.nfe.fazenda.gov.br/portal/listaConteudo.aspx?tipoConteudo=Jh+E0a4zSLU= ]
        /// </summary>
        SVCAN = 6,

        /// <summary>
        /// Contingência SVC-RS ( SEFAZ Virtual de Contingência do RS ) [http://sefaz.rs.gov.br/nfe ]
        /// </summary>
        SVCRS = 7,

        /// <summary>
        /// Contingência Off-Line da NFC-e (SEFNOVA, NT2013.004)
        /// </summary>
        [Description("Contingência Off-Line")]
        OffLine = 9
    }
} 
