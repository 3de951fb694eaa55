/*
 * Connects the PDV web layer to the business and data layers: Pix bank account lookup, NFC-e
 * series conflict checks, system and module release checks, image checksums and bytes, remote
 * supervisor authorization requests, and product favorites. Methods that open their own entity
 * manager dispose it with `using`, and those that write wrap the work in a transaction that is
 * rolled back and rethrown on any exception. The release check builds on `IsLiberado` and the
 * `ContratoHelper`/`LiberacaoPdvHelper` calls in a fixed order. Remote supervisor authorization is
 * a two-step exchange: `GerarSolicitacaoLiberacaoRemotaSupervisor` returns a request id that
 * `ChecarSolicitacaoLiberacaoRemotaSupervisor` is then polled with.
 */
using Dapper;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.NFe.Util;
using log4net;
using PelnoDex.Business;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Enums.Operacao.Liberacao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Utils;
using PelnoDex.Core.Schema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.PDV;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.PDV.Web.Utils;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Model.Enums;
using PelnoDex.PDV.Shared.Helpers;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.Extensions;
using PelnoDex.PDV.Web.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Transactions;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using PelnoDex.Business.Operacoes.Calsalio;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.Business.Enums.Operacao;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using Unity;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using System.ServiceModel;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.Business.Enums.Operacao.Liberacao;
using System.Data;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Resolves the Pix bank account in two steps: the account with the given id, if one is
        /// given and belongs to the company, otherwise the company's first account that has a Pix
        /// key. For example, `id` null or 0 skips the lookup by id, and `id` 7 from another company
        /// finds nothing and also falls through to the fallback. Only `ChavePix` is requested in
        /// both queries.
        /// </summary>
        public static FinanceiroContaBancariaVO GetContaBancariaPix(IEntityManager em, double empresaId, double? id)
        {
            FinanceiroContaBancariaVO contaBancaria = null;
            var contaBancariaVO = new FinanceiroContaBancariaVO();

            if (id != null && id > 0)
            {
                contaBancaria = GetContaBancariaPixById(em, empresaId, (double)id, ExpressionList.New(() => contaBancariaVO.ChavePix));
            }

            // Reached both when no id was given and when the lookup by id found nothing, so a
            // stale or foreign id still yields an account if the company has one with a key.
            if (contaBancaria == null)
            {
                // Filters out both null and empty keys, orders by Id and limits the result to one
                // row, so the account with the lowest Id wins when several have keys.
                contaBancaria = QueryCommand.Of(em, contaBancariaVO)
                .Select(ExpressionList.New(() => contaBancariaVO.ChavePix))
                .Where(DetachedCriteria.New(() => contaBancariaVO.Empresa.Id == empresaId, () => contaBancariaVO.ChavePix != null, () => contaBancariaVO.ChavePix != string.Empty))
                .OrderBy(OrderBy.New(() => contaBancariaVO.Id))
                .Max(1)
                .ToArray<FinanceiroContaBancariaVO>()
                .FirstOrDefault();
            }

            return contaBancaria;
        }
        /// <summary>
        /// Filters by company as well as by id, so an id that exists under another company gives no
        /// match. `expressions` limits which columns are loaded; the Pix lookup above passes only
        /// `ChavePix`.
        /// </summary>
        public static FinanceiroContaBancariaVO GetContaBancariaPixById(IEntityManager em, double empresaId, double id, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var contaBancaria = new FinanceiroContaBancariaVO();
            return em.GetEntityByCriteria(contaBancaria, expressions, DetachedCriteria.New(() => contaBancaria.Empresa.Id == empresaId, () => contaBancaria.Id == id));
        }
        /// <summary>
        /// Any exception from the automatic entry is caught and logged as a warning with the
        /// register id and the exception message, so it is never passed on to the code that opens
        /// the register.
        /// </summary>
        public static void InserirRalbetoAutomaticoAberturaRegistradora(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, RegistradoraAberturaVO registradoraAbertura)
        {
            try
            {
                RalbetoBusiness.InserirRalbetoAutomaticoAberturaRegistradora(em, empresa, usuario, registradoraAbertura);
            }
            catch (Exception ex)
            {
                LoggerUtils.LogWarn(GetLogger(), string.Format("Falha ao Inserir RALBETO Abertura da Registradora {0}:{1}{2}", registradoraAbertura.Registradora.Id, NewLine(1), ex.Message));
            }
        }
        /// <summary>
        /// Reads the company preference with `false` passed as its second argument.
        /// </summary>
        public static bool IsPedirLocalizacaoAoAbrirComanda(double empresaId)
        {
            var empresa = NewEmpresaLoaded(empresaId);
            return PreferenciaEmpresaComandaBusiness.IsPedirLocalizacaoAoAbrirComanda(empresa, false);
        }
        /// <summary>
        /// Throws if another PDV configuration of the same company already stores this NFC-e series
        /// in its parameters JSON. Series that are not integers or are below 1 are ignored without
        /// error.
        /// </summary>
        public static void ChecarSeSerieNfceEstaEmUso(IEntityManager em, int empresaId, string serie, PdvVO pdv)
        {
            if (!int.TryParse(serie, out var valorNumerico) || valorNumerico < 1)
            {
                return;
            }

            // Matching is textual: for series "2" the fragment is `"NfceSerie":"2"`, searched
            // anywhere in `ParametrosJson` with LIKE. It only matches JSON written without spaces
            // around the colon and with the value quoted exactly as passed.
            var parametrosJsonNFCeSerie = string.Concat("\"NfceSerie\":\"", serie, "\"");
            var pdvVO = new PdvVO();
            var pdvs = em.GetAllList(pdvVO,
                                     ExpressionList.New(() => pdvVO.Id,
                                                        () => pdvVO.Descricao),
                                     DetachedCriteria.New(() => pdvVO.Empresa.Id == empresaId,
                                                          () => pdvVO.ParametrosJson.IsLike(parametrosJsonNFCeSerie, MatchMode.Anywhere)));
            // Removes the PDV being edited from the results, so saving a configuration with its
            // own current series is not reported as a conflict. A new PDV without an Id is
            // compared with all of them.
            if (pdv?.Id != null)
            {
                pdvs = pdvs.Where(x => x.Id != pdv.Id).ToList();
            }

            var primeiroPdv = pdvs.FirstOrDefault();
            if (primeiroPdv != null)
            {
                // Only the first conflicting configuration is named in the message, even when
                // several use the series.
                throw new InvalidOperationException($"Configuração '{primeiroPdv.Id}' ({primeiroPdv.Descricao}) está usando a Série '{serie}' da NFC-e no Sistema Gestor.");
            }
        }

        /// <summary>
        /// Casts the view to `EmpresaVO` so the contract business check can use it.
        /// </summary>
        public static LiberacaoResult IsLiberado(IEntityManager em, EmpresaVW empresa, Contrato contrato)
        {
            return ContratoCalsalioBusiness.IsLiberado(em, (EmpresaVO)empresa, contrato);
        }

        /// <summary>
        /// Checks release with an empty module name.
        /// </summary>
        public static LiberacaoSistemaDtoResponse ChecarLiberacao(int empresaId, bool isChecarCadastro = false)
        {
            return ChecarLiberacao(empresaId, string.Empty, isChecarCadastro);
        }

        /// <summary>
        /// Opens an entity manager for the check and disposes it when the check returns.
        /// </summary>
        public static LiberacaoSistemaDtoResponse ChecarLiberacao(int empresaId, string modulo, bool isChecarCadastro = false)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return ChecarLiberacao(em, empresaId, modulo, isChecarCadastro);
            }
        }

        /// <summary>
        /// Decides whether the company may use the system. The steps run in this order: a company
        /// whose CNPJ `ContratoHelper.IsCalsalio` accepts is released at once, without parsing the
        /// contract. Otherwise the contract is deserialized and validated against the CNPJ, and the
        /// module is checked. Then `IsLiberado` gives the contract result. A released contract may
        /// still be blocked by the registration check when `isChecarCadastro` is true. A contract
        /// that is not released may still be released by the registration and financial check.
        /// </summary>
        public static LiberacaoSistemaDtoResponse ChecarLiberacao(IEntityManager em, int empresaId, string modulo, bool isChecarCadastro = false)
        {
            var empresa = new EmpresaVW();
            // Loads only the Id, CNPJ and raw contract. The raw contract string is also passed
            // along in every response.
            empresa = GetEmpresa(em, empresaId, ExpressionList.New(() => empresa.Id,
                                                                   () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                                                   () => empresa.Contrato));
            var cnpj = ((EmpresaVO)empresa).PessoaJuridica.Pessoa.CpfCnpj;

            if (ContratoHelper.IsCalsalio(cnpj))
            {
                return LiberacaoSistemaDtoResponse.Liberado(((EmpresaVO)empresa).Contrato);
            }

            var contrato = ContratoHelper.Deserialize(((EmpresaVO)empresa).Contrato);

            // An invalid contract ends the check here, before the module and business checks run.
            var (valido, mensagem) = ContratoHelper.ValidarContrato(cnpj, contrato);
            if (!valido)
            {
                return LiberacaoSistemaDtoResponse.NaoLiberado(mensagem, ((EmpresaVO)empresa).Contrato);
            }

            // Its return value is not used, so this step only has an effect through what
            // `ValidarModulo` itself does.
            ContratoHelper.ValidarModulo(contrato, modulo);

            var contratoLiberacao = IsLiberado(em, empresa, contrato);
            // The registration check runs only when the contract is already released; a blocked
            // registration then overrides that release.
            if (contratoLiberacao.IsLiberado && isChecarCadastro)
            {
                var liberacaoChecarCadastro = LiberacaoPdvHelper.ChecarCadastro(cnpj, ((EmpresaVO)empresa).Contrato);
                if (!liberacaoChecarCadastro.IsLiberado)
                {
                    return liberacaoChecarCadastro;
                }
            }

            // When the contract is not released, the registration and financial check gets the
            // last word.
            if (!contratoLiberacao.IsLiberado)
            {
                //verifica se cliente esta bloqueado no cadastro do app ou se seu financeiro esta atrasado
                var cadastroBloqueado = LiberacaoPdvHelper.ChecarCadastroEFinanceiro(cnpj, ((EmpresaVO)empresa).Contrato);
                if (cadastroBloqueado.IsLiberado)
                {
                    return cadastroBloqueado;
                }

                // The contract message comes first and the registration/financial message second
                // in the combined text.
                if (!cadastroBloqueado.IsLiberado)
                {
                    cadastroBloqueado.Mensagem = LiberacaoPdvHelper.ConcatMensagemNaoLiberado(contratoLiberacao.Mensagem, cadastroBloqueado.Mensagem);
                }

                return cadastroBloqueado;
            }

            return LiberacaoSistemaDtoResponse.Liberado(((EmpresaVO)empresa).Contrato);
        }

        /// <summary>
        /// Lighter than `ChecarLiberacao`: it checks the contract's module list against the CNPJ
        /// only and discards the message returned with the result.
        /// </summary>
        public static bool IsModuloLiberado(int empresaId, string modulo)
        {
            var empresa = new EmpresaVW();
            empresa = GetEmpresa(empresaId, ExpressionList.New(() => empresa.Id,
                                                               () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                                               () => empresa.Contrato));
            var (isLiberado, _) = ContratoHelper.IsModuloLiberado(((EmpresaVO)empresa).PessoaJuridica.Pessoa.CpfCnpj, ((EmpresaVO)empresa).Contrato, modulo);
            return isLiberado;
        }

        /// <summary>
        /// Returns null for a null image. If both the plain and the compressed checksum are already
        /// stored, it returns the plain one without touching the database. Otherwise the file
        /// content is attached to an `ArquivoUploadVO` with the image's Id and passed to
        /// `ChecksumUtils.CorrigirChecksum` inside a transaction. That call's result is returned
        /// after commit, or the transaction is rolled back and the exception rethrown.
        /// </summary>
        public static string GetChecksum(ArquivoImage arquivoImagem)
        {
            if (arquivoImagem == null)
            {
                return null;
            }
            else if (!string.IsNullOrEmpty(arquivoImagem.Checksum) && !string.IsNullOrEmpty(arquivoImagem.CompressedChecksum))
            {
                return arquivoImagem.Checksum;
            }

            var checksum = string.Empty;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var arquivoVO = EntityUtils.NewLoaded<ArquivoUploadVO>(arquivoImagem.Id);
                    arquivoVO.Arquivo = arquivoImagem.Arquivo;
                    checksum = ChecksumUtils.CorrigirChecksum(em, arquivoVO);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return checksum;
        }

        /// <summary>
        /// Returns an empty array rather than null when no file path is found for the record, so
        /// callers can test the length. Otherwise the whole file is read into memory and returned
        /// compressed with `CompressUtils.Zip`, not as raw image bytes.
        /// </summary>
        public static byte[] GetImagem(Uri requestUri, double cadastroId, PelnoDex.Business.Enums.ImageConfigEnum imageConfigEnum)
        {
            var caminhoDoArquivo = ImagemUtils.GetImagemItem(requestUri, cadastroId, imageConfigEnum, true);
            if (string.IsNullOrEmpty(caminhoDoArquivo))
            {
                return new byte[0];
            }

            byte[] imagemBytes;

            using (var fs = new FileStream(caminhoDoArquivo, FileMode.Open, FileAccess.Read))
            {
                imagemBytes = new byte[fs.Length];
                fs.Read(imagemBytes, 0, imagemBytes.Length);
            }

            var imagemBytesComCompressao = CompressUtils.Zip(imagemBytes);
            return imagemBytesComCompressao;
        }

        /// <summary>
        /// Creates a remote supervisor authorization request and returns its id, which the PDV then
        /// polls with `ChecarSolicitacaoLiberacaoRemotaSupervisor`. The credential, the operator,
        /// the reason, the value and the note all come from the DTO.
        /// </summary>
        public static double GerarSolicitacaoLiberacaoRemotaSupervisor(int empresaId, LiberacaoRemotaSupervisorDtoRequest solicitacaoDto)
        {
            double id;
            // The integer from the DTO is cast directly to the enum, so any value outside the
            // cases below reaches the `default` branch.
            var supervisorCredencialEnum = (SupervisorCredencialEnum)solicitacaoDto.SupervisorCredencialId;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var empresa = NewEmpresaLoaded(empresaId);
                    var operador = NewUsuarioLoaded(solicitacaoDto.OperadorId);
                    var operacaoLiberacao = GetNewSupervisorOperacaoLiberacao(em, empresa, operador, solicitacaoDto.Motivo);

                    SupervisorTipoOperacaoLiberacao operacaoLiberacaoSalvo;
                    // Translates the PDV credential into the stored operation type. For example,
                    // `LiberarPassarProduto` is saved as `RegistrarCapturarCodigoProduto`, and any
                    // credential not listed is saved as `Outro`.
                    switch (supervisorCredencialEnum)
                    {
                        case SupervisorCredencialEnum.Cancelamento:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.Cancelamento;
                            break;
                        case SupervisorCredencialEnum.LiberarPassarProduto:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.RegistrarCapturarCodigoProduto;
                            break;
                        case SupervisorCredencialEnum.LiberarAlterarPreco:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.AlterarPreco;
                            break;
                        case SupervisorCredencialEnum.DescontoPorItem:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.PermitirInformarDescontoNoItem;
                            break;
                        case SupervisorCredencialEnum.SupervisorAliquotaItem:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.AlterarAliquotaItem;
                            break;
                        case SupervisorCredencialEnum.SubstituirProduto:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.SubstituirProduto;
                            break;
                        case SupervisorCredencialEnum.CancelarPagamentoNFCe:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.CancelarPagamentoNFCe;
                            break;
                        case SupervisorCredencialEnum.CancelarItemTodosOsItens:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.CancelarItensTodosOsItens;
                            break;
                        default:
                            operacaoLiberacaoSalvo = SupervisorTipoOperacaoLiberacao.Outro;
                            break;
                    }

                    // When the DTO carries no value, the method's own name is stored as the custom
                    // parameter value.
                    var valueParametrosPersonalizados = solicitacaoDto.Value ?? nameof(GerarSolicitacaoLiberacaoRemotaSupervisor);
                    GerarSupervisorOperacaoLiberacaoItem(em, operacaoLiberacao, operacaoLiberacaoSalvo, valueParametrosPersonalizados, solicitacaoDto.Observacao);

                    // The id is read inside the transaction; if the commit fails the exception
                    // propagates and no id is returned.
                    id = (double)operacaoLiberacao.Id;
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return id;
        }

        /// <summary>
        /// Gives the state of a remote authorization request. It starts as pending. A request not
        /// found for this company is reported as denied. An answered request with a responding user
        /// becomes approved or denied according to `Liberada`, with that supervisor's id and name.
        /// An answered request without a responding user stays pending.
        /// </summary>
        public static LiberacaoRemotaSupervisorDtoResponse ChecarSolicitacaoLiberacaoRemotaSupervisor(int empresaId, double solicitacaoLiberacaoRemotaId)
        {
            var retorno = new LiberacaoRemotaSupervisorDtoResponse { Situacao = LiberacaoRemotaSupervisorSituacaoEnum.Pendente };
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var supervisorOperacaoLiberacao = GetSupervisorOperacaoLiberacao(em, empresaId, solicitacaoLiberacaoRemotaId);
                if (supervisorOperacaoLiberacao == null)
                {
                    retorno.Situacao = LiberacaoRemotaSupervisorSituacaoEnum.Negada;
                    return retorno;
                }

                if (supervisorOperacaoLiberacao.Respondida)
                {
                    if (supervisorOperacaoLiberacao.UsuarioResposta != null)
                    {
                        var situacao = supervisorOperacaoLiberacao.Liberada ? LiberacaoRemotaSupervisorSituacaoEnum.Aprovada : LiberacaoRemotaSupervisorSituacaoEnum.Negada;
                        retorno.Situacao = situacao;
                        retorno.SupervisorId = supervisorOperacaoLiberacao.UsuarioResposta.Id;
                        retorno.SupervisorNome = supervisorOperacaoLiberacao.UsuarioResposta.Nome;
                    }
                }
            }
            return retorno;
        }

        /// <summary>
        /// Adds or removes a product package from the company's favorites. Removal deletes by
        /// company and package. Adding first looks for an existing record and reuses it when found,
        /// so favoriting twice saves the same record again instead of creating a duplicate pair.
        /// </summary>
        public static void FavoritarProdutoEmbalagem(double empresaId, double produtoEmbalagemId, bool isFavorito)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var empresa = NewEmpresaLoaded(empresaId);
                    var produtoEmbalagem = NewProdutoEmbalagemLoaded(produtoEmbalagemId);

                    var produtoEmbalagemFavorito = new ProdutoEmbalagemFavoritoVO();

                    var criteriaProdutoEmbalagemFavorito = DetachedCriteria.New(() => produtoEmbalagemFavorito.Empresa.Id == empresa.Id,
                                                                                () => produtoEmbalagemFavorito.ProdutoEmbalagem.Id == produtoEmbalagem.Id);

                    if (!isFavorito)
                    {
                        em.Delete(produtoEmbalagemFavorito, criteriaProdutoEmbalagemFavorito);
                    }
                    else
                    {
                        produtoEmbalagemFavorito = em.GetEntityByCriteria(produtoEmbalagemFavorito,
                                                                          ExpressionList.New(() => produtoEmbalagemFavorito.ProdutoEmbalagem.Id),
                                                                          criteriaProdutoEmbalagemFavorito);

                        // When no favorite exists yet a new entity is created, and both references
                        // are set in either case before saving.
                        produtoEmbalagemFavorito = produtoEmbalagemFavorito ?? new ProdutoEmbalagemFavoritoVO();
                        produtoEmbalagemFavorito.Empresa = empresa;
                        produtoEmbalagemFavorito.ProdutoEmbalagem = produtoEmbalagem;

                        em.Save(produtoEmbalagemFavorito);
                    }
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
        /// Gives the select list for loading only the client's Id and its person's Id from
        /// `ClienteVW`, for queries that need no other client columns.
        /// </summary>
        internal static IEnumerable<Expression<Func<object>>> GetClienteIdPessoaIdExpressions()
        {
            var clienteElretecVW = new ClienteVW();
            return ExpressionList.New(() => clienteElretecVW.Id,
                                      () => clienteElretecVW.Pessoa.Id);
        }
    }
}
