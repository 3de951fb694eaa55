/*
 * Plain data holders with no logic: AdicionaisMesa groups three dictionaries keyed by string, each
 * mapping to one of the parameter classes declared below.
 */
using System.Collections.Generic;

namespace PelnoDex.Business.Operacoes.Atendimento.Mesa
{
    public class AdicionaisMesa
    {
        /// <summary>
        /// None of the three dictionaries is initialized here, so each stays null until a caller
        /// assigns it.
        /// </summary>
        public Dictionary < string, AdicionalParam> adicionais { get; set; }
        public Dictionary < string, RemovedorParam> removedores { get; set; }
        public Dictionary < string, ModificadorParam> modificadores { get; set; }
    }

    public class AdicionalParam
    {
        public string tipo { get; set; }
        public decimal valor { get; set; }
        public int quantidade { get; set; }
    }

    public class RemovedorParam
    {
        public string tipo { get; set; }
        public decimal valor { get; set; }
        public bool check { get; set; }
    }

    public class ModificadorParam
    {
        public decimal valor { get; set; }
        public string modificador { get; set; }
    }
}
