/*
 * Builds operation records for cadastro uploads. GerarOperacao only fills an OperacaoVO in memory.
 * SaveOperacaoUpload saves that OperacaoVO when the type code is 0, then saves an
 * OperacaoCadastroVO that points at the entity's table and keys. The overload without an entity
 * manager opens its own and wraps the work in one transaction, while the overload taking one joins
 * the caller's transaction.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Business.Operacoes.Generic
{
    public static class OperacaoBusiness
    {
        /// <summary>
        /// Nothing is saved here; the caller decides when to persist. Data and Hora each read
        /// DateTime.Now, and persisted defaults to true.
        /// </summary>
        public static OperacaoVO GerarOperacao(EmpresaVO empresa, UsuarioVO usuario, bool persisted = true)
        {
            var operacao = new OperacaoVO
            {
                Empresa = empresa,
                Usuario = usuario,
                Data = DateTime.Now,
                Hora = DateTime.Now.TimeOfDay,
                Persisted = persisted
            };

            return operacao;
        }

        public static OperacaoCadastroVO SaveOperacaoUpload
            (PelnoDexEntity entity, int operacaoTipoEnumInteger, EmpresaVO empresa, UsuarioVO usuario, int funcao)
        {
            OperacaoCadastroVO operacao;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Runs inside the transaction so both saves of the inner overload commit or
                    // roll back together.
                    operacao = SaveOperacaoUpload(em, entity, operacaoTipoEnumInteger, empresa, usuario, funcao);

                    em.CommitTransaction();

                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return operacao;
        }

        public static OperacaoCadastroVO SaveOperacaoUpload
            (IEntityManager em, PelnoDexEntity entity, int operacaoTipoEnumInteger, EmpresaVO empresa, UsuarioVO usuario, int funcao)
        {
            try
            {
                OperacaoVO operacao = null;
                
                // Doubled braces print literal braces, so the primary key appears wrapped as {key}
                // in the description.
                var nomeCadastro = string.Format("CADASTRO DE [{0}] GERADO PARA UPLOAD - CODIGO: ({1}) - PK: {{{2}}}",
                    entity.TableAttribute.Name,
                    Veltatec.Base.Utils.StringUtils.OnlyNumericChars(entity.FirstKey), entity.PrimaryKey);

                // Only type code 0 creates and saves a parent OperacaoVO; for any other code
                // Operacao stays null on the upload record.
                if (operacaoTipoEnumInteger == 0)
                {
                    operacao = GerarOperacao(empresa, usuario);
                    operacao.Descricao = nomeCadastro;
                    operacao.IsCadastro = true;

                    em.Save(operacao);
                }

                // PrimaryKeyCadastro keeps the entity's unaltered key next to the numeric
                // IdCadastro.
                var operacaoUpload = new OperacaoCadastroVO
                {
                    Operacao = operacao,
                    Empresa = empresa,
                    Usuario = usuario,
                    Descricao = nomeCadastro,
                    Data = DateTime.Now,
                    Hora = DateTime.Now.TimeOfDay,
                    Funcao = funcao,
                    TipoOperacao = operacaoTipoEnumInteger,
                    IdCadastro = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(entity.FirstKey).ToInteger(), //para aceitar chave que seja varchar, decimal
                    PrimaryKeyCadastro = entity.PrimaryKey,
                    Persisted = true
                };

                em.Save(operacaoUpload);

                return operacaoUpload;
            }
            catch (Exception ex)
            {
                // Any failure, including from the saves, is rethrown as a new Exception with a
                // prefixed message, which makes the outer overload roll back.
                throw new Exception("Não foi possivel criar operação de cadastro - " + ex.Message);
            }
        }
    }
}
