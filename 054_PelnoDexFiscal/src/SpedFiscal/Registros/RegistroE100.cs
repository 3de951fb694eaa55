using PelnoDex.Fiscal.Attributes;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E100 : Período da Apuração do ICMS.
    /// </summary>
    [Registro("PERÍODO DA APURAÇÃO DO ICMS")]
    public class RegistroE100 : Registro
    {
        // Construtor
        public RegistroE100()
        {
            // E110 is a single object rather than a list, matching the one-per-period rule in its
            // comment. It is created eagerly, so an E100 always has an E110 to fill in; replacing
            // it with null removes the required child.
            REG = "E100";
            ///1: Apuração do ICMS - Operações Próprias
            RegistroE110 = new RegistroE110();
            ///0-N: Período da Apuração do ICMS - Substituição Tributária
            RegistroE200 = new RegistroList<RegistroE200>();
        }

        /// <summary>
        /// Data inicial a que a apuração se refere
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data inicial a que a apuração se refere")]
        public DateTime DT_INI { get; set; }

        /// <summary>
        /// Data final a que a apuração se refere
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data final a que a apuração se refere")]
        public DateTime DT_FIN { get; set; }

        /// <summary>
        /// REGISTRO E110 : Apuração do ICMS - Operações Próprias
        /// </summary>
        [CampoSped]
        public RegistroE110 RegistroE110 { get; set; }

        /// <summary>
        /// REGISTRO E200 : Período da Apuração do ICMS - Substituição Tributária
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroE200> RegistroE200 { get; set; }
    }
}
