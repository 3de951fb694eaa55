/*
 * Looks up Brazilian individuals by CPF and companies by CNPJ in a separate repository database
 * and, when they are absent, fetches them from the HubDesenvolvedor searchers and stores them
 * there. Init must run first: it loads PessoaServiceConfig, creates the log writer and builds the
 * connection info that Check later requires. ConsultarCpf and ConsultarCnpj each open an entity
 * manager and a transaction, try the local lookup, fall back to the external search plus a save,
 * and turn any failure into a result with Status false. ValidarService separately checks a request
 * token against the daily password and the client table.
 */
using System;
using System.Linq;
using Veltatec.Base.Logger;
using Veltatec.Base.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using Veltatec.Web.Services.Lib;

using PelnoDex.Business.Services.Pessoa;
using PelnoDex.Business.Services.Pessoa.Enum;
using PelnoDex.Business.Services.Pessoa.Results;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

using PelnoDex.Web.Logger;
using PelnoDex.WebUtils.HubDesenvolvedor;

namespace PelnoDex.Web.Util.Services.Pessoa
{
    /// <summary>
    /// All state is static and shared across callers, so Init is expected to run once before any
    /// query or validation method.
    /// </summary>
    public static class PessoaServiceUtils
    {
        /// <summary>
        /// Stays null when the service is inactive at Init. Check treats null as a configuration
        /// error, so no query ever reaches the database without it.
        /// </summary>
        private static Veltatec.Data.Framework.Manager.DbConnectionInfo DbConnectionInfo { get; set; }

        /// <summary>
        /// Assigned only in Init; every method here writes to it, including Check, so calling
        /// anything before Init reaches a null writer.
        /// </summary>
        public static FileLogWriter FileLogWriter { get; set; }

        /// <summary>
        /// Runs at the start of both Consultar methods, before an entity manager is created, so a
        /// failure here needs no rollback and is only reported through the outer catch.
        /// </summary>
        private static void Check()
        {
            if (!PessoaServiceConfig.IsAtivo())
            {
                FileLogWriter.WriteError(new LogItem() { LogMessage = "pessoaServiceConfig.json ausente ou banco de dados repositório não configurado." });
                // The caller only sees the generic "Token inválido" text. The specific cause goes
                // to the log alone, and both checks here use the same message.
                throw new InvalidOperationException($"Token inválido");
            }
            if (DbConnectionInfo == null)
            {
                FileLogWriter.WriteError(new LogItem() { LogMessage = "Erro ao configurar banco de dados repositório de pessoas (DbConnectionInfo)." });
                throw new InvalidOperationException($"Token inválido");
            }
        }

        /// <summary>
        /// Called only from the external search methods, so a missing TokenHD blocks fallbacks but
        /// not lookups already stored locally.
        /// </summary>
        private static void CheckTokenExterno()
        {
            if (StringUtils.IsEmpty(PessoaServiceConfig.TokenHD))
            {
                FileLogWriter.WriteError(new LogItem() { LogMessage = "pessoaServiceConfig.json ausente ou Token externo [TokenHD] não configurado." });
                throw new InvalidOperationException($"Token inválido");
            }
        }

        /// <summary>
        /// Order matters: the config is loaded before IsAtivo is read, and the log writer exists
        /// before the status line below is written.
        /// </summary>
        public static void Init()
        {
            PessoaServiceConfig.Init();
            // Log file LogPessoaServico.log under ~/Logs, shared by every method in this class.
            FileLogWriter = new FileLogWriter("~/Logs", @"/LogPessoaServico.log");

            // Records the active flag at start through WriteError, so it appears in the same log
            // as the real errors.
            FileLogWriter.WriteError(new LogItem() { LogMessage = PessoaServiceConfig.IsAtivo().ToString() });

            // When inactive, DbConnectionInfo is left unset and every later
            // ConsultarCpf/ConsultarCnpj fails in Check.
            if (PessoaServiceConfig.IsAtivo())
            {
                // Reuses provider factory, isolation and command timeout from the configuration
                // registered for the PelnoDexEntity assembly. Only server, user, password and
                // dialect come from DbConfigUtils, and the database name comes from
                // PessoaServiceConfig.Database.
                var c = Veltatec.Data.Framework.Cfg.ConfigurationEnvironment.ConfigurationsByAssembly[typeof(PelnoDexEntity).Assembly.GetName().Name];

                DbConnectionInfo = new Veltatec.Data.Framework.Manager.DbConnectionInfo()
                {
                    DatabaseConnectionString = Veltatec.Data.Framework.Util.DatabaseUtils.GetConnectionString(DbConfigUtils.DataBaseDialectEnum.ConnectionString(), DbConfigUtils.ServerName, PessoaServiceConfig.Database, DbConfigUtils.User, DbConfigUtils.Password, "", Global.GetDbConnectionIdentity),
                    DbProviderFactory = c.DbProviderFactory,
                    DatabaseIsolation = c.GetProperty("database.isolation"),
                    DatabaseCommandTimeout = c.GetProperty("database.command_timeout")
                };
            }
        }

