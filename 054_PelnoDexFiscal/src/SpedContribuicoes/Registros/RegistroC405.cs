/*
 * Represents one daily Z reduction as a RegistroC405, holding its counters, grand total and gross
 * sales value. It owns two child lists, RegistroC481 for PIS summaries and RegistroC485 for COFINS
 * summaries. The constructor sets REG and creates both lists, so callers add children to those
 * instances rather than assigning new lists.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using System;
    using Fiscal.Enums;
    using Fiscal.Attributes;

    [Registro("REDUÇÃO Z (CÓDIGOS 02 e 2D)")]
    public class RegistroC405 : Registro
    {
        public RegistroC405()
        {
            REG = "C405";
            // Both lists are created here because their setters are private, so only this class
            // can assign them. Without this they would stay null.
            RegistroC481 = new RegistroList<RegistroC481>();
            RegistroC485 = new RegistroList<RegistroC485>();
        }

        /// <summary>
        /// DT_DOC is a DateTime value type, so an unset date holds DateTime.MinValue rather than
        /// being missing.
        /// </summary>
        [CampoSped(Tamanho = 08, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data do movimento a que se refere a Redução Z")]
        public DateTime DT_DOC { get; set; }

        /// <summary>
        /// CRO, CRZ and NUM_COO_FIN are ints, so unset counters read as 0.
        /// </summary>
        [CampoSped(Tamanho = 003, Tipo = TipoCampo.Numerico, Descricao = "Posição do Contador de Reinício de Operação")]
        public int CRO { get; set; }

        [CampoSped(Tamanho = 006, Tipo = TipoCampo.Numerico, Descricao = "Posição do Contador de Redução Z")]
        public int CRZ { get; set; }

        [CampoSped(Tamanho = 006, Tipo = TipoCampo.Numerico, Descricao = "Número do Contador de Ordem de Operação do último documento emitido no dia (Número do COO na Redução Z)")]
        public int NUM_COO_FIN { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do Grande Total final")]
        public decimal GT_FIN { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da venda bruta")]
        public decimal VL_BRT { get; set; }

        [CampoSped()]
        public RegistroList<RegistroC481> RegistroC481 { get; private set; }

        [CampoSped()]
        public RegistroList<RegistroC485> RegistroC485 { get; private set; }
    }
}
