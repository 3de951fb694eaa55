/*
 * Exposes the VwCad_ServicoCentralCredito view through the mappings inherited from
 * ServicoCentralCreditoVO.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito
{
    [Table(
        Name = "VwCad_ServicoCentralCredito",
        IsView = true,
        Resource = "View.VwCad_ServicoCentralCredito.sql",
        Description = "Tabela de Cadastro de Serviços da Central de Crédito"
    )]
    public class ServicoCentralCreditoVW : ServicoCentralCreditoVO
    {

    }
}
