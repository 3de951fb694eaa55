using PelnoDex.Fiscal.Attributes;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E200 : Período da Apuração do ICMS - Substituição Tributária
    /// </summary>
    [Registro("Período de Apuração do Icms - Substituição Tributária")]
    public class RegistroE200 : Registro
    {
        // Construtor
        public RegistroE200()
        {
            // One E200 is created per UF and per period. UF must be exactly two letters. The E210
            // list starts empty, and each E210 carries that UF's ST settlement.
            REG = "E200";
            /// 0-N:Apuração do ICMS - Substituição Tributária, dividida por UF
            RegistroE210 = new RegistroList<RegistroE210>();
        }

        /// <summary>
        /// Sigla da unidade da federação a que se refere a apuração do ICMS ST
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Sigla da unidade da federação a que se refere a apuração do ICMS ST")]
        public string UF { get; set; }

        /// <summary>
        /// Data inicial a que a apuração se refere
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data inicial a que a apuração se refere")]
        public DateTime DT_INI { get; set; }

        /// <summary>
        /// Data final a que a apuação se refere
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data final a que a apuação se refere")]
        public DateTime DT_FIN { get; set; }

        /// <summary>
        /// REGISTRO E210 : Apuração do ICMS - Substituição Tributária
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroE210> RegistroE210 { get; set; }
    }
}
