/*
 * Maps a pre-sale to the TbOpr_PreVenda table, with its company, operation and AtendimentoVO, a
 * state, timestamps, a reference to a generated pre-sale, and who cancelled or returned it and
 * when. The attachment column follows the same scheme as the service order: PrimeiroAnexo names
 * PrimeiroAnexoQuery, which correlates ArquivoOperacaoVO rows to this pre-sale's operation and
 * company.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento;

/// <summary>
///     Tabela de persistência da pré-venda.
/// </summary>
[Table(Name = "TbOpr_PreVenda", Description = "Tabela de Pré-Venda")]
public class PreVendaVO : PelnoDexEntity
{
    #region Properties

    /// <summary>
    /// Marked as an incremental key with a protected setter; paired with Empresa as a composite key
    /// part, a row is keyed by cPreVenda plus cEmpresa.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cPreVenda", Header = "Código", Description = "Código da Pré-Venda")]
    public double? Id { get; protected set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
    public EmpresaVO Empresa { get; set; }

    [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
    public OperacaoVO Operacao { get; set; }

    [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Operação",
        IsNullable = false)]
    public AtendimentoVO Atendimento { get; set; }

    [Index]
    [Column(Name = "Estado", Header = "Estado", Description = "Estado da Pré-Venda")]
    public PreVendaEstadoEnum Estado { get; set; }

    [Index]
    [Column(Name = "DataHora", Header = "DataHora", Description = "Data / Hora da Pré-Venda", IsNullable = true,
        IsOnlyDatePart = false)]
    public DateTime DataHora { get; set; }

    [Index]
    [Column(Name = "Data", Header = "Data Pré-Venda", Description = "Data da Pré-Venda", IsNullable = true)]
    public DateTime Data { get; set; }

    /// <summary>
    /// Unlike Data and DataHora, Hora carries no Index attribute here.
    /// </summary>
    [Column(Name = "Hora", Header = "Hora Pré-Venda", Description = "Hora da Pré-Venda", IsNullable = true)]
    public TimeSpan Hora { get; set; }

    /// <summary>
    /// Self-reference: cPreVendaGerada holds the cPreVenda of another row in this same table, and
    /// it is nullable, so a pre-sale need not have generated one.
    /// </summary>
    [BelongsTo(Name = "cPreVendaGerada", ForeignKey = "cPreVenda",
        Description = "Código da Pré-Venda Gerada", IsNullable = true)]
    public PreVendaVO PreVendaGerada { get; set; }

    /// <summary>
    /// The cancellation time and the cancelling user form a nullable pair, and both stay null until
    /// a cancellation is recorded; DataHoraRetornado and UsuarioRetornado below follow the same
    /// pattern. Both user links join on cUsuario through different columns.
    /// </summary>
    [Index]
    [Column(Name = "DataHoraCancelamento", Header = "DataHoraCancelamento", IsNullable = true,
        IsOnlyDatePart = false)]
    public DateTime? DataHoraCancelamento { get; set; } = null;

    [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
    public UsuarioVO UsuarioCancelamento { get; set; }

    [Column(Name = "DataHoraRetornado", Header = "DataHora", Description = "Data / Hora Retornado",
        IsOnlyDatePart = false, IsNullable = true)]
    public DateTime? DataHoraRetornado { get; set; } = null;

    [BelongsTo(Name = "cUsuarioRetornado", ForeignKey = "cUsuario", Description = "Usuário Retornado",
        IsNullable = true)]
    public UsuarioVO UsuarioRetornado { get; set; }

    /// <summary>
    /// The string in SubQueryFuncName must match the method name below, or the column loses its
    /// subquery.
    /// </summary>
    [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true,
        SubQueryFuncName = "PrimeiroAnexoQuery")]
    public double? PrimeiroAnexo { get; set; }

    /// <summary>
    /// Selects Operacao.Id from ArquivoOperacaoVO, capped by Max(1), where the file's operation
    /// matches this pre-sale's operation on both company id and operation id. For example, a
    /// pre-sale whose operation is Id 45 in company 2 matches only files of operation 45 in company
    /// 2, giving 45 when one exists.
    /// </summary>
    public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
    {
        var arquivoOperacao = new ArquivoOperacaoVO();
        var preVenda = new PreVendaVO();
        QueryCommand query = QueryCommand.OfSub(arquivoOperacao)
            .Select(() => arquivoOperacao.Operacao.Id)
            .Max(1);
        return query.Where(DetachedCriteria.New(
            () => query.EqProperty(arquivoOperacao.Operacao,
                arquivoOperacao.Operacao.Empresa.Id,
                fatherQuery,
                accessPathReference,
                preVenda.Operacao.Empresa.Id),
            () => query.EqProperty(arquivoOperacao.Operacao,
                arquivoOperacao.Operacao.Id,
                fatherQuery,
                accessPathReference,
                preVenda.Operacao.Id)));
    }

    #endregion
}
