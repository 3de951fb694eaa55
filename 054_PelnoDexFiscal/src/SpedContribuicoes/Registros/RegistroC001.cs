using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// Registro C001 – Abertura do Bloco C
    /// </summary>
    [Registro("ABERTURA DO BLOCO C")]
    public class RegistroC001 : Registro
    {
        /// <summary>
        /// C001 opens block C, and every establishment record for the block hangs under it in the
        /// RegistroC010 list.
        /// </summary>
        public RegistroC001()
        {
            // The code is set before anything else so the record can be written even when the
            // block has no data.
            this.REG = "C001";
            // The list starts empty instead of null, so a block with no establishments can still
            // be written; the setter is private, so this is the only place it gets created.
            this.RegistroC010 = new RegistroList<RegistroC010>();
        }
        
        /// <summary>
        /// C001 Campo 02 - IND_MOV - Indicador de movimento:
        /// 0 - Bloco com dados informados;
        /// 1 - Bloco sem dados informados.
        /// </summary>
        [CampoSped(Tamanho = 1, Descricao = "Indicador de movimento")]
        public IndicadorMovimento IND_MOV { get; set; }

        #region { Filhos }

        /// <summary>
        /// Nível hierárquico - 2
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC010> RegistroC010 { get; private set; }

        #endregion
    }
}