        /// <summary>
        /// Never throws to the caller: every exception, including those from Check and the external
        /// search, becomes a result with Status false and Erro set to the exception message. Status
        /// is true only after a successful commit path.
        /// </summary>
        public static PessoaFisicaServiceResult ConsultarCpf(string cpf, string data, bool realizarBuscaExterna = true)
        {
            PessoaFisicaServiceResult fisicaServiceResult;

            try
            {
                Check();

                // The entity manager uses the repository connection from Init, not the
                // application's default database.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), DbConnectionInfo))
                {
                    try
                    {
                        em.BeginTransaction();

                        // A non-null result from the local repository ends the search; the
                        // external service is not called and nothing is saved.
                        fisicaServiceResult = PessoaServiceBusiness.GetPessoaFisicaResult(em, cpf, data);

                        // The external result is saved in the same transaction as the local
                        // lookup, so a later failure rolls the insert back too.
                        if (realizarBuscaExterna && fisicaServiceResult == null)
                        {
                            fisicaServiceResult = RealizarBuscaPessoaFisicaExterna(cpf, data);

                            if (fisicaServiceResult != null)
                            {
                                SalvarPessoaFisica(em, fisicaServiceResult);
                            }
                        }

                        // Reached with null when the local lookup found nothing and
                        // realizarBuscaExterna was false.
                        if (fisicaServiceResult == null)
                        {
                            throw new InvalidOperationException($"Pessoa não encotrada.");
                        }

                        fisicaServiceResult.Status = true;

                        em.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        FileLogWriter.WriteError(new LogItem() { LogMessage = $"Erro ao salvar pessoa  - CPF [{cpf} {data}] - {ex.Message}" });
                        em.RollbackTransaction();

                        // Rethrown so the outer catch converts it into the Status false result
                        // after the rollback.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any earlier value of fisicaServiceResult is discarded here, so a partly filled
                // result is never returned on error.
                fisicaServiceResult = new PessoaFisicaServiceResult()
                {
                    Status = false,
                    Erro = ex.Message
                };
            }

            return fisicaServiceResult;
        }

        /// <summary>
        /// Same flow as ConsultarCpf, keyed only by CNPJ with no date, and saving addresses as well
        /// as the company.
        /// </summary>
        public static PessoaJuridicaServiceResult ConsultarCnpj(string cnpj, bool realizarBuscaExterna = true)
        {
            PessoaJuridicaServiceResult juridicaServiceResult;

            try
            {
                Check();

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), DbConnectionInfo))
                {
                    try
                    {
                        em.BeginTransaction();

                        juridicaServiceResult = PessoaServiceBusiness.GetPessoaJuridicaResult(em, cnpj);

                        if (realizarBuscaExterna && juridicaServiceResult == null)
                        {
                            juridicaServiceResult = RealizarBuscaPessoaJuridicaExterna(cnpj);

                            if (juridicaServiceResult != null)
                            {
                                SalvarPessoaJuridica(em, juridicaServiceResult);
                            }
                        }

                        if (juridicaServiceResult == null)
                        {
                            throw new InvalidOperationException($"Pessoa não encotrada.");
                        }

                        juridicaServiceResult.Status = true;

                        em.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        FileLogWriter.WriteError(new LogItem() { LogMessage = $"Erro ao salvar pessoa  - CNPJ [{cnpj}] - {ex.Message}" });

                        em.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                juridicaServiceResult = new PessoaJuridicaServiceResult()
                {
                    Status = false,
                    Erro = ex.Message
                };
            }

            return juridicaServiceResult;
        }

        /// <summary>
        /// Either returns a filled result or throws; it never returns null. Its exception passes
        /// through the inner catch, which rolls back and logs it.
        /// </summary>
        private static PessoaFisicaServiceResult RealizarBuscaPessoaFisicaExterna(string cpf, string data)
        {
            CheckTokenExterno();

            // The date string is converted with ToDateTime before the call. It is sent together
            // with the CPF to the searcher.
            var result = HubDesenvolvedorCpfSearcher.ConsultarCpf(cpf, data.ToDateTime());

            if (result != null)
            {
                return new PessoaFisicaServiceResult()
                {
                    PessoaFisica = new PessoaFisicaResult()
                    {
                        Cpf = SerializerFactory.ToJsonEmptyString(result.CpfCnpj),
                        Nome = SerializerFactory.ToJsonEmptyString(result.NomeRazao),
                        NascimentoData = SerializerFactory.ToJsonEmptyString(result.DataNascimento),
                        SituacaoReceita = SerializerFactory.ToJsonEmptyString(result.Situacao),
                    }
                };
            }

            // Only the CPF is logged; the date is not.
            FileLogWriter.WriteError(new LogItem() { LogMessage = $"Consulta externa em HubDesenvolvedor não retornou dados. - CPF : {cpf}" });

            throw new InvalidOperationException("Serviço não retornou dados.");
        }

        /// <summary>
        /// Builds one company result plus a single-address list from the searcher response; like
        /// the CPF version it throws instead of returning null.
        /// </summary>
        private static PessoaJuridicaServiceResult RealizarBuscaPessoaJuridicaExterna(string cnpj)
        {
            CheckTokenExterno();

            var result = HubDesenvolvedorCnpjSearcher.ConsultarCnpj(cnpj);

            if (result != null)
            {
                return new PessoaJuridicaServiceResult()
                {
                    PessoaJuridica = new PessoaJuridicaResult()
                    {
                        Cnpj = SerializerFactory.ToJsonEmptyString(result.CpfCnpj),
                        Razao = SerializerFactory.ToJsonEmptyString(result.NomeRazao),
                        Fantasia = SerializerFactory.ToJsonEmptyString(result.ApelidoFantasia),
                        DataFundacao = SerializerFactory.ToJsonEmptyString(result.DataFundacao),
                        SituacaoReceita = SerializerFactory.ToJsonEmptyString(result.Situacao)
                    },
                    Enderecos = new System.Collections.Generic.List<PessoaEnderecoResult>()
                    {
                        new PessoaEnderecoResult()
                        {
                            // Address fields are copied as returned, without the ToJsonEmptyString
                            // pass used for the company fields above; SalvarPessoaJuridica adjusts
                            // Complemento and Cep when saving.
                            Logradouro = result.Rua,
                            Numero = result.Numero,
                            Complemento = result.Complemento,
                            Cep = result.Cep,
                            BairroNome = result.Bairro,
                            MunicipioNome = result.Municipio,
                            UfSigla = result.UF,
                        }
                    }
                };

            }

            FileLogWriter.WriteError(new LogItem() { LogMessage = $"Consulta externa em HubDesenvolvedor não retornou dados. - CNPJ : {cnpj}" });

            throw new InvalidOperationException("Serviço não retornou dados");
        }

        /// <summary>
        /// Runs inside the caller's open transaction and commits nothing itself. Sexo is set to the
        /// fixed value M and RgIe to an empty string, since the external result carries neither.
        /// </summary>
        private static void SalvarPessoaFisica(IEntityManager em, PessoaFisicaServiceResult pessoaFisicaResult)
        {
            var pessoaFisica = new PessoaFisicaVO()
            {
                Pessoa = new PessoaVO()
                {
                    TipoPessoa = "F",
                    NomeRazao = pessoaFisicaResult.PessoaFisica.Nome,
                    CpfCnpj = StringUtils.RemoveSimbols(pessoaFisicaResult.PessoaFisica.Cpf),
                    SituacaoReceita = pessoaFisicaResult.PessoaFisica.SituacaoReceita,
                    RgIe = "",
                    DataInclusao = DateTime.Now,
                    DataAlteracao = DateTime.Now
                },
                Sexo = "M",
                NascimentoData = pessoaFisicaResult.PessoaFisica.NascimentoData.ToDateTime()
            };

            // The shared PessoaVO is saved before the record that references it, the same
            // parent-first order used for addresses below.
            em.Save(pessoaFisica.Pessoa);
            em.Save(pessoaFisica);
        }

        /// <summary>
        /// Saves the company, then one address row per entry in Enderecos. Each address needs its
        /// municipality, neighbourhood and type resolved first.
        /// </summary>
        private static void SalvarPessoaJuridica(IEntityManager em, PessoaJuridicaServiceResult pessoaJuridicaResult)
        {
            var pessoaJuridica = new PessoaJuridicaVO
            {
                Pessoa = new PessoaVO()
                {
                    TipoPessoa = "J",
                    NomeRazao = pessoaJuridicaResult.PessoaJuridica.Razao,
                    ApelidoFantasia = pessoaJuridicaResult.PessoaJuridica.Fantasia,
                    CpfCnpj = StringUtils.RemoveSimbols(pessoaJuridicaResult.PessoaJuridica.Cnpj),
                    SituacaoReceita = pessoaJuridicaResult.PessoaJuridica.SituacaoReceita,
                    RgIe = "",
                    DataInclusao = DateTime.Now,
                    DataAlteracao = DateTime.Now
                },
                DataFundacao = pessoaJuridicaResult.PessoaJuridica.DataFundacao.ToDateTime()
            };

            em.Save(pessoaJuridica.Pessoa);
            em.Save(pessoaJuridica);

            // From RealizarBuscaPessoaJuridicaExterna the list always holds exactly one entry.
            foreach (var endereco in pessoaJuridicaResult.Enderecos)
            {
                var e = new PessoaEnderecoVO()
                {
                    Descricao = endereco.Logradouro,
                    Numero = endereco.Numero,
                    Complemento = endereco.Complemento.StrMax(60),
                    Cep = endereco.Cep.OnlyNumericChars()
                };

                var municipio = new MunicipioVO();
                var bairro = new BairroVO();
                var enderecoTipo = new PessoaEnderecoTipoVO();

                // Municipality is matched on both name and UF sigla, so two cities with the same
                // name in different states resolve separately.
                municipio = em.GetEntityByCriteria<MunicipioVO>(municipio, municipio.DefaultTextExpressions, DetachedCriteria.New(() => municipio.Nome == endereco.MunicipioNome, () => municipio.Sigla == endereco.UfSigla));

                // Neighbourhood is matched on name only. A new BairroVO is saved when none exists;
                // when several share the name, the first returned is reused.
                var bairroResult = em.GetAllList<BairroVO>(bairro, bairro.DefaultTextExpressions, DetachedCriteria.New(() => bairro.Nome == endereco.BairroNome));

                if (bairroResult.Count == 0)
                {
                    bairro = new BairroVO() { Nome = endereco.BairroNome };
                    em.Save(bairro);
                }
                else
                {
                    bairro = bairroResult.FirstOrDefault();
                }

                // The address type is always the record with the fixed Id 2.
                enderecoTipo = em.GetEntityByCriteria<PessoaEnderecoTipoVO>(enderecoTipo, enderecoTipo.DefaultTextExpressions, DetachedCriteria.New(() => enderecoTipo.Id == 2));

                e.Bairro = bairro;
                e.Municipio = municipio;
                e.EnderecoTipo = enderecoTipo;
                // Links the address to the PessoaVO saved above, not to the PessoaJuridicaVO.
                e.Pessoa = pessoaJuridica.Pessoa;

                em.Save(e);
            }
        }

        /// <summary>
        /// Returns nothing on success; callers treat the absence of an exception as a valid
        /// request. serviceTipoEnum only feeds the error text, and url is not read.
        /// </summary>
        public static void ValidarService(string tokenHeader, ServiceTipoEnum serviceTipoEnum, string url = null)
        {
            var tokenDecripted = EncryptUtils.Decrypt(tokenHeader);

            // Without a pipe the token is rejected before splitting. This guarantees that tds
            // below has at least two parts.
            if (tokenDecripted.IndexOf('|') < 0)
            {
                throw new InvalidOperationException($"Requisição '{serviceTipoEnum.Description()}' inválida.");
            }

            // Example: decrypted "abc|123" gives passDaily "abc" and cnpjService "123". Any
            // further pipe-separated parts are ignored.
            var tds = tokenDecripted.Split('|');

            var passDaily = tds[0];
            var cnpjService = tds[1];

            var pass = UsuarioBusiness.GetVeltatecPassword();

            // The password is compared exactly against the current value from
            // UsuarioBusiness.GetVeltatecPassword. On a mismatch only the CNPJ part is logged.
            if (passDaily != pass)
            {
                FileLogWriter.WriteError(new LogItem() { LogMessage = $"Validação de acesso - Senha diária inválida -  {cnpjService}" });
                throw new InvalidOperationException("Autenticação inválida ou não informada na requisição.");
            }

            ClienteVO cliente;
            try
            {
                cliente = new ClienteVO();

                // Looks up the client through EntityUtils, not through the repository connection
                // built in Init. Only the Id is loaded, and the match is on the client's
                // Pessoa.CpfCnpj.
                cliente = EntityUtils.GetEntityByCriteria<ClienteVO>(cliente, ExpressionList.New(() => cliente.Id),
                                                              DetachedCriteria.New(() => cliente.Pessoa.CpfCnpj == cnpjService));
            }
            catch (Exception e)
            {
                // Lookup failures are logged and rethrown unchanged, unlike the Consultar methods,
                // which wrap errors in a result.
                FileLogWriter.WriteError(new LogItem() { LogMessage = e.Message });
                throw;

            }

            // An unknown CNPJ is rejected with a message that names the token value and the
            // configured repository database.
            if (cliente == null)
            {
                FileLogWriter.WriteError(new LogItem() { LogMessage = $"Validação de acesso - Cliente não cadastrado -  {cnpjService}" });

                throw new InvalidOperationException($"Token '{cnpjService}' inválido ou não encontrado em {PessoaServiceConfig.Database}.");
            }
        }
    }
}
