/*
 * Records Epharma transactions in the PDV database as a request row followed by a response update,
 * reads them back by sale or by host NSU, and stores prescription copy images linked to an
 * approved authorization. GravarEnvioTransacao saves the request fields and returns the entity.
 * GravarRetornoTrasacao must later receive that same object to write the response fields onto it.
 * Each query builds a fresh prototype entity and filters on transaction code ("0100"/"0200"), type
 * ("1"/"2") and response code "00". Most return the newest match by descending Id. Overloads
 * taking an IEntityManager let a caller reuse its own manager and transaction, as
 * GravarCopiasReceitas does; the others open and dispose their own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.PDV.Domain.Contracts;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Epharma;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Resources;

namespace PelnoDex.PDV.Business.Operacoes.Epharma
{
    public static class EpharmaBusiness
    {
        /// <summary>
        ///  Busca as expressoes para procurar uma transacao
        /// </summary>
        /// <returns>The default transacao expressions.</returns>
        public static IEnumerable<Expression<Func<object>>> GetDefaultTransacaoExpressions(EpharmaTransacaoVO epharmaTransacao = null)
        {
            // The lambdas below capture this variable, so a null argument is replaced by a fresh
            // instance and the expressions never point at a null reference.
            epharmaTransacao = epharmaTransacao ?? new EpharmaTransacaoVO();

            // Builds a column set of transaction code, type, response code and host NSU, in the
            // same expression-list form that the query methods accept as their selection.
            return ExpressionList.New(
                () => epharmaTransacao.Transacao,
                () => epharmaTransacao.TipoTransacao,
                () => epharmaTransacao.CodigoResposta,
                () => epharmaTransacao.NSUHost);
        }

        /// <summary>
        ///  Gravar Envio de Transacao da Epharma
        /// </summary>
        public static EpharmaTransacaoVO GravarEnvioTransacao(string nsuPos, string transacao, string tipoTransacao, string codigoFarmacia, string codigoConvenio, string numeroCartao, 
            string xmlEnvio, OperadorVO operador, VendaVO venda = null)
        {            
            // Operacao is built from nsuPos through NewLoaded, and DataHora takes the local clock.
            // operador is dereferenced, so it must not be null. A null venda leaves Venda unset,
            // and such a row never matches the sale-based lookups below, which all filter on
            // Venda.Id.
            var epharmaTransacao = new EpharmaTransacaoVO()
            {
                Operacao = EntityUtils.NewLoaded<OperacaoVO>(nsuPos),
                DataHora = DateTime.Now,
                Transacao = transacao,
                TipoTransacao = tipoTransacao,
                CodigoFarmacia = codigoFarmacia,
                CodigoConvenio = codigoConvenio,
                NumeroCartao = numeroCartao,
                XmlEnvio = xmlEnvio,
                Venda = venda,
                Usuario = operador.DefaultText
            };

            // Only the listed request columns are written here. NSUHost, CodigoResposta, Mensagem
            // and XmlRetorno stay unset until GravarRetornoTrasacao is called with the returned
            // object.
            EntityUtils.SaveSingleOperation(epharmaTransacao,
                () => epharmaTransacao.Operacao,
                () => epharmaTransacao.DataHora,
                () => epharmaTransacao.Transacao,
                () => epharmaTransacao.TipoTransacao,
                () => epharmaTransacao.CodigoFarmacia,
                () => epharmaTransacao.CodigoConvenio,
                () => epharmaTransacao.NumeroCartao,                    
                () => epharmaTransacao.XmlEnvio,
                () => epharmaTransacao.Venda,
                () => epharmaTransacao.Usuario);

            return epharmaTransacao;            
        }        

        /// <summary>
        ///  Gravar Retorno de Transacao da Epharma
        /// </summary>
        public static void GravarRetornoTrasacao(EpharmaTransacaoVO epharmaTransacao, string nsuHost, string codigoResposta, string mensagem, string xmlRetorno)
        {
            // The in-memory object is updated first so the caller's instance matches what is
            // persisted.
            epharmaTransacao.NSUHost = nsuHost;
            epharmaTransacao.CodigoResposta = codigoResposta;
            epharmaTransacao.Mensagem = mensagem;
            epharmaTransacao.XmlRetorno = xmlRetorno;

            // Persists only the four response columns and leaves the request columns saved earlier
            // untouched, so it expects the instance produced by GravarEnvioTransacao.
            EntityUtils.SaveSingleOperation(epharmaTransacao,
                () => epharmaTransacao.NSUHost,
                () => epharmaTransacao.CodigoResposta,
                () => epharmaTransacao.Mensagem,
                () => epharmaTransacao.XmlRetorno);        
        }

        /// <summary>
        ///  Buscar a ultima transacao de uma venda
        /// </summary>
        public static EpharmaTransacaoVO GetUltimaTransacaoByVenda(VendaVO venda, IEnumerable<Expression<Func<object>>> expressions = null)
        {            
            // Opens a dedicated entity manager that is disposed when the lookup returns.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var epharmaTransacao = new EpharmaTransacaoVO();
                // By default the whole entity is selected plus the ids of its Operacao and Venda
                // references, so both references come back carrying their ids.
                expressions = expressions ?? ExpressionList.New(
                    () => epharmaTransacao,
                    () => epharmaTransacao.Operacao.Id,
                    () => epharmaTransacao.Venda.Id);

                // Only rows of this sale that already have a response code qualify, which skips
                // requests still awaiting a reply. Rows are sorted newest first and limited to
                // one. Example: Id 10 with "00" and Id 11 with no response gives Id 10.
                QueryCommand qc = QueryCommand.Of(em, epharmaTransacao)
                                              .Select(expressions)
                                              .Where(DetachedCriteria.New(
                                                    () => epharmaTransacao.Venda.Id == venda.Id,
                                                    () => epharmaTransacao.CodigoResposta != null
                                              ))
                                              .OrderBy(new OrderBy[]
                                              {
                                                OrderByDesc.New(() => epharmaTransacao.Id)
                                              })
                                              .Max(1);              

                // Yields null when no row matches.
                return qc.ToArray<EpharmaTransacaoVO>().FirstOrDefault();
            }
        }

        /// <summary>
        ///  Buscar a ultima transacao de um NSU Host
        /// </summary>
        public static EpharmaTransacaoVO GetUltimaTransacaoByNSUHost(string nsuHost, IEnumerable<Expression<Func<object>>> expressions = null)
        {

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var epharmaTransacao = new EpharmaTransacaoVO();
                expressions = expressions ?? ExpressionList.New(
                    () => epharmaTransacao,
                    () => epharmaTransacao.Operacao.Id,
                    () => epharmaTransacao.Venda.Id);

                // Requires a linked sale and an exact host NSU, with no filter on transaction
                // code, type or response, so the newest row of any kind for that NSU wins.
                QueryCommand qc = QueryCommand.Of(em, epharmaTransacao)
                                              .Select(expressions)
                                              .Where(DetachedCriteria.New(
                                                    () => epharmaTransacao.Venda.Id != null,
                                                    () => epharmaTransacao.NSUHost == nsuHost
                                              ))
                                              .OrderBy(new OrderBy[]
                                              {
                                                OrderByDesc.New(() => epharmaTransacao.Id)
                                              })
                                              .Max(1);                
            
                return qc.ToArray<EpharmaTransacaoVO>().FirstOrDefault();                
            }            
        }

        /// <summary>
        ///  Buscar a ultima transacao de autorização aprovada de uma venda 
        /// </summary>
        public static EpharmaTransacaoVO GetTransacaoAutorizacaoByVenda(VendaVO venda, IEnumerable<Expression<Func<object>>> expressions = null)
        {            
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var epharmaTransacao = new EpharmaTransacaoVO();
                expressions = expressions ?? ExpressionList.New(
                    () => epharmaTransacao,
                    () => epharmaTransacao.Operacao.Id,
                    () => epharmaTransacao.Venda.Id);

                // An approved authorization means code "0100", type "1", response "00" and a host
                // NSU present; the newest such row of the sale is returned.
                QueryCommand qc = QueryCommand.Of(em, epharmaTransacao)
                                              .Select(expressions)
                                              .Where(DetachedCriteria.New(
                                                    () => epharmaTransacao.Venda.Id == venda.Id,
                                                    () => epharmaTransacao.NSUHost != null,
                                                    () => epharmaTransacao.Transacao == "0100",
                                                    () => epharmaTransacao.TipoTransacao == "1",
                                                    () => epharmaTransacao.CodigoResposta == "00"
                                              ))
                                              .OrderBy(new OrderBy[]
                                              {
                                                OrderByDesc.New(() => epharmaTransacao.Id)
                                              })
                                              .Max(1);

                return qc.ToArray<EpharmaTransacaoVO>().FirstOrDefault();
            }            
        }

        /// <summary>
        ///  Buscar a transação de venda de uma venda 
        /// </summary>
        public static EpharmaTransacaoVO GetTransacaoVendaByVenda(VendaVO venda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // With a null sale the lifted expression is null, and null != true holds, so both a
            // null sale and a sale without Id return null before any manager is opened.
            if (venda?.Id.HasValue != true)
                return null;

            // Delegates to the overload below and disposes the manager afterwards.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                return GetTransacaoVendaByVenda(em, venda, expressions);
        }

        /// <summary>
        /// Overload for callers that already hold a manager, for example inside a transaction; it
        /// repeats the guard because it can be called directly.
        /// </summary>
        public static EpharmaTransacaoVO GetTransacaoVendaByVenda(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (venda?.Id.HasValue != true)
                return null;

            var epharmaTransacao = new EpharmaTransacaoVO();
            expressions = expressions ?? ExpressionList.New(
                () => epharmaTransacao,
                () => epharmaTransacao.Operacao.Id,
                () => epharmaTransacao.Venda.Id);

            // Looks for code "0200", type "1", response "00". Unlike the authorization lookup, it
            // does not require NSUHost to be filled.
            QueryCommand qc = QueryCommand.Of(em, epharmaTransacao)
                                            .Select(expressions)
                                            .Where(DetachedCriteria.New(
                                                () => epharmaTransacao.Venda.Id == venda.Id,
                                                () => epharmaTransacao.Transacao == "0200",
                                                () => epharmaTransacao.TipoTransacao == "1",
                                                () => epharmaTransacao.CodigoResposta == "00"
                                            ))
                                            .OrderBy(new OrderBy[]
                                            {
                                                OrderByDesc.New(() => epharmaTransacao.Id)
                                            })
                                            .Max(1);

            return qc.ToArray<EpharmaTransacaoVO>().FirstOrDefault();
        }

        /// <summary>
        ///  Busca se tem alguma transacao de Cancelamento Autorizacao
        /// </summary>
        public static bool HasTransacaoCancelamentoAutorizacao(EpharmaTransacaoVO epharmaTransacao)
        {
            // Opens its own manager, so this check does not run inside any caller's transaction.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var pvo = new EpharmaTransacaoVO();

                // Only Id is selected because the caller needs existence, not data. The filter
                // takes the sale and host NSU from the given transaction and looks for code "0100"
                // with type "2" and response "00", where the authorization lookups use type "1".
                QueryCommand qc = QueryCommand.Of(em, pvo)
                                              .Select(ExpressionList.New(
                                                () => pvo.Id)
                                              )
                                              .Where(DetachedCriteria.New(
                                                    () => pvo.Venda.Id == epharmaTransacao.Venda.Id,
                                                    () => pvo.NSUHost == epharmaTransacao.NSUHost,
                                                    () => pvo.Transacao == "0100",
                                                    () => pvo.TipoTransacao == "2",
                                                    () => pvo.CodigoResposta == "00"
                                              ))
                                              .OrderBy(new OrderBy[]
                                              {
                                                OrderByDesc.New(() => pvo.Id)
                                              })
                                              .Max(1);

                // Returns true if at least one row matches; the ordering and the one-row limit do
                // not change the answer.
                return em.Any(qc);
            }            
        }

        /// <summary>
        ///  Busca a transacao de Autorizaca pelo NSUHost
        /// </summary>
        public static EpharmaTransacaoVO GetTransacaoAutorizacaoByNSUHost(IEntityManager em, string nsuHost, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // Uses the caller's manager, so the read sees rows written earlier in the same
            // transaction.
            var epharmaTransacao = new EpharmaTransacaoVO();
            expressions = expressions ?? ExpressionList.New(
                () => epharmaTransacao,
                () => epharmaTransacao.Operacao.Id,
                () => epharmaTransacao.Venda.Id);

            // Venda.Id != null excludes rows not tied to a sale. The remaining criteria match the
            // approved-authorization definition, and the newest row for the NSU is returned.
            QueryCommand qc = QueryCommand.Of(em, epharmaTransacao)
                                            .Select(expressions)
                                            .Where(DetachedCriteria.New(
                                                () => epharmaTransacao.Venda.Id != null,
                                                () => epharmaTransacao.NSUHost == nsuHost,
                                                () => epharmaTransacao.Transacao == "0100",
                                                () => epharmaTransacao.TipoTransacao == "1",
                                                () => epharmaTransacao.CodigoResposta == "00"
                                            ))
                                            .OrderBy(new OrderBy[]
                                            {
                                                OrderByDesc.New(() => epharmaTransacao.Id)
                                            })
                                            .Max(1);                

            return qc.ToArray<EpharmaTransacaoVO>().FirstOrDefault();            
        }

        /// <summary>
        ///  Busca a transacao de Autorizaca pelo NSUHost
        /// </summary>
        public static EpharmaTransacaoVO GetTransacaoAutorizacaoByNSUHost(string nsuHost, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // Convenience overload that opens and disposes its own manager.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                return GetTransacaoAutorizacaoByNSUHost(em, nsuHost, expressions);
        }

        /// <summary>
        /// The approved authorization ("0100") and sale ("0200") transactions of a sale that
        /// reached the host, newest first.
        /// </summary>
        public static IList<EpharmaTransacaoVO> GetTransacaoAutorizacaoEVendaByVendaCollection(VendaVO venda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // A missing sale or sale Id returns an empty array without touching the database.
            if (venda?.Id == null)
                return new EpharmaTransacaoVO[0];

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var epharmaTransacao = new EpharmaTransacaoVO();
                // The disjunction ORs the two codes and is then ANDed with the other criteria:
                // sale AND NSUHost present AND response "00" AND (code "0100" OR code "0200").
                // Type is not filtered, so both types are returned.
                var transacoes = new Disjunction();
                transacoes.Add(() => epharmaTransacao.Transacao == "0100");
                transacoes.Add(() => epharmaTransacao.Transacao == "0200");

                // Id is always selected first and concatenated with the caller's columns, or with
                // the whole entity by default. Example: passing only NSUHost selects Id then
                // NSUHost. There is no row limit, so every match comes back.
                QueryCommand qc = QueryCommand.Of(em, epharmaTransacao)
                    .Select(ExpressionList.New(() => epharmaTransacao.Id).Concat(expressions ?? ExpressionList.New(() => epharmaTransacao)))
                    .Where(DetachedCriteria.New(
                        () => epharmaTransacao.Venda.Id == venda.Id,
                        () => epharmaTransacao.NSUHost != null,
                        () => epharmaTransacao.CodigoResposta == "00").Add(transacoes))
                    .OrderBy(new OrderBy[] { OrderByDesc.New(() => epharmaTransacao.Id) });

                return qc.ToArray<EpharmaTransacaoVO>();
            }
        }

        /// <summary>
        ///  Retorna a lista de todas as tranascoes de uma venda
        /// </summary>
        public static IList<EpharmaTransacaoVO> GetlAllTransacao(IEntityManager em, VendaVO venda)
        {            
            // Unlike the other sale lookups, this one has no null check on venda. It selects just
            // host NSU, code and type for every row of the sale that has a host NSU, newest first,
            // using the caller's manager.
            var epharmaTransacao = new EpharmaTransacaoVO();

            QueryCommand qc = QueryCommand.Of(em, epharmaTransacao)
                   .Select(ExpressionList.New(
                     () => epharmaTransacao.NSUHost,
                     () => epharmaTransacao.Transacao,
                     () => epharmaTransacao.TipoTransacao)
                   )
                   .Where(DetachedCriteria.New(
                     () => epharmaTransacao.Venda.Id == venda.Id,
                     () => epharmaTransacao.NSUHost != null
                         ))
                       .OrderBy(new OrderBy[]
                        {
                                OrderByDesc.New(() =>epharmaTransacao.Id)
                        });            

            return qc.ToArray<EpharmaTransacaoVO>();
        }

        /// <summary>
        ///  Gravar copias das receitas de uma transação do Epharma 
        /// </summary>
        public static void GravarCopiasReceitas(string nsuHost, IList<string> copiasReceitas)
        {            
            // The delete and all inserts run in one transaction; any exception rolls everything
            // back and is rethrown to the caller.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var epharmaTransacao = new EpharmaTransacaoVO();
                    // The fresh instance only anchors the selected columns and is then replaced by
                    // the query result. Only NSUHost, Venda.Id and DataHora are loaded, which is
                    // all the naming and linking below needs. The caller's manager is passed so
                    // the read is part of this transaction.
                    epharmaTransacao = GetTransacaoAutorizacaoByNSUHost(em, nsuHost,
                        ExpressionList.New(
                        () => epharmaTransacao.NSUHost,
                        () => epharmaTransacao.Venda.Id,
                        () => epharmaTransacao.DataHora
                      ));

                    // Without an approved authorization for that host NSU nothing is written; the
                    // throw reaches the catch, rolls back and propagates.
                    if (epharmaTransacao == null)
                        throw new Exception($"NSU Host '{nsuHost}' inválido.");

                    //Excluir copias anteriores da transacao caso tenha
                    var epharmaCopiaReceita = new EpharmaCopiaReceitaVO();
                    // The delete is scoped to both the sale and the host NSU, so repeating the
                    // call replaces the stored set instead of appending to it.
                    em.Delete(epharmaCopiaReceita, DetachedCriteria.New(
                        () => epharmaCopiaReceita.Venda.Id == epharmaTransacao.Venda.Id,
                        () => epharmaCopiaReceita.NSUHost == epharmaTransacao.NSUHost
                    ));

                    // The counter is 1-based. The first file is named without a sequence number,
                    // and later files carry it. Example: with host NSU 555, date D as yyyyMMdd and
                    // files a.jpg and b.png, the names are 555_D-a.jpg and 555_2_D-a.png.
                    int sequencial = 1;
                    foreach (var copiaReceita in copiasReceitas)
                    {
                        // Extension includes the leading dot and is empty when the path has none.
                        var fileInfo = new System.IO.FileInfo(copiaReceita);
                        string nomeCopiaReceita;

                        if (sequencial == 1)
                            nomeCopiaReceita = epharmaTransacao.NSUHost + "_" + FormaterUtils.FormatDate(epharmaTransacao.DataHora.Date, "yyyyMMdd") + "-a" + fileInfo.Extension;
                        else                            
                            nomeCopiaReceita = $"{epharmaTransacao.NSUHost}_{sequencial}_{FormaterUtils.FormatDate(epharmaTransacao.DataHora.Date, "yyyyMMdd")}-a{fileInfo.Extension}";

                        // Reads the whole file into memory. A missing or unreadable path throws,
                        // which also undoes the delete above.
                        byte[] imagem = File.ReadAllBytes(fileInfo.FullName);

                        // A new object is created for each file so every save produces a separate
                        // record rather than reusing the prototype used by the delete.
                        epharmaCopiaReceita = new EpharmaCopiaReceitaVO();
                        epharmaCopiaReceita.NSUHost = epharmaTransacao.NSUHost;
                        epharmaCopiaReceita.Venda = epharmaTransacao.Venda;
                        epharmaCopiaReceita.Nome = nomeCopiaReceita;
                        epharmaCopiaReceita.Imagem = imagem;

                        em.Save(epharmaCopiaReceita);
                        sequencial++;
                    }

                    // Commits only after every file has been read and saved.
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }                
            }            
        }

        /// <summary>
        ///  Retorna as copias das receitas de uma transacao
        /// </summary>
        public static IList<EpharmaCopiaReceitaVO> GetCopiasReceitas(EpharmaTransacaoVO epharmaTransacao, 
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
           // Opens and disposes its own manager for the read.
           using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
           {
                var epharmaCopiaReceita = new EpharmaCopiaReceitaVO();

                // The default columns include Imagem, so every stored image's bytes are loaded.
                // Passing a narrower list avoids that.
                expressions = expressions ?? ExpressionList.New(
                    () => epharmaCopiaReceita.Venda.Id,
                    () => epharmaCopiaReceita.NSUHost,
                    () => epharmaCopiaReceita.Nome,
                    () => epharmaCopiaReceita.Imagem);

                // Filters on the same host NSU and sale pair that GravarCopiasReceitas uses when
                // deleting and saving, so it returns the set that method last stored.
                return em.GetAllArray<EpharmaCopiaReceitaVO>(epharmaCopiaReceita, expressions, DetachedCriteria.New(
                                () => epharmaCopiaReceita.NSUHost == epharmaTransacao.NSUHost,
                                () => epharmaCopiaReceita.Venda.Id == epharmaTransacao.Venda.Id
                                ));
           } 
        }        

        /// <summary>
        ///  Exclui uma transacao Epharma
        /// </summary>
        public static void ExcluirTransacao(EpharmaTransacaoVO epharmaTransacao)
        {
            // Deletes the given entity through EntityUtils in a single operation; it takes no
            // entity manager, so it runs outside any caller's transaction.
            EntityUtils.DeleteSingleOperation(epharmaTransacao);
        }        
    }
}
