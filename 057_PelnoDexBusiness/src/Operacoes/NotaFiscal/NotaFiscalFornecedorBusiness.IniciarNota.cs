/*
 * Starts supplier invoice records ("nota fiscal de fornecedor") and their mirror ("espelho")
 * records through a Veltatec entity manager. The overload without a manager opens its own manager
 * and transaction and delegates to the overload that takes one. That overload validates the
 * arguments and rejects duplicates by emitter, model, series and number, and also by access key.
 * It then copies an emitter snapshot from the person view and saves the operation and the note.
 * IniciarNotaFornecedorEspelho builds a mirror in a similar way, but it deletes an existing mirror
 * with the same key instead of rejecting it. GetCountProdutos counts the distinct EANs among one
 * note's items.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Serialization;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalFornecedorBusiness
    {
        private static ICollection<System.Linq.Expressions.Expression<Func<object>>> notaFiscalFornecedorExpressionList;
        private static ICollection<System.Linq.Expressions.Expression<Func<object>>> notaFiscalFornecedorItemExpressionList;
        private static System.Linq.Expressions.Expression<Func<object>> notaFiscalFornecedorItemExpression;

        public const string PATH_NFE_FORNECEDOR_XML = @"\NFeFornecedorXML";

        /// <summary>
        /// Runs the whole start of a note in one transaction on a manager it creates and disposes.
        /// Callers that already hold a manager and transaction should call the overload that takes
        /// IEntityManager, which opens no transaction of its own.
        /// </summary>
        public static NotaFiscalFornecedorVO IniciarNotaFornecedor(NotaFiscalFornecedorArgs args)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Any exception thrown here, including every validation message in the
                    // overload, skips the commit and lands in the catch.
                    var notaFiscalFornecedor = IniciarNotaFornecedor(em, args);

                    em.CommitTransaction();

                    return notaFiscalFornecedor;
                }
                catch
                {
                    // Rolls back whatever the overload saved, such as a new operation, and
                    // rethrows the original exception unchanged, so the caller still sees the
                    // validation message.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Works inside the caller's transaction and only saves through em, leaving commit or
        /// rollback to the caller. Checks run in a fixed order: the dates, the duplicate key, the
        /// series, then the access key rules, then the emitter address. Nothing is saved until
        /// every check has passed.
        /// </summary>
        public static NotaFiscalFornecedorVO IniciarNotaFornecedor(IEntityManager em, NotaFiscalFornecedorArgs args)
        {
            // These four checks guarantee that the ToDateTime and ToTime conversions further down
            // always receive a value.
            if (!args.DataEmissao.HasValue)
            {
                throw new Exception("A data de emissão não pode ser vazia.");
            }

            if (!args.DataLancamento.HasValue)
            {
                throw new Exception("A data de lançamento não pode ser vazia.");
            }

            if (!args.DataSaida.HasValue)
            {
                throw new Exception("A data de saída não pode ser vazia.");
            }

            if (!args.HoraSaida.HasValue)
            {
                throw new Exception("A hora de saída não pode ser vazia.");
            }

            // The series is normalised before the duplicate lookup so the query compares it in the
            // same form in which it is stored below. An empty series is only rejected after this
            // lookup has run.
            var serieFormatada = ConvertUtils.CanConvertType(typeof(int), args.Serie)
                ? FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(args.Serie))
                : args.Serie;

            var notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            // Only Numero is loaded, because the result is used just as a yes or no. A null return
            // means no match. Cancelled notes are excluded, so a cancelled note with the same
            // emitter, model, series and number does not block a new one.
            notaFiscalFornecedor =
                EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedor,
                    ExpressionList.New(() => notaFiscalFornecedor.Numero),
                    EntityUtils.GetCriteria(
                        () => notaFiscalFornecedor.Empresa.Id == args.Empresa.Id,
                        () => notaFiscalFornecedor.Pessoa.Id == args.Pessoa.Id,
                        () => notaFiscalFornecedor.Modelo.Id == args.Modelo.Id,
                        () => notaFiscalFornecedor.Serie == serieFormatada,
                        () => notaFiscalFornecedor.Numero == args.Numero,
                        () => notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Cancelada));

            if (notaFiscalFornecedor != null)
            {
                throw new Exception("Já existe uma Nota Fiscal de Fornecedor com o mesmo Emitente, Modelo, Série e Número.");
            }

            if (StringUtils.IsEmpty(args.Serie))
            {
                throw new Exception("É necessário informar a série da nota fiscal.");
            }

            // Models 55 and 65 must carry an access key. Together with the check on Chave further
            // down, a key is required for these two models and refused for every other model.
            if ((args.Modelo.Id == "55" || args.Modelo.Id == "65") && StringUtils.IsEmpty(args.Chave))
            {
                throw new Exception("A chave é obrigatória para notas fiscais dos modelos 55 e 65.");
            }

            // A note passed in args is reused and its key fields are overwritten. Otherwise a
            // fresh object is created, which is not loaded and so gets a new operation below.
            notaFiscalFornecedor = args.NotaFiscalFornecedor ?? new NotaFiscalFornecedorVO();
            notaFiscalFornecedor.Empresa = args.Empresa;
            notaFiscalFornecedor.Pessoa = args.Pessoa;
            notaFiscalFornecedor.Modelo = args.Modelo;

            // A series made only of digits is stored in the integer format FormatInteger produces,
            // and any other series is kept exactly as typed. The duplicate lookup above compares
            // the series in this same format.
            if (ConvertUtils.CanConvertType(typeof(int), args.Serie))
            {
                notaFiscalFornecedor.Serie = FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(args.Serie));
            }
            else
            {
                notaFiscalFornecedor.Serie = args.Serie;
            }

            notaFiscalFornecedor.Numero = args.Numero;

            // Only a note that did not come from the database gets a new operation. A loaded note
            // keeps the operation it already has.
            if (!notaFiscalFornecedor.IsLoaded)
            {
                notaFiscalFornecedor.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
                notaFiscalFornecedor.Operacao.Descricao = "Nota Fiscal Fornecedor";
            }

            notaFiscalFornecedor.Cfop = args.Cfop;
            notaFiscalFornecedor.Chave = args.Chave;
            notaFiscalFornecedor.DataEmissao = ConvertibleUtils.ToDateTime(args.DataEmissao);
            notaFiscalFornecedor.DataLancamento = ConvertibleUtils.ToDateTime(args.DataLancamento);
            notaFiscalFornecedor.DataSaida = ConvertibleUtils.ToDateTime(args.DataSaida);
            notaFiscalFornecedor.HoraSaida = ConvertibleUtils.ToTime(args.HoraSaida);
            notaFiscalFornecedor.IsNaoContabilizaEstoque = args.IsNaoContabilizaEstoque;

            //Validação única para Emitente
            //Com Chave não pode importa NFe sobrepondo uma nota existente 
            if (!StringUtils.IsEmpty(args.Chave))
            {
                // A key on any model other than 55 or 65 is refused here. The check comes after
                // the note object has been filled but before anything is saved.
                if (args.Modelo.Id != "55" && args.Modelo.Id != "65")
                {
                    throw new Exception("Apenas notas fiscais dos modelos 55 e 65 podem ter Chave.");
                }

                // Key uniqueness covers every non-cancelled note, across all companies and
                // emitters. It is not limited to the emitter in args.
                var notaFiscalFornecedorExistente = new NotaFiscalFornecedorVO();
                notaFiscalFornecedorExistente =
                    EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedorExistente,
                        ExpressionList.New(() => notaFiscalFornecedorExistente.Numero),
                        EntityUtils.GetCriteria(
                            () => notaFiscalFornecedorExistente.Chave == args.Chave,
                            () => notaFiscalFornecedorExistente.Estado != NotaFiscalFornecedorEstado.Cancelada));

                if (notaFiscalFornecedorExistente != null)
                {
                    throw new Exception("Já existe uma Nota Fiscal de Fornecedor com a mesma Chave.");
                }

                //Se não for avulsa, valida com a NFe importada
                if (!args.IsAvulsa)
                {
                    // Only notes that are not standalone (IsAvulsa false) are compared with the
                    // imported NFe. Standalone notes with a key skip this comparison.
                    CompararChaveAcessoNFe(notaFiscalFornecedor, args);
                }
            }

            // Reads only the listed columns of the emitter's person view, selected by the person
            // id already set on the note. These columns are the source of every Emitente field
            // copied below.
            var emitentePessoa = new PessoaVW();
            emitentePessoa =
                EntityUtils.GetEntityByCriteria(em, emitentePessoa,
                    ExpressionList.New(
                        () => emitentePessoa.Id,
                        () => emitentePessoa.ApelidoFantasia,
                        () => emitentePessoa.NomeRazao,
                        () => emitentePessoa.CpfCnpj,
                        () => emitentePessoa.RgIe,
                        () => emitentePessoa.Endereco.Municipio.Nome,
                        () => emitentePessoa.Endereco.Municipio.Sigla,
                        () => emitentePessoa.Endereco.Municipio.Pais.Nome,
                        () => emitentePessoa.Endereco.Bairro.Nome,
                        () => emitentePessoa.Endereco.Cep,
                        () => emitentePessoa.Endereco.Descricao,
                        () => emitentePessoa.Endereco.Numero,
                        () => emitentePessoa.Endereco.Complemento,
                        () => emitentePessoa.Fone.Fone),
                    DetachedCriteria.New(() => emitentePessoa.Id == notaFiscalFornecedor.Pessoa.Id));

            // The name and document fields are copied before the address checks. If an address
            // check then throws, these changes exist only on the object and are never saved.
            notaFiscalFornecedor.EmitentePessoa = notaFiscalFornecedor.Pessoa;
            notaFiscalFornecedor.EmitenteApelidoFantasia = emitentePessoa.ApelidoFantasia;
            notaFiscalFornecedor.EmitenteNomeRazao = emitentePessoa.NomeRazao;
            notaFiscalFornecedor.EmitenteCpfCnpj = emitentePessoa.CpfCnpj;
            notaFiscalFornecedor.EmitenteRgIe = emitentePessoa.RgIe;

            // Address, neighbourhood and municipality are required and each failure has its own
            // message. Country and phone, handled below, are optional and are simply left unset
            // when absent.
            if (emitentePessoa.Endereco == null)
            {
                throw new Exception("O emitente não possui endereço padrão.");
            }

            if (emitentePessoa.Endereco.Bairro == null)
            {
                throw new Exception("O emitente não possui bairro no endereço padrão.");
            }

            if (emitentePessoa.Endereco.Municipio == null)
            {
                throw new Exception("O emitente não possui município no endereço padrão.");
            }

            notaFiscalFornecedor.EmitenteUF = emitentePessoa.Endereco.Municipio.Sigla;
            notaFiscalFornecedor.EmitenteMunicipio = emitentePessoa.Endereco.Municipio.Nome;
            notaFiscalFornecedor.EmitenteBairro = emitentePessoa.Endereco.Bairro.Nome;
            notaFiscalFornecedor.EmitenteCep = emitentePessoa.Endereco.Cep;
            // Joins street, number and complement with single spaces. For example, "Rua A", "10"
            // and an empty complement give "Rua A 10 " with a trailing space.
            notaFiscalFornecedor.EmitenteEndereco = emitentePessoa.Endereco.Descricao + " " + emitentePessoa.Endereco.Numero + " " + emitentePessoa.Endereco.Complemento;

            if (emitentePessoa.Endereco.Municipio.Pais != null)
            {
                notaFiscalFornecedor.EmitentePais = emitentePessoa.Endereco.Municipio.Pais.Nome;
            }

            if (emitentePessoa.Fone != null)
            {
                notaFiscalFornecedor.EmitenteTelefone = emitentePessoa.Fone.Fone;
            }

            // Marks the note as persisted and resets stock confirmation, so a note started or
            // restarted here always begins with its stock unconfirmed.
            notaFiscalFornecedor.Persisted = true;
            notaFiscalFornecedor.IsEstoqueConfirmado = false;

            // A new operation is saved before the note that references it. A loaded note's
            // operation already exists and is not saved again.
            if (!notaFiscalFornecedor.IsLoaded)
            {
                em.Save(notaFiscalFornecedor.Operacao);
            }

            em.Save(notaFiscalFornecedor);
            return notaFiscalFornecedor;
        }

        /// <summary>
        /// Unlike the main note, the duplicate lookup compares the series exactly as typed and does
        /// not exclude any state. A mirror with the same access key is deleted and replaced instead
        /// of raising an error. The emitter fields are not read from the person view.
        /// </summary>
        public static NotaFiscalFornecedorEspelhoVO IniciarNotaFornecedorEspelho(IEntityManager em, NotaFiscalFornecedorArgs args)
        {
            if (!args.DataEmissao.HasValue)
            {
                throw new Exception("A data de emissão não pode ser vazia.");
            }

            if (!args.DataLancamento.HasValue)
            {
                throw new Exception("A data de lançamento não pode ser vazia.");
            }

            if (!args.DataSaida.HasValue)
            {
                throw new Exception("A data de saída não pode ser vazia.");
            }

            if (!args.HoraSaida.HasValue)
            {
                throw new Exception("A hora de saída não pode ser vazia.");
            }

            var notaFiscalFornecedorEspelho = new NotaFiscalFornecedorEspelhoVO();
            notaFiscalFornecedorEspelho =
                EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedorEspelho,
                    ExpressionList.New(() => notaFiscalFornecedorEspelho.Numero),
                    EntityUtils.GetCriteria(
                        () => notaFiscalFornecedorEspelho.Empresa.Id == args.Empresa.Id,
                        () => notaFiscalFornecedorEspelho.Pessoa.Id == args.Pessoa.Id,
                        () => notaFiscalFornecedorEspelho.Modelo.Id == args.Modelo.Id,
                        () => notaFiscalFornecedorEspelho.Serie == args.Serie,
                        () => notaFiscalFornecedorEspelho.Numero == args.Numero));

            if (notaFiscalFornecedorEspelho != null)
            {
                throw new Exception("Já existe uma Nota Fiscal de Fornecedor Espelho com o mesmo Emitente, Modelo, Série e Número.");
            }

            // The second lookup loads the five fields that make up a mirror's identity. The item
            // delete below needs them to target that mirror's items.
            notaFiscalFornecedorEspelho = new NotaFiscalFornecedorEspelhoVO();
            notaFiscalFornecedorEspelho =
                EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedorEspelho,
                    ExpressionList.New(
                        () => notaFiscalFornecedorEspelho.Numero,
                        () => notaFiscalFornecedorEspelho.Serie,
                        () => notaFiscalFornecedorEspelho.Modelo.Id,
                        () => notaFiscalFornecedorEspelho.Pessoa.Id,
                        () => notaFiscalFornecedorEspelho.Empresa.Id),
                    EntityUtils.GetCriteria(
                        () => notaFiscalFornecedorEspelho.Chave == args.Chave));

            if (notaFiscalFornecedorEspelho != null)
            {
                var notaFiscalFornecedorItemEspelho = new NotaFiscalFornecedorItemEspelhoVO();
                // The items are removed first and matched on all five key fields of their parent
                // mirror. The mirror itself is deleted afterwards. These deletes go through
                // EntityUtils and not through em.
                EntityUtils.DeleteSingleOperation(notaFiscalFornecedorItemEspelho,
                    DetachedCriteria.New(() => notaFiscalFornecedorItemEspelho.NotaFiscalFornecedorEspelho.Numero == notaFiscalFornecedorEspelho.Numero,
                    () => notaFiscalFornecedorItemEspelho.NotaFiscalFornecedorEspelho.Serie == notaFiscalFornecedorEspelho.Serie,
                    () => notaFiscalFornecedorItemEspelho.NotaFiscalFornecedorEspelho.Modelo.Id == notaFiscalFornecedorEspelho.Modelo.Id,
                    () => notaFiscalFornecedorItemEspelho.NotaFiscalFornecedorEspelho.Pessoa.Id == notaFiscalFornecedorEspelho.Pessoa.Id,
                    () => notaFiscalFornecedorItemEspelho.NotaFiscalFornecedorEspelho.Empresa.Id == notaFiscalFornecedorEspelho.Empresa.Id));

                EntityUtils.DeleteSingleOperation(notaFiscalFornecedorEspelho);
                // After a deletion, or when no mirror matched, the record is always built from a
                // new object, so nothing is carried over from the removed mirror.
                notaFiscalFornecedorEspelho = new NotaFiscalFornecedorEspelhoVO();
            }
            else
                notaFiscalFornecedorEspelho = new NotaFiscalFornecedorEspelhoVO();

            notaFiscalFornecedorEspelho.Empresa = args.Empresa;
            notaFiscalFornecedorEspelho.Pessoa = args.Pessoa;
            notaFiscalFornecedorEspelho.Modelo = args.Modelo;
            notaFiscalFornecedorEspelho.Serie = args.Serie;
            notaFiscalFornecedorEspelho.Numero = args.Numero;
            // Every mirror gets its own new operation. The operation is saved right before the
            // mirror at the end.
            notaFiscalFornecedorEspelho.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            notaFiscalFornecedorEspelho.Operacao.Descricao = "Nota Fiscal Fornecedor Espelho";
            notaFiscalFornecedorEspelho.Cfop = args.Cfop;
            notaFiscalFornecedorEspelho.Chave = args.Chave;
            notaFiscalFornecedorEspelho.DataEmissao = ConvertibleUtils.ToDateTime(args.DataEmissao);
            notaFiscalFornecedorEspelho.DataLancamento = ConvertibleUtils.ToDateTime(args.DataLancamento);
            notaFiscalFornecedorEspelho.DataSaida = ConvertibleUtils.ToDateTime(args.DataSaida);
            notaFiscalFornecedorEspelho.HoraSaida = ConvertibleUtils.ToTime(args.HoraSaida);
            // The emitter snapshot comes from the Pessoa object exactly as the caller passed it,
            // with no database lookup. Fields the caller did not fill stay empty on the mirror.
            notaFiscalFornecedorEspelho.EmitentePessoa = notaFiscalFornecedorEspelho.Pessoa;
            notaFiscalFornecedorEspelho.EmitenteApelidoFantasia = notaFiscalFornecedorEspelho.EmitentePessoa.ApelidoFantasia;
            notaFiscalFornecedorEspelho.EmitenteNomeRazao = notaFiscalFornecedorEspelho.EmitentePessoa.NomeRazao;
            notaFiscalFornecedorEspelho.EmitenteCpfCnpj = notaFiscalFornecedorEspelho.EmitentePessoa.CpfCnpj;
            notaFiscalFornecedorEspelho.EmitenteRgIe = notaFiscalFornecedorEspelho.EmitentePessoa.RgIe;
            notaFiscalFornecedorEspelho.EmitenteNomeRazao = notaFiscalFornecedorEspelho.EmitentePessoa.NomeRazao;
            notaFiscalFornecedorEspelho.Persisted = true;

            notaFiscalFornecedorEspelho.IsEstoqueConfirmado = false;
            em.Save(notaFiscalFornecedorEspelho.Operacao);
            em.Save(notaFiscalFornecedorEspelho);
            return notaFiscalFornecedorEspelho;
        }

        /// <summary>
        /// Counts how many different EAN values appear among the items of one note. Items that
        /// share an EAN count once, so ten lines of two products give 2. The note is matched on
        /// number, series, model, person and company. The query runs on its own manager and outside
        /// any transaction.
        /// </summary>
        public static int GetCountProdutos(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            var query =
                DBQuery.Select()
                    .Field(
                        DBAggregate.Aggregate(
                            AggregateFunction.COUNT_DISTINCT,
                            DBField.Field(() => notaFiscalFornecedorItem.Ean)))
                    .From(notaFiscalFornecedorItem)
                        .WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero))
                        .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie))
                        .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id))
                        .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
                        .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // Turns the query object into SQL text for the database this manager uses. Numero and
            // the three ids are bound as Int32 constants, while the series and model id are bound
            // as strings.
            string sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            // Runs the SQL and returns the single aggregate value as an int.
            int result = em.ExecuteScalar<int>(sql);
            return result;
        }
    }
}
