/*
 * Maps a print record keyed jointly by report and page, with the user, a title and a full
 * timestamp as extra columns.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "TbSys_Impressao", Description = "Tabela de Impressão")]
  public class ImpressaoVO : PelnoDexEntity
  {
    [CompositeKeyPart]
    [BelongsTo(Name = "cRelatorio", ForeignKey = "cRelatorio")]
    public RelatorioVO Relatorio { get; set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cPage", ForeignKey = "cPage")]
    public PageVO Page { get; set; }

    [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
    public UsuarioVO Usuario { get; set; }

    [Column(Name = "Titulo")]
    public string Titulo { get; set; }

    [Column(Name = "DataHora", IsOnlyDatePart = false)]
    public DateTime DataHora { get; set; }


    /// <summary>
    /// Returns the title when one is set and otherwise falls back to the base class text; an empty
    /// but non-null title is still returned as is.
    /// </summary>
    public override string DefaultText
    {
      get
      {
        return this.Titulo ?? base.DefaultText;
      }
    }
  }
}
