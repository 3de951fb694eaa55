/*
 * Declares the header of a miscellaneous stock exit in TbOpr_SaidaDiversaEstoque, keyed by an
 * incremental Id plus the company. Besides the exit type, operation and optional person, it
 * records who confirmed the exit, who cancelled it and who issued an own fiscal invoice for it,
 * and when. All of these are nullable columns, so a row may lack any of them. PrimeiroAnexo has no
 * stored column; its attribute points at PrimeiroAnexoQuery, which correlates the attachment table
 * with this row's operation. Item rows link back through
 * SaidaDiversaEstoqueItemVO.SaidaDiversaEstoque.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;

namespace PelnoDex.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "TbOpr_SaidaDiversaEstoque", Description = "Saída Diversa Estoque")]
    public class SaidaDiversaEstoqueVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cSaidaDiversaEstoque", Header = "Código", Description = "Código de Saida")]
        public Double? Id { get; protected set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cTipoSaidaDiversaEstoque", ForeignKey = "cTipoSaidaDiversaEstoque", Description = "Tipo Saida Diversa Estoque", IsNullable = false)]
        public TipoSaidaDiversaEstoqueVO TipoSaida { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// This link, UsuarioCancelamento and UsuarioNotaFiscalPropria all target cUsuario under
        /// distinct column names, so each of the three users is recorded independently. The first
        /// two are declared non-lazy.
        /// </summary>
        [BelongsTo(Name = "cUsuarioConfirmacao", ForeignKey = "cUsuario", Description = "Código do Usuario de Confirmação", IsNullable = true, Lazy = false)]
        public UsuarioVO UsuarioConfirmacao { get; set; }

        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Código do Usuario de Cancelamento", IsNullable = true, Lazy = false)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        /// <summary>
        /// Confirmation is recorded as date, time and combined timestamp, all indexed and nullable.
        /// No member derives one from another, so each must be written.
        /// </summary>
        [Index]
        [Column(Name = "DataConfirmacao", Header = "Data Confirmação", Description = "Data da Confirmação", IsNullable = true)]
        public DateTime? DataConfirmacao { get; set; }

        [Index]
        [Column(Name = "HoraConfirmacao", Header = "Hora Confirmação", Description = "Hora da Confirmação", IsNullable = true)]
        public TimeSpan? HoraConfirmacao { get; set; }

        [Index]
        [Column(Name = "DataHoraConfirmacao", Header = "DataHora Confirmação", Description = "Data / Hora da Confirmação", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraConfirmacao { get; set; }

        /// <summary>
        /// Cancellation mirrors the confirmation trio. A row may carry both trios, neither or one
        /// of them, since nothing in this class ties them to each other or to Estado.
        /// </summary>
        [Index]
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data da Cancelamento", IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

        [Index]
        [Column(Name = "HoraCancelamento", Header = "Hora Cancelamento", Description = "Hora da Cancelamento", IsNullable = true)]
        public TimeSpan? HoraCancelamento { get; set; }

        [Index]
        [Column(Name = "DataHoraCancelamento", Header = "DataHora Cancelamento", Description = "Data / Hora do Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraCancelamento { get; set; }

        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Estorno")]
        public SaidaDiversaEstoqueEstadoEnum Estado { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        /// <summary>
        /// The column is declared IsAppComputed and IsSubQuery, and SubQueryFuncName names the
        /// method below by string. Renaming PrimeiroAnexoQuery therefore requires updating this
        /// attribute.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public Double? PrimeiroAnexo
        {
            get;set;
        }
        /// <summary>
        /// Builds the correlated subquery for PrimeiroAnexo. accessPathReference is the path of
        /// this entity inside fatherQuery; the outer Operacao columns are reached under it.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, String accessPathReference)
        {
            // These are blank instances. The query refers to columns through their property
            // chains, not through values they hold, and saidaDiversaEstoque stands for the outer
            // row at accessPathReference.
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
            SaidaDiversaEstoqueVO saidaDiversaEstoque = new SaidaDiversaEstoqueVO();
            // The selected value is the attachment's operation id, not an attachment id. The
            // conditions below force it to equal the outer row's operation id, so a match yields
            // that same id.
            QueryCommand query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);
            // Two EqProperty conditions tie the attachment's operation to the outer row's Operacao
            // on both company id and operation id. Comparing both keeps attachments of another
            // company's operation with the same Id from matching.
            QueryCommand qr = query.Where(DetachedCriteria.New(
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, saidaDiversaEstoque.Operacao.Empresa.Id),
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, saidaDiversaEstoque.Operacao.Id)));
            return qr;
        }

        /// <summary>
        /// The person link is declared nullable, unlike the type, operation and company links
        /// above.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código do Cliente", IsNullable = true)]
        public PessoaVO Pessoa { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total", Description = "Valor Total da Saida Diversa de Estoque", Default = 0)]
        public Decimal ValorTotal { get; set; }

        /// <summary>
        /// This link to the own fiscal invoice is stored under the column Numero. Together with
        /// UsuarioNotaFiscalPropria and DataNotaFiscalPropria it records the invoice step, and all
        /// three are nullable.
        /// </summary>
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal Propria Gerada", IsNullable = true)]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        [BelongsTo(Name = "cUsuarioNotaFiscalPropria", ForeignKey = "cUsuario", Description = "Código do Usuario da Nota Fiscal Própria", IsNullable = true)]
        public UsuarioVO UsuarioNotaFiscalPropria { get; set; }

        /// <summary>
        /// Nullable like its column: null until the fiscal invoice is issued.
        /// </summary>
        [Index]
        [Column(Name = "DataNotaFiscalPropria", Header = "Data Nota Fiscal Propria", Description = "Data da Nota Fiscal Propria", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataNotaFiscalPropria { get; set; }

        /// <summary>
        /// A plain numeric pair is used here instead of a BelongsTo. The non-fiscal purchase is
        /// referenced by its id and its company id, the same id-plus-company pairing used for keys
        /// here, and no entity is loaded through them.
        /// </summary>
        [Index]
        [Column(Name = "CompraNaoFiscalId", Header = "Código da Compra Não Fiscal", Description = "Código da Compra Não Fiscal", IsNullable = true)]
        public Double? CompraNaoFiscalId { get; set; }

        [Index]
        [Column(Name = "CompraNaoFiscalEmpresaId", Header = "Código da Empresa da Compra Não Fiscal", Description = "Código da Empresa da Compra Não Fiscal", IsNullable = true)]
        public Double? CompraNaoFiscalEmpresaId { get; set; }
    }
}
