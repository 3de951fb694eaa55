/*
 * Links an uploaded file to an operation. File and operation together form the composite key, so
 * each pairing is stored once. Each link has an optional modification timestamp and an IsPadrao
 * flag that defaults to false.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Domain.Entities.Upload
{
  [Table(Name = "TbOpr_ArquivoOperacao", Description = "Tabela de Arquivos por Operação")]
  public class ArquivoOperacaoVO : PelnoDexEntity
  {
    [CompositeKeyPart]
    [BelongsTo(Name = "cArquivo", ForeignKey = "cArquivo", Description = "Código do Arquivo")]
    public ArquivoUploadVO Arquivo { get; set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
    public OperacaoVO Operacao { get; set; }

    /// <summary>
    /// The property is a nullable DateTime, so a link can exist without a recorded modification;
    /// IsOnlyDatePart false keeps the time of day.
    /// </summary>
    [Column(Name = "DataModificacao", Header = "Data Modificação", Description = "Data da Modificação", IsOnlyDatePart = false, IsNullable = true)]
    public DateTime? DataModificacao { get; set; }

    [Column(Name = "IsPadrao", Header = "Arquivo Padrao", Default = false)]
    public bool IsPadrao { get; set; }
  }
}
