/*
 * Builds queries over a client table and a query for a client's image. Each Csv method starts from
 * the private Query helper, which selects one fixed column list from the given table and orders by
 * Id. Each method then adds one kind of filter: by Id, by a list of Ids, by last-change time, by
 * CPF/CNPJ or by a phone fragment. The methods extend any repository that implements both
 * IRepository and IClienteRepository, and they return the query without running it.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class ClienteRepositoryExtensions
    {
        /// <summary>
        /// Each call makes a new Cliente and a new query, so a filter added by one public method
        /// never carries over to another. The column list and the Id ordering are shared by every
        /// Csv method below, so adding a column here adds it to all of them.
        /// </summary>
        private static Query<Cliente> Query(string tableName)
        {
            var model = new Cliente();
            return model.Of(tableName).Select(
                m => m.Id,
                m => m.NomeRazao,
                m => m.ApelidoFantasia,
                m => m.CpfCnpj,
                m => m.RgIe,
                m => m.IeProdutor,
                m => m.EnderecoId,
                m => m.Endereco,
                m => m.Cep,
                m => m.Numero,
                m => m.Bairro,
                m => m.Complemento,
                m => m.EnderecoTipoDescricao,
                m => m.IsEnderecoPadrao,
                m => m.MunicipioId,
                m => m.Municipio,
                m => m.UF,
                m => m.Fone,
                m => m.Email,
                m => m.Limite,
                m => m.ValorTitulosEmAberto,
                m => m.PrimeiroVencimento,
                m => m.UltimoVencimento,
                m => m.CarenciaAtraso,
                m => m.DiaVencimento,
                m => m.FormaPagamentoId,
                m => m.Estado,
                m => m.Credito,
                m => m.ImagemChecksum,
                m => m.DataHoraUltimaAlteracao,
                m => m.ComandaId,
                m => m.DescontoVendaPercentual,
                m => m.IsDescontoVendaAutomatico,
                m => m.Senha,
                m => m.NaoEmitirNFe,
                m => m.NaoEmitirNFCe,
                m => m.IsSomenteCheque,
                m => m.IsSomentePrazo,
                m => m.IsSomenteNF,
                m => m.ObservacaoNF)
            .OrderBy(m => m.Id);
        }

        public static Query<Cliente> CsvQuery<TRep>(this TRep repository, string tableName, double? clienteId = null)
            where TRep : IRepository, IClienteRepository
        {
            var q = Query(tableName);

            // With no clienteId, no Id filter is added.
            if (clienteId.HasValue)
            {
                q.WhereAnd(m => m.Id, clienteId);
            }

            return q;
        }

        public static Query<Cliente> CsvQueryByIds<TRep>(this TRep repository, string tableName, IList<double> clienteIds)
           where TRep : IRepository, IClienteRepository
        {
            var q = Query(tableName);

            // An empty list adds no Id filter, so the query is not narrowed, and a null list
            // throws on Count. For ids [3, 7] the loop adds two OR conditions on Id, one per
            // entry, and a duplicate id adds a repeated condition.
            if (clienteIds.Count > 0)
            {
                foreach (var item in clienteIds)
                {
                    q.WhereOr(m => m.Id, item);
                }
            }

            return q;
        }

        public static Query<Cliente> CsvQueryByDataHoraUltimaAtualizacao<TRep>(this TRep repository, string tableName, DateTime dataHoraUltimaAtualizacao)
           where TRep : IRepository, IClienteRepository
        {
            var q = Query(tableName);
            // Keeps clients whose DataHoraUltimaAlteracao is at or after the given moment, through
            // WhereAndGe.
            q.WhereAndGe(m => m.DataHoraUltimaAlteracao, dataHoraUltimaAtualizacao);

            return q;
        }

        public static Query<Cliente> CsvQueryByCpfCnpj<TRep>(this TRep repository, string tableName, string cpfCnpj)
           where TRep : IRepository, IClienteRepository
        {
            var q = Query(tableName);
            // No formatting is applied to cpfCnpj here, so a masked number and an unmasked number
            // are compared as different values.
            q.WhereAnd(m => m.CpfCnpj, cpfCnpj);
            return q;
        }

        public static Query<Cliente> CsvQueryByFone<TRep>(this TRep repository, string tableName, string fone)
           where TRep : IRepository, IClienteRepository
        {
            var q = Query(tableName);
            // Wraps fone in wildcards for a substring match, so "9988" becomes "%9988%". A null
            // fone concatenates to "%%".
            q.WhereIsLike(m => m.Fone, "%" + fone + "%");
            return q;
        }

        /// <summary>
        /// Ordering by Id descending and limiting to one row yields the image row with the highest
        /// Id for that CadastroId.
        /// </summary>
        public static Query<ArquivoImage> ClienteFotoQuery<TRep>(this TRep repository, string tableName, double clienteId)
            where TRep : IRepository, IClienteRepository
        {
            var model = new ArquivoImage();
            return model.Of(tableName)
            .Select(m => m.Id, m => m.Arquivo, m => m.Nome, m => m.Checksum, m => m.CompressedChecksum, m => m.CadastroId, m => m.DataHoraUltimaAlteracao)
            .WhereAnd(m => m.CadastroId, clienteId)
            .OrderByDesc(m => m.Id)
            .Limit(1);
        }
    }
}
