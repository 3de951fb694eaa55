/*
 * Maps a service order to the TbOpr_OrdemServico table through attributes, with references to
 * EmpresaVO, OperacaoVO, AtendimentoVO, an origin PreVendaVO, a NotaFiscalPropriaVO and a
 * RegistradoraAberturaVO. Most members are plain mapped properties. The only logic is
 * PrimeiroAnexoQuery, which the PrimeiroAnexo column names as its subquery builder, so that column
 * is filled from ArquivoOperacaoVO rows tied to the same operation and company.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento;

[Table(Name = "TbOpr_OrdemServico", Description = "Tabela de Ordem de Serviço")]
public class OrdemServicoVO : PelnoDexEntity
{
    #region Propriedades

    /// <summary>
    /// Marked as an incremental key with a protected setter, so outside code cannot assign it;
    /// together with Empresa as a composite key part, a row is identified by cOrdemServico plus
    /// cEmpresa.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cOrdemServico", Header = "Código", Description = "Código da Ordem de Serviço")]
    public double? Id { get; protected set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
    public EmpresaVO Empresa { get; set; }

    [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
    public OperacaoVO Operacao { get; set; }

    /// <summary>
    /// DataHora keeps its time part (IsOnlyDatePart = false), while Data and Hora hold the date and
    /// the time in separate indexed columns.
    /// </summary>
    [Index]
    [Column(Name = "DataHora", Header = "DataHora", Description = "Data / Hora da Ordem de Serviço", IsNullable = true,
        IsOnlyDatePart = false)]
    public DateTime DataHora { get; set; }

    [Index]
    [Column(Name = "Data", Header = "Data", Description = "Data da Ordem de Serviço", IsNullable = true)]
    public DateTime Data { get; set; }

    [Index]
    [Column(Name = "Hora", Header = "Hora", Description = "Hora da Ordem de Serviço", IsNullable = true)]
    public TimeSpan Hora { get; set; }

    [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Operação",
        IsNullable = false)]
    public AtendimentoVO Atendimento { get; set; }

    [Index]
    [Column(Name = "Estado", Header = "Estado", Description = "Estado da Ordem de Serviço")]
    public OrdemServicoEstadoEnum Estado { get; set; }

    [BelongsTo(Name = "cPreVendaOrigem", ForeignKey = "cPreVenda",
        Description = "Código da Pré-Venda de Origem", IsNullable = true)]
    public PreVendaVO PreVendaOrigem { get; set; }

    /// <summary>
    /// Unlike the other references, which join on a code column, the invoice link joins on the
    /// invoice's Numero column through NumeroNF.
    /// </summary>
    [BelongsTo(Name = "NumeroNF", ForeignKey = "Numero", Description = "Código da Nota Fiscal Própria Gerada",
        IsNullable = true)]
    public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }
    
    [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Registradora Abertura",
        IsNullable = true)]
    public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

    /// <summary>
    /// SubQueryFuncName matches the method by a string, so renaming PrimeiroAnexoQuery breaks this
    /// column.
    /// </summary>
    [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
    public double? PrimeiroAnexo { get; set; }

    /// <summary>
    /// Builds a subquery over ArquivoOperacaoVO that selects Operacao.Id, capped by Max(1), and
    /// correlates it to the outer query by both company id and operation id. For example, an order
    /// whose Operacao has Empresa.Id 3 and Id 120 matches only ArquivoOperacaoVO rows whose
    /// Operacao has Empresa.Id 3 and Id 120, so the selected value is 120 when such a row exists.
    /// </summary>
    public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
    {
        // These fresh instances appear only inside the lambdas, to name property paths:
        // arquivoOperacao for the subquery rows and ordemServico for the outer row reached through
        // fatherQuery and accessPathReference.
        var arquivoOperacao = new ArquivoOperacaoVO();
        var ordemServico = new OrdemServicoVO();
        QueryCommand query = QueryCommand.OfSub(arquivoOperacao)
            .Select(() => arquivoOperacao.Operacao.Id)
            .Max(1);
        return query.Where(DetachedCriteria.New(
            () => query.EqProperty(arquivoOperacao.Operacao,
                arquivoOperacao.Operacao.Empresa.Id,
                fatherQuery,
                accessPathReference,
                ordemServico.Operacao.Empresa.Id),
            () => query.EqProperty(arquivoOperacao.Operacao,
                arquivoOperacao.Operacao.Id,
                fatherQuery,
                accessPathReference,
                ordemServico.Operacao.Id)));
    }

    #endregion
}
