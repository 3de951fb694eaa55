/*
 * Groups an EmpresaVO, a Descricao string and two optional dates, DataInicial and DataFinal, as
 * settable properties with no logic of their own.
 */
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Business.Cadastros.Atendimento
{
  public class VendedorComissaoArgs
  {
    public EmpresaVO Empresa { get; set; }
    public string Descricao { get; set; }
    public DateTime? DataInicial { get; set; }
    public DateTime? DataFinal { get; set; }
  }
}
