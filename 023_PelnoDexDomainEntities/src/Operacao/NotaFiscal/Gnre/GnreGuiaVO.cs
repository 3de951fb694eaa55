/*
 * Maps a GNRE guide whose key combines a string code with its company. It holds an optional
 * operation link, an authentication code, a total, due and payment dates, and notes of up to 1000
 * characters. PrimeiroAnexo is not a plain column: its attribute marks it as app-computed through
 * a subquery named PrimeiroAnexoQuery. That subquery reads file-operation records tied to the
 * guide's own operation and links them to the outer query through fatherQuery and
 * accessPathReference.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using System;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gnre
{
    [Table(Name = "TbOpr_GnreGuia", Description = "Tabela ne Gnre")]
    public class GnreGuiaVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// The string code and the company reference form the composite key together, so the same
        /// code may exist once per company.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cGnreGuia", Header = "Código")]
        public string Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [Column(Name = "cAutenticacao", Header = "Código Autenticação")]
        public string CodAutenticacao { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total", IsNullable = true)]
        public decimal ValorTotal { get; set; }

        [Column(Name = "DataVencimento", Header = "Data do Vencimento")]
        public DateTime DataVencimento { get; set; }

        [Column(Name = "DataPagamento", Header = "Data do Pagamento")]
        public DateTime DataPagamento { get; set; }

        [Column(Name = "Observacao", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacao { get; set; }

        /// <summary>
        /// Filled by the PrimeiroAnexoQuery subquery instead of a stored column; the
        /// SubQueryFuncName must match that method's name.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }
        /// <summary>
        /// Builds the subquery for PrimeiroAnexo; fatherQuery and accessPathReference let its
        /// conditions point at the outer guide row instead of a fixed value.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These fresh instances are only referenced inside the select and criteria lambdas,
            // where they name property paths for the query builder; their own values are never
            // read or saved here.
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
            QueryCommand query = null;
            GnreGuiaVO gnreGuia = new GnreGuiaVO();

            // Selects the operation id of file-operation rows and applies Max(1) to that
            // selection.
            query = QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id)
                .Max(1);
            // Two conditions match the file operation's company id and operation id to the outer
            // guide's Operacao.Empresa.Id and Operacao.Id; a guide with no operation has nothing
            // to match on.
            return query.Where(DetachedCriteria.New(
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, gnreGuia.Operacao.Empresa.Id),
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, gnreGuia.Operacao.Id)));
        }
    }
}
