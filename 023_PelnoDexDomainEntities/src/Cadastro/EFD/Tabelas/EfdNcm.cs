using System;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    /// <summary>
    /// An NCM code as the NCM table service sends it (JSON); its members are named as the columns of
    /// TbCad_EFD_NCM (EfdNcmVO) that the bulk merge fills. The SPED table links are not sent: a merge
    /// keeps them.
    /// </summary>
    public class EfdNcm
    {
        public string cNCM { get; set; }

        public string Descricao { get; set; }

        public decimal AliquotaNacional { get; set; }

        public decimal AliquotaImportado { get; set; }

        public decimal AliquotaEstadual { get; set; }

        public decimal AliquotaMunicipal { get; set; }

        public string cCest { get; set; }

        public string ExTipi { get; set; }

        public DateTime? DataVigenciaInicio { get; set; }

        public DateTime? DataVigenciaFim { get; set; }
    }
}
