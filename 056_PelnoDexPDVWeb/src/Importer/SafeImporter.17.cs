using Newtonsoft.Json;
using PelnoDex.Domain.Base;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Core;
using PelnoDex.PDV.Domain.Base;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Cadastros;
using PelnoDex.PDV.Domain.Entities.Cadastros.Terminal;
using PelnoDex.PDV.Domain.Entities.Financeiro;
using PelnoDex.PDV.Domain.Entities.Integrador;
using PelnoDex.PDV.Domain.Entities.MF.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda.EpecNFCe;
using PelnoDex.PDV.Domain.Entities.Recebimento;
using PelnoDex.PDV.Domain.Enum;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Web.Importer.Safe;
using PelnoDex.PDV.Web.LogApp;
using System;
using System.Linq;
using Safe.Business.Domain.Base;
using PelnoDex.PDV.Web.Log;
using PelnoDex.PDV.Web.Oracle;
using Safe.Business.Domain.Enum;
using PelnoDex.PDV.Web.Importer.Safe.VO;
using PelnoDex.PDV.Domain.Entities.Relatorio.TotalizadorReduzido;
using System.Net.Http;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento.Enum;
using Safe.Data.Base;
using Dapper;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento.Parceiros;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento.MercadoPago;
using PelnoDex.PDV.Domain.Entities.Cupom;
using PelnoDex.PDV.Web.Impressoes;
using System.Diagnostics.Eventing.Reader;
using PelnoDex.PDV.Domain.Entities.Operacao;
using static Dapper.SqlMapper;
using PelnoDex.PDV.Business.Parceiros;
using PelnoDex.PDV.Web.Services;
using PelnoDex.PDV.Domain.Entities.FileTransfer;
using PelnoDex.PDV.Domain.Entities.JobReplicador;
using PelnoDex.PDV.Domain.Entities.JobReplicador.Tabelas;
using System.Data.SqlClient;
using PelnoDex.PDV.Domain.Entities.JobReplicador.View;
using PelnoDex.PDV.Web.Util;
using Safe.Business.FileTransfer.FTP;
using PelnoDex.PDV.Domain.Entities.JobReplicador.Tabelas.Tracking;
using System.Transactions;
using PelnoDex.PDV.Web.Sockets;
using PelnoDex.PDV.Web.Messages;
using System.Net.Sockets;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento.NSer;
using PelnoDex.PDV.Domain.Entities.MF;
using Veltatec.Serialization.Csv;
using PelnoDex.PDV.Web.Importer.FTP;
using PelnoDex.PDV.Domain;
using PelnoDex.PDV.Domain.Entities.JobReplicador.Views;
using PelnoDex.PDV.Domain.Entities.Operacao.Atendimento;
using Veltatec.IntegradorEFDCp.Base.Model.Estoque.Movimento;
using PelnoDex.PDV.Web.Importer;
using PelnoDex.PDV.Domain.Entities.Cadastros.Pessoa;
using PelnoDex.PDV.Domain.Entities.Financeiro.Plano;
using PelnoDex.PDV.Business.DLL.Services;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento.EFDCp;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento.Criptografias;
using PelnoDex.PDV.Domain.Entities.Log;
using PelnoDex.PDV.Domain.IntegracaoSafe;
using PelnoDex.PDV.Importer;
using PelnoDex.PDV.Web.PosVenda;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        private sealed partial class OperacaoPagamentoPrazoBusca
        {
            /// <summary>
            /// Finds the single deferred-payment record whose trimmed document number equals
            /// pNumeroDocumento. It returns null when none exists and throws
            /// InvalidOperationException when several do. The comparison is ordinal and
            /// case-sensitive.
            /// </summary>
            internal OperacaoPagamentoPrazoVO ObterPorNumeroDocumento(string pNumeroDocumento)
            {
                // An empty collection returns null before any filtering, with the same meaning as
                // finding no match.
                if (operacaoPagamentoPrazoPdvCollection.Count == 0)
                    return null;

                // Only the stored value is trimmed, so the argument must already be trimmed to
                // match. Records whose NumeroDocumento is null never match, and a null argument
                // matches none of them either.
                var operacoes = operacaoPagamentoPrazoPdvCollection
                    .Where(x => x.NumeroDocumento?.Trim() == pNumeroDocumento)
                    .ToArray();

                // Two or more records with the same document number make the re-invoicing
                // ambiguous, so the settlement is refused rather than picking one. All matches are
                // materialized first so the count covers the whole collection.
                if (operacoes.Length > 1)
                    throw new InvalidOperationException("Baixa de título com refaturamento inválido.");

                // Zero matches returns null, one match returns that record. The caller must treat
                // null as "no deferred-payment record for this document".
                return operacoes.FirstOrDefault();
            }
        }
    }
}
