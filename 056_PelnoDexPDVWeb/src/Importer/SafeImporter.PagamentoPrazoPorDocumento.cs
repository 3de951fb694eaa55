/*
 * Looks up a deferred-payment operation by document number in an in-memory list, returning null
 * when nothing matches and throwing when several entries match.
 */
using Newtonsoft.Json;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model;
using System;
using System.Linq;
using System.Net.Http;
using Dapper;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using System.Diagnostics.Eventing.Reader;
using PelnoDex.PDV.Domain.Entities.Operacao;
using static Dapper.SqlMapper;
using PelnoDex.PDV.Web.Services;
using System.Data.SqlClient;
using System.Transactions;
using System.Net.Sockets;
using PelnoDex.PDV.Domain;
using PelnoDex.PDV.Web.Importer;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
            internal OperacaoPagamentoPrazoVO ObterPorNumeroDocumento(System.Collections.Generic.IList<OperacaoPagamentoPrazoVO> operacaoPagamentoPrazoPdvCollection, string pNumeroDocumento)
            {
                if (operacaoPagamentoPrazoPdvCollection.Count == 0)
                    return null;

                // Only the stored number is trimmed, so " 123 " matches "123" but a padded
                // argument matches nothing; a null NumeroDocumento matches only a null argument.
                var operacoes = operacaoPagamentoPrazoPdvCollection
                    .Where(x => x.NumeroDocumento?.Trim() == pNumeroDocumento)
                    .ToArray();

                // Two or more matches are rejected instead of picking one.
                if (operacoes.Length > 1)
                    throw new InvalidOperationException("Baixa de título com refaturamento inválido.");

                // At most one element remains here, so no match yields null.
                return operacoes.FirstOrDefault();
            }
    }
}
