/*
 * Exposes the VwCad_Medico view, defined by the View.VwCad_Medico.sql resource, with every column
 * and display rule inherited from MedicoPessoaFisicaVO.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito
{
    [Table(
        Name = "VwCad_Medico",
        IsView = true,
        Resource = "View.VwCad_Medico.sql",
        Description = "Tabela de Cadastro de Médicos Pessoa Física"
    )]
    public class MedicoPessoaFisicaVW : MedicoPessoaFisicaVO
    {

    }
}
