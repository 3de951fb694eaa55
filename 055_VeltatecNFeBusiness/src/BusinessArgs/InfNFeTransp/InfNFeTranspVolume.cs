/*
 * One transported volume with nullable quantity and weights, so unset values stay null; the
 * collection below is a plain list with no added behaviour.
 */
using System.Collections.Generic;

namespace Veltatec.NFe.Business.BusinessArgs.InfNFeTransp
{
    public class InfNFeTranspVolume
    {
        public int? Quantidade { get; set; }
        public string Especie { get; set; }
        public string Marca { get; set; }
        public string Numeracao { get; set; }
        public decimal? PesoLiquido { get; set; }
        public decimal? PesoBruto { get; set; }
    }

    public class InfNFeTranspVolumeCollectionArgs : List<InfNFeTranspVolume>
    {

    }
}
