/*
 * Extends the EmpresasInter mapping with the IsPDV flag column and keeps every inherited column
 * and key.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Empresa
{
    [Table(Name = "EmpresasInter")]
    public class PdvEmpresasInterVO: EmpresasInterVO
    {
        [Column(Name = "IsPDV", Header = "É PDV")]
        public bool IsPDV { get; set; }
    }
}
