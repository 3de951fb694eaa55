/*
 * Reads point-of-sale supervisors from the VwCad_SupervisorPDV view, whose definition is named by
 * Resource. Each row pairs a company id and a supervisor id with the Senha column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_SupervisorPDV", Description = "Cadastro de Supervisores de PDV", IsView = true, Resource = "View.VwCad_SupervisorPDV.sql")]
    public class SupervisorPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// Company and supervisor ids together form the key and are typed int, while the other PDV
        /// views here use double ids.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cEmpresa")]
        public int EmpresaId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cSupervisor")]
        public int SupervisorId { get; set; }

        [Column(Name = "Senha")]
        public string Senha { get; set; }
    }
}
