/*
 * Loads companies, users and their parameter settings from the database into the static
 * dictionaries on Repository, which serve as an in-memory cache for the rest of the process. Each
 * loader has two overloads: a parameterless one that opens and disposes its own entity manager,
 * and one that works on a manager the caller supplies. Companies and users must be loaded, and
 * Repository's parameter definitions built, before the matching configuration loaders run, because
 * those loaders look up each row's owner and parameter in the dictionaries already filled.
 * InitParametros runs the steps in that order. Every loader replaces its dictionary with a new one
 * rather than merging into the old one.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data;

using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Sistema.Empresa;

namespace PelnoDex.Business.Preferencias
{
    public static class PreferenciaBusiness
    {
        /// <summary>
        /// Opens an entity manager for PelnoDexEntity just for this load and disposes it through
        /// the using block, whether the load returns or throws.
        /// </summary>
        public static void InitUsuarios()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                InitUsuarios(em);
            }
        }

        /// <summary>
        /// Only Id, Nome, Login, Senha and EmpresaPadrao.Id are requested for each user; no other
        /// UsuarioVO columns are part of this query.
        /// </summary>
        public static void InitUsuarios(IEntityManager em)
        {
            UsuarioVO usuario = new UsuarioVO();
            
            IList<UsuarioVO> usuarios = 
                em.GetAllList<UsuarioVO>(
                    usuario,
                    ExpressionList.New(
                        () => usuario.Id,
                        () => usuario.Nome,
                        () => usuario.Login,
                        () => usuario.Senha,
                        () => usuario.EmpresaPadrao.Id));

            // A new dictionary is assigned before the loop, so users that no longer come back from
            // the query drop out of the cache.
            Repository.Usuarios = new Dictionary<String, UsuarioVO>();

            foreach (UsuarioVO u in usuarios)
            {
                // If two rows share a PrimaryKey, the later row overwrites the earlier one instead
                // of Add throwing; rows A then B with the same key leave B cached.
                if (Repository.Usuarios.ContainsKey(u.PrimaryKey))
                {
                    Repository.Usuarios[u.PrimaryKey] = u;
                }
                else
                {
                    Repository.Usuarios.Add(u.PrimaryKey, u);
                }
            }
        }

        public static void InitUsuarioParametroConfig()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                InitUsuarioParametroConfig(em);
            }
        }

        /// <summary>
        /// Requires InitUsuarios and Repository.InitUsuarioParametros to have run first. Each row's
        /// user and parameter are swapped for the cached instances, so every config shares objects
        /// with Repository.Usuarios and UsuarioParametrosById.
        /// </summary>
        public static void InitUsuarioParametroConfig(IEntityManager em)
        {
            try
            {
                UsuarioParametroConfigVO usuarioConfig = new UsuarioParametroConfigVO();

                IList<UsuarioParametroConfigVO> usuarioconfigs =
                    em.GetAllList<UsuarioParametroConfigVO>(
                        usuarioConfig,
                        ExpressionList.New(
                            () => usuarioConfig.Usuario.Id,
                            () => usuarioConfig.Value,
                            () => usuarioConfig.UsuarioParametro.Id,
                            () => usuarioConfig.UsuarioParametro.Key));

                Repository.UsuarioParametroConfigs = new Dictionary<String, UsuarioParametroConfigVO>();

                foreach (UsuarioParametroConfigVO uc in usuarioconfigs)
                {
                    // The indexer throws KeyNotFoundException if InitUsuarios did not load this
                    // user. Unlike the parameter lookup below, that error is passed on unwrapped.
                    uc.Usuario = Repository.Usuarios[uc.Usuario.PrimaryKey];

                    try
                    {
                        uc.UsuarioParametro = Repository.UsuarioParametrosById[uc.UsuarioParametro.Id.ToDouble()];
                    }
                    catch (KeyNotFoundException)
                    {
                        // Replaces the bare KeyNotFoundException with an Exception whose message
                        // carries the parameter Id, formatted with no decimal places, and its
                        // description.
                        throw new Exception(
                           String.Format("Parâmetro de usuário [{0:0} - {1}] inexistente na configuração.",
                               uc.UsuarioParametro.Id,
                               uc.UsuarioParametro.Descricao
                           )
                        );
                    }

                    // Uses Add rather than the indexer, so a second config with the same
                    // PrimaryKey throws ArgumentException and stops the load.
                    Repository.UsuarioParametroConfigs.Add(uc.PrimaryKey, uc);
                }
            }
            catch 
            {
                throw;
            }
        }

        public static void InitEmpresas()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                InitEmpresas(em);
            }
        }

        /// <summary>
        /// Builds one EmpresaVW per company from the selected company and legal-entity columns.
        /// Each company also costs two extra queries, one for its default address and one for its
        /// default phone, so the query count grows with the number of companies. Returns the same
        /// dictionary it stores in Repository.Empresas.
        /// </summary>
        public static Dictionary<String, EmpresaVW> InitEmpresas(IEntityManager em)
        {
            EmpresaVO entityEmpresa = new EmpresaVO();

            IList<EmpresaVO> empresas = 
                em.GetAllList<EmpresaVO>(
                    entityEmpresa,
                    ExpressionList.New(
                        () => entityEmpresa.Id,
                        () => entityEmpresa.Contrato,
                        () => entityEmpresa.PessoaJuridica.Pessoa.Id,
                        () => entityEmpresa.PessoaJuridica.Pessoa.NomeRazao,
                        () => entityEmpresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                        () => entityEmpresa.PessoaJuridica.Pessoa.CpfCnpj,
                        () => entityEmpresa.PessoaJuridica.Pessoa.RgIe,
                        () => entityEmpresa.PessoaJuridica.SituacaoReceita,
                        () => entityEmpresa.PessoaJuridica.Suframa,
                        () => entityEmpresa.PessoaJuridica.DataFundacao,
                        () => entityEmpresa.PessoaJuridica.InscricaoMunicipal));

            Repository.Empresas = new Dictionary<String, EmpresaVW>();
            EmpresaVW empresaVW;

            foreach (EmpresaVO empresa in empresas)
            {
                PessoaEnderecoVO pessoaEndereco = new PessoaEnderecoVO();
                // The criteria pick the address row of the company's own Pessoa that is flagged
                // Padrao, fetching only the listed columns, including the bairro, município and
                // país names.
                pessoaEndereco = 
                    EntityUtils.GetEntityByCriteria<PessoaEnderecoVO>(
                        em,
                        pessoaEndereco,
                        ExpressionList.New(
                            () => pessoaEndereco.Id, 
                            () => pessoaEndereco.Descricao,
                            () => pessoaEndereco.Numero,
                            () => pessoaEndereco.Complemento,
                            () => pessoaEndereco.Cep,
                            () => pessoaEndereco.Bairro.Id,
                            () => pessoaEndereco.Bairro.Nome,
                            () => pessoaEndereco.Municipio.Id,
                            () => pessoaEndereco.Municipio.Sigla,
                            () => pessoaEndereco.Municipio.Nome,
                            () => pessoaEndereco.Municipio.Pais.Id,
                            () => pessoaEndereco.Municipio.Pais.Nome),
                        DetachedCriteria.New(
                            () => pessoaEndereco.Pessoa.Id == empresa.PessoaJuridica.Pessoa.Id,
                            () => pessoaEndereco.Padrao == true));

                PessoaFoneVO pessoaFone = new PessoaFoneVO();
                // Uses the same Pessoa and Padrao criteria as the address, but requests only the
                // Fone column.
                pessoaFone = EntityUtils.GetEntityByCriteria<PessoaFoneVO>(
                                    em,
                                    pessoaFone,
                                    ExpressionList.New(
                                        () => pessoaFone.Fone),
                                    DetachedCriteria.New(
                                        () => pessoaFone.Pessoa.Id == empresa.PessoaJuridica.Pessoa.Id,
                                        () => pessoaFone.Padrao == true));

                empresaVW = new EmpresaVW();
                empresaVW.Id = empresa.Id;
                empresaVW.Contrato = empresa.Contrato;
                empresaVW.PessoaJuridica = empresa.PessoaJuridica;
                empresaVW.Endereco = pessoaEndereco;
                empresaVW.Fone = pessoaFone;

                // As with users, a repeated key keeps the last company read.
                if (Repository.Empresas.ContainsKey(empresa.PrimaryKey))
                {
                    Repository.Empresas[empresa.PrimaryKey] = empresaVW;
                }
                else
                {
                    Repository.Empresas.Add(empresa.PrimaryKey, empresaVW);
                }
            }

            return Repository.Empresas;
        }

        public static void InitEmpresaParametroConfig()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                InitEmpresaParametroConfig(em);
            }
        }

        /// <summary>
        /// Mirrors InitUsuarioParametroConfig for companies and requires InitEmpresas and
        /// Repository.InitEmpresaParametros to have run first. Each config's Empresa is replaced by
        /// the cached EmpresaVW.
        /// </summary>
        public static void InitEmpresaParametroConfig(IEntityManager em)
        {
            try
            {
                EmpresaParametroConfigVO empresaConfig = new EmpresaParametroConfigVO();

                IList<EmpresaParametroConfigVO> empresaconfigs =
                    em.GetAllList<EmpresaParametroConfigVO>(
                        empresaConfig,
                        ExpressionList.New(
                            () => empresaConfig.Empresa.Id,
                            () => empresaConfig.Value,
                            () => empresaConfig.EmpresaParametro.Id,
                            () => empresaConfig.EmpresaParametro.Key));

                Repository.EmpresaParametroConfigs = new Dictionary<String, EmpresaParametroConfigVO>();

                foreach (EmpresaParametroConfigVO ec in empresaconfigs)
                {
                    // Throws an unwrapped KeyNotFoundException for a company missing from
                    // Repository.Empresas.
                    ec.Empresa = Repository.Empresas[ec.Empresa.PrimaryKey];

                    try
                    {
                        ec.EmpresaParametro = Repository.EmpresaParametrosById[ec.EmpresaParametro.Id.ToDouble()];
                    }
                    catch (KeyNotFoundException)
                    {
                        throw new Exception(
                           String.Format("Parâmetro de empresa [{0:0} - {1}] inexistente na configuração.",
                               ec.EmpresaParametro.Id,
                               ec.EmpresaParametro.Descricao
                           )
                        );
                    }

                    // Add throws ArgumentException on a duplicate PrimaryKey, which ends the load.
                    Repository.EmpresaParametroConfigs.Add(ec.PrimaryKey, ec);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the full load on one shared entity manager in dependency order: company rows,
        /// company parameter definitions and company configs, then the same three steps for users.
        /// Moving a config step ahead of its owner step or its definition step makes that step's
        /// dictionary lookups fail.
        /// </summary>
        public static void InitParametros(IEntityManager em)
        {
            try
            {
                InitEmpresas(em);
                Repository.InitEmpresaParametros();
                InitEmpresaParametroConfig(em);

                InitUsuarios(em);
                Repository.InitUsuarioParametros();
                InitUsuarioParametroConfig(em);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs in the same order as the overload above, but each of the four database loaders
        /// opens and disposes its own entity manager.
        /// </summary>
        public static void InitParametros()
        {
            try
            {
                InitEmpresas();
                Repository.InitEmpresaParametros();
                InitEmpresaParametroConfig();

                InitUsuarios();
                Repository.InitUsuarioParametros();
                InitUsuarioParametroConfig();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds only the parameter definitions. Repository.Empresas is first reset to an empty
        /// dictionary; no companies, users or configs are loaded here, and the config dictionaries
        /// are left as they were.
        /// </summary>
        public static void InitParametrosFixos()
        {
            try
            {
                Repository.Empresas = new Dictionary<String, EmpresaVW>();
                                
                Repository.InitEmpresaParametros();
                Repository.InitUsuarioParametros();
            }
            catch
            {
                throw;
            }
        }
    }
}
