/*
 * Maps a printed receipt record: company, operation, amount, date, payer or payee, description,
 * document, city and operation type. One column, PrimeiroAnexo, is not stored but computed by a
 * subquery that PrimeiroAnexoQuery builds. The framework finds that method through the
 * SubQueryFuncName string and passes it the enclosing query and the access path. The method
 * correlates operation files with the outer row by company id and operation id. Unlike the other
 * entities here, it derives from PelnoDexEntity.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Util;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Upload;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ReciboImpressao
{
    [Table(Name = "TbOpr_ReciboImpressao", Description = "Tabela de Impressão de Recibo")]
    public class ReciboImpressaoVO : PelnoDexEntity
    {
        #region PrimeiroAnexoQuery

        /// <summary>
        /// Builds the subquery behind PrimeiroAnexo; it is bound by name through SubQueryFuncName,
        /// so renaming it breaks that column.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These instances only serve as targets for the property-path lambdas below; the
            // outer-side paths are written through the VendaEstornoVO instance.
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();

            // Selects the operation id from ArquivoOperacaoVO, capped with Max(1).
            var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

            // Two EqProperty conditions tie the subquery to fatherQuery at accessPathReference,
            // first on company id and then on operation id.
            return query.Where(DetachedCriteria.New(() => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, vendaEstorno.Operacao.Empresa.Id),
                                                    () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, vendaEstorno.Operacao.Id)));
        }

        #endregion

        #region [[ prop ]]

        /// <summary>
        /// Incremental key held as a nullable double, so it is null until assigned.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cReciboImpressao", Header = "Impressão Recibo", Description = "Impressão Recibo")]
        public double? Id { get; set; }

        /// <summary>
        /// The company is a composite key part alongside the incremental Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [Column(Name = "ValorRecibo", Header = "ValorRecibo", Description = "Valor Recibo")]
        public decimal ValorRecibo { get; set; }

        [Column(Name = "DataRecibo", Header = "Data Recibo", Description = "Data do Recibo")]
        public DateTime? DataRecibo { get; set; }

        [Column(Name = "PessoaRecebidoPago", Header = "Pessoa Recebido Pago", Description = "Pessoa Recebido ou Pago")]
        public string PessoaRecebidoPago { get; set; }

        /// <summary>
        /// Referente is declared with Length = 1000; Documento is the only string column declared
        /// nullable.
        /// </summary>
        [Column(Name = "Referente", Header = "Referente", Description = "Referente a", Length = 1000)]
        public string Referente { get; set; }

        [Column(Name = "Documento", Header = "Documento", Description = "Documento", IsNullable = true)]
        public string Documento { get; set; }

        [Column(Name = "Cidade", Header = "Cidade", Description = "Cidade")]
        public string Cidade { get; set; }

        /// <summary>
        /// Stored as the ReciboImpressaoEnum value.
        /// </summary>
        [Column(Name = "TipoOperacao", Header = "Operacao")]
        public ReciboImpressaoEnum TipoOperacao { get; set; }

        /// <summary>
        /// IsAppComputed and IsSubQuery mark this as filled from PrimeiroAnexoQuery rather than
        /// from a table column.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        #endregion
    }
}
