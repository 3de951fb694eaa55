/*
 * Finds the technical-responsible record for a state and environment pair in a fixed table built
 * once by the static constructor. The table has one entry per pair for seven states in both
 * Homologacao and Producao, and only the PR Homologacao entry carries a CSRT id and code. A lookup
 * filters on both keys, throws if more than one entry matches, and builds a new record without
 * CSRT when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Veltatec.NFe.Model.Enums;

namespace Veltatec.NFe.RT
{
    public static class GerenciadorResponsavelTecnico
    {

        /// <summary>
        /// Filled only by the static constructor and only read afterwards, so every caller sees the
        /// same entries.
        /// </summary>
        private static readonly List<ResponsavelTecnico> responsavelTecnicoList;

        static GerenciadorResponsavelTecnico()
        {
            // Each state and environment pair must appear at most once, since a repeated pair
            // makes every lookup for it throw.
            responsavelTecnicoList = new List<ResponsavelTecnico>
            {
                new ResponsavelTecnico(Estado.AM, TipoAmbiente.Homologacao),
                new ResponsavelTecnico(Estado.MS, TipoAmbiente.Homologacao),
                new ResponsavelTecnico(Estado.PA, TipoAmbiente.Homologacao),
                new ResponsavelTecnico(Estado.PE, TipoAmbiente.Homologacao),
                new ResponsavelTecnico
                (
                    Estado.PR,
                    TipoAmbiente.Homologacao,
                    1,
                    "CSRT_PLACEHOLDER"
                ),
                new ResponsavelTecnico(Estado.SC, TipoAmbiente.Homologacao),
                new ResponsavelTecnico(Estado.TO, TipoAmbiente.Homologacao),

                new ResponsavelTecnico(Estado.AM, TipoAmbiente.Producao),
                new ResponsavelTecnico(Estado.MS, TipoAmbiente.Producao),
                new ResponsavelTecnico(Estado.PA, TipoAmbiente.Producao),
                new ResponsavelTecnico(Estado.PE, TipoAmbiente.Producao),
                new ResponsavelTecnico(Estado.PR, TipoAmbiente.Producao),
                new ResponsavelTecnico(Estado.SC, TipoAmbiente.Producao),
                new ResponsavelTecnico(Estado.TO, TipoAmbiente.Producao),

            };
        }

        public static ResponsavelTecnico GetResponsavelTecnico(Estado estado, TipoAmbiente ambiente)
        {
            // Materialised with ToList so the match count can be checked before one is taken.
            var responsavelTecnicoListResult = responsavelTecnicoList.Where(x => x.Estado == estado && x.Ambiente == ambiente).ToList();

            if (responsavelTecnicoListResult.Count > 1)
                throw new Exception(string.Format("O método {0} obteve mais de um resultado.",nameof(GetResponsavelTecnico)));

            var result = responsavelTecnicoListResult.FirstOrDefault();

            // A pair missing from the table, or a table entry without CSRT, both give a record
            // whose IdCsrt and Csrt are null.
            if (result == null)
                result = new ResponsavelTecnico(estado, ambiente);

            return result;


        }

    }
}
