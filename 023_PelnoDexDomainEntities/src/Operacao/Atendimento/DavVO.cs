/*
 * Describes a DAV record kept in TbOpr_Dav, using attributes that name its table, key, columns and
 * links to company, operation, attendance, generated pre-sale and users. Most members are plain
 * mapped properties. PrimeiroAnexo is the exception: it is declared as an app-computed subquery
 * column. Its SQL is built by PrimeiroAnexoQuery, which the attribute finds by method name and
 * which correlates against the outer DAV query.
 */
using System;
using System.Data;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_Dav", Description = "Tabela de DAV")]
    public class DavVO : PelnoDexEntity
    {
        /// <summary>
        /// Id is the incremental key, and its setter is protected: outside code can read it, but
        /// only this class or a subclass such as DavVW can assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cDav", Header = "Código", Description = "Código do DAV")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Empresa is marked as a composite key part alongside the incremental Id, so the key of a
        /// DAV includes its company link and not the number alone.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Operação")]
        public AtendimentoVO Atendimento { get; set; }

        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do DAV")]
        public DAVEstadoEnum Estado { get; set; }

        /// <summary>
        /// The column is named cPreVendaGerada while the foreign key is cPreVenda; it is nullable,
        /// so a DAV can exist without a generated pre-sale.
        /// </summary>
        [BelongsTo(Name = "cPreVendaGerada", ForeignKey = "cPreVenda", Description = "Código da Pré-Venda Gerada", IsNullable = true)]
        public PreVendaVO PreVendaGerada { get; set; }

        [Index]
        [Column(Name = "DataMovimento", Header = "DataMovimento", IsNullable = true, DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime? DataMovimento { get; set; }

        [Index]
        [Column(Name = "NumeroCOO", Header = "COO", IsNullable = true)]
        public int? NumeroCOO { get; set; }

        [Column(Name = "NumeroSerie", Header = "Número Série", IsNullable = true, Length = 20)]
        public string NumeroSerie { get; set; }

        [Column(Name = "Md5Paf", Header = "Md5Paf", IsNullable = true, Length = 32)]
        public string Md5Paf { get; set; }

        [Column(Name = "DataHoraRetornado", Header = "DataHora", Description = "Data / Hora Retornado", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraRetornado { get; set; }

        /// <summary>
        /// Both user links reference the same cUsuario key under different column names. Each is
        /// paired with its own nullable timestamp, so the returned and cancelled data are stored
        /// independently.
        /// </summary>
        [BelongsTo(Name = "cUsuarioRetornado", ForeignKey = "cUsuario", Description = "Usuário Retornado", IsNullable = true)]
        public UsuarioVO UsuarioRetornado { get; set; }

        [Column(Name = "DataHoraCancelamento", Header = "DataHora Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraCancelamento { get; set; }

        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        /// <summary>
        /// The attribute locates the builder through the string nameof produces, so renaming
        /// PrimeiroAnexoQuery keeps them linked, whereas a literal name would not follow a rename.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Takes the outer query and the access path by which the DAV is reached in it. Returns a
        /// subquery over ArquivoOperacaoVO that selects operation ids, with Max(1) applied.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // These fresh instances appear only inside the lambdas as typed property paths:
                // arquivoOperacao for the subquery side and davVO for the outer side.
                var arquivoOperacao = new ArquivoOperacaoVO();
                var davVO = new DavVO();
                var query = QueryCommand
                    .OfSub(arquivoOperacao)
                    .Select(() => arquivoOperacao.Operacao.Id)
                    .Max(1);

                // The two restrictions correlate the subquery with the outer DAV, matching the
                // file operation's company id and operation id against those of the DAV's
                // operation in fatherQuery, reached through accessPathReference.
                return query
                    .Where(DetachedCriteria.New(
                        () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, davVO.Operacao.Empresa.Id),
                        () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, davVO.Operacao.Id)));
            }
            catch
            {
                throw;
            }
        }
    }
}
