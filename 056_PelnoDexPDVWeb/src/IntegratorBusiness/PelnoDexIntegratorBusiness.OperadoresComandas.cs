/*
 * Static helpers that read or build persistence entities through an IEntityManager: users,
 * vendors, comandas, a comanda location and a client, plus two operations that record or clear
 * per-operator PDV load requests. Most lookups follow one pattern: create an empty entity, default
 * the field-projection list when the caller passes null, then query with a DetachedCriteria
 * written as lambdas over that same instance. The free-comanda lookups return the lowest-Id unused
 * comanda and, when there is none, insert one, derive its number and description from the
 * generated Id, and read it back as a view. The load-request operations open their own entity
 * manager and transaction, rolling back and rethrowing on any exception; every other method works
 * inside the caller's manager.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.PDV;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    /// <summary>
    /// Database entity helper methods.
    /// </summary>
    public static partial class PelnoDexIntegratorBusiness
    {
        #region Usuário / Operador

        /// <summary>
        /// The operator id is matched against the user's own Id. With the default projection only
        /// Id and EmpresaPadrao.Id are filled on the result.
        /// </summary>
        public static UsuarioVO GetUsuarioByOperadorId(IEntityManager em, double operadorId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            // The lambdas below capture this local and use its member paths to name the fields to
            // select and filter on, so the instance must exist before they are built.
            var usuario = new UsuarioVO();

            // A caller-supplied list replaces this default entirely rather than adding to it.
            expressions = expressions ?? ExpressionList.New
            (
                () => usuario.Id,
                () => usuario.EmpresaPadrao.Id
            );

            usuario = EntityUtils.GetEntityByCriteria(em, usuario, expressions,
                DetachedCriteria.New
                (
                    () => usuario.Id == operadorId
                ));

            return usuario;
        }

        /// <summary>
        /// Same lookup as GetUsuarioByOperadorId, but the single criterion is an equality on Login.
        /// </summary>
        public static UsuarioVO GetUsuario(IEntityManager em, string login, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var usuario = new UsuarioVO();

            expressions = expressions ?? ExpressionList.New
            (
                () => usuario.Id,
                () => usuario.EmpresaPadrao.Id
            );

            usuario = EntityUtils.GetEntityByCriteria(em, usuario, expressions,
                DetachedCriteria.New
                (
                    () => usuario.Login == login
                ));

            return usuario;
        }

        #endregion

        #region Vendedor / Frentista

        /// <summary>
        /// Bridges the other namespace's VendedorVO by passing only its Id; a null vendedor yields
        /// a null id, which the next overload turns into 0.
        /// </summary>
        public static VendedorVO NewVendedorLoaded(PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento.VendedorVO vendedor)
        {
            return NewVendedorLoaded(vendedor?.Id);
        }

        public static VendedorVO NewVendedorLoaded(double? vendedorId)
        {
            // A null id becomes 0, so the result is always an instance built by
            // EntityUtils.NewLoaded and never null.
            return EntityUtils.NewLoaded<VendedorVO>(vendedorId ?? 0);
        }

        public static FinanceiroPortadorVO NewPortadorLoaded(double? portadorId)
        {
            return EntityUtils.NewLoaded<FinanceiroPortadorVO>(portadorId ?? 0);
        }

        /// <summary>
        /// Both criteria must hold: the card identification matches and the vendor is flagged as a
        /// frentista. Vendors with the same card but without the flag are ignored.
        /// </summary>
        public static VendedorVO GetFrentista(IEntityManager em, string cartaoId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var vendedor = new VendedorVO();

            expressions = expressions ?? ExpressionList.New
            (
                () => vendedor.Id
            );

            // Fetches all matches instead of one so that duplicates can be detected below.
            var frentistas = em.GetAllArray(vendedor, expressions,
                DetachedCriteria.New
                (
                    () => vendedor.IdentificacaoPostoCombustivel == cartaoId,
                    () => vendedor.IsFrentistaPostoCombustivel == true
                ));

            // Zero matches returns null, one match returns that vendor, and two or more throw with
            // the card id in the message.
            if (frentistas.Length > 1)
            {
                throw new System.InvalidOperationException($"Duplicidade na identificação '{cartaoId}' de frentista no Sistema Gestor.");
            }

            var frentista = frentistas.FirstOrDefault();

            return frentista;
        }

        #endregion

        #region PDV / Integrador

        /// <summary>
        /// Envia os cadastros de configurações iniciais para o PDV.
        /// </summary>
        public static void GerarCargaOperadores(IList<OperadorCarga> operadoresCarga)
        {
            // A private entity manager keeps this work out of any caller's transaction.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // All listed operators are written in one transaction, so a failure on any of
                    // them undoes the deletes and saves already done for the others.
                    em.BeginTransaction();

                    // Limpar solicitações de carga anteriores (enviada ou não pelo PDV) para este operador.
                    foreach (var operadorCarga in operadoresCarga)
                    {
                        // The same instance first anchors the delete criteria and is then filled
                        // and saved as the new request.
                        var cargaElretec = new OperadorCargaPdvVO();

                        // Deleting before saving leaves one request per operator after commit; if
                        // an operator id appears twice in the list, the second iteration deletes
                        // the first row and only the last flags remain.
                        em.Delete(cargaElretec, DetachedCriteria.New
                        (
                            () => cargaElretec.Usuario.Id == operadorCarga.OperadorId
                        ));

                        cargaElretec.Usuario = PelnoDexIntegratorBusiness.NewUsuarioLoaded(operadorCarga.OperadorId);
                        cargaElretec.Configuracoes = operadorCarga.IsReceberConfiguracoes;
                        cargaElretec.Produtos = operadorCarga.IsReceberProdutos;
                        cargaElretec.Clientes = operadorCarga.IsReceberClientes;
                        cargaElretec.IsApenasAlterados = operadorCarga.IsRecebimentoParcial;

                        // Saves with the four flags copied from the OperadorCarga item.
                        em.Save(cargaElretec);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    // Undoes every delete and save made in this call before the original exception
                    // is rethrown.
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Envia a confirmação de que o PDV recebeu os cadastros enviados e pode substituir os dados armazenados localmente.
        /// <br />Operação deve ser feita depois da confirmação pelo operador que a carga foi recebida e ele pode perder os dados antigos.
        /// </summary>
        public static void ConfirmarRecebimentoCargaOperador(double operadorId)
        {
            // Removes every load request of the operator in its own transaction, with the same
            // rollback-and-rethrow handling as GerarCargaOperadores.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    var operadorCarga = new OperadorCargaPdvVO();

                    em.BeginTransaction();
                    em.Delete(operadorCarga, DetachedCriteria.New
                    (
                        () => operadorCarga.Usuario.Id == operadorId
                    ));

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        #endregion

        #region Comanda

        /// <summary>
        /// Converts the company id through NewEmpresaLoaded and delegates to the overload that
        /// takes an EmpresaVO.
        /// </summary>
        public static ComandaVO NewComandaLoaded(object comandaId, string descricao = null, double? empresaId = null)
        {
            return NewComandaLoaded(comandaId, descricao, NewEmpresaLoaded(empresaId));
        }

        public static ComandaVO NewComandaLoaded(object comandaId, string descricao = null, EmpresaVO empresa = null)
        {
            // Descricao and Empresa are assigned exactly as passed, null included.
            var obj = EntityUtils.NewLoaded<ComandaVO>(comandaId);
            obj.Descricao = descricao;
            obj.Empresa = empresa;

            return obj;
        }

        /// <summary>
        /// Filtering by company as well as Id means an Id belonging to another company finds no
        /// match.
        /// </summary>
        public static ComandaVO GetComanda(IEntityManager em, double empresaId, double comandaId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var comanda = new ComandaVO();

            expressions = expressions ?? ExpressionList.New
            (
                () => comanda.Id,
                () => comanda.Descricao,
                () => comanda.Empresa.Id
            );

            comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions,
                DetachedCriteria.New
                (
                    () => comanda.Empresa.Id == empresaId,
                    () => comanda.Id == comandaId
                ));

            return comanda;
        }

        /// <summary>
        /// View variant; the default projection also loads the attached Atendimento, its Cliente
        /// and its Empresa ids.
        /// </summary>
        public static ComandaVW GetComandaVW(IEntityManager em, double empresaId, double comandaId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var comanda = new ComandaVW();

            expressions = expressions ?? ExpressionList.New
            (
                () => comanda.Id,
                () => comanda.Descricao,
                () => comanda.Empresa.Id,
                () => comanda.Atendimento.Id,
                () => comanda.Atendimento.Cliente.Id,
                () => comanda.Atendimento.Empresa.Id
            );

            comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions,
                DetachedCriteria.New
                (
                    () => comanda.Empresa.Id == empresaId,
                    () => comanda.Id == comandaId
                ));

            return comanda;
        }

        /// <summary>
        /// A comanda counts as free here when it is in the company, not delivery, not blocked, has
        /// no Atendimento and no exclusive client. Ordering by Id with Max(1) returns the lowest
        /// such Id.
        /// </summary>
        public static ComandaVW GetAnyComandaFastFoodLivre(IEntityManager em, double empresaId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var comanda = new ComandaVW();

            expressions = expressions ?? ExpressionList.New
            (
                () => comanda.Id,
                () => comanda.Descricao,
                () => comanda.Empresa.Id
            );

            comanda = QueryCommand.Of(em, comanda)
                .Select(expressions)
                .Where(DetachedCriteria.New(
                    () => comanda.Empresa.Id == empresaId,
                    () => comanda.IsEntrega == false,
                    () => comanda.IsBloqueado == false,
                    () => comanda.Atendimento.Id == null,
                    () => comanda.ClienteExlusivo.Id == null
                ))
                .OrderBy(OrderBy.New(() => comanda.Id))
                .Max(1)
                .ToList<ComandaVW>()
                .FirstOrDefault();

            // Cria uma nova comanda quando não tem uma livre.
            if (comanda == null)
            {
                // Runs on the caller's entity manager, so the insert joins whatever transaction
                // the caller has open.
                var comandaCadastro = new ComandaVO();

                comandaCadastro.Empresa = NewEmpresaLoaded(empresaId);
                comandaCadastro.Descricao = "Comanda";
                // Placeholder, since the real number is taken from the Id, which is only known
                // after the first save.
                comandaCadastro.Numero = "0";
                comandaCadastro.IsBloqueado = false;
                comandaCadastro.IsEntrega = false;

                em.Save(comandaCadastro);

                // For a generated Id of 57 this gives Numero "57" and Descricao "Comanda 57".
                comandaCadastro.Numero = comandaCadastro.Id.ToString();
                comandaCadastro.Descricao = $"{comandaCadastro.Descricao} {comandaCadastro.Id}";

                // The second save writes only the two fields derived from the Id.
                em.Save(comandaCadastro, new Expression<System.Func<object>>[]
                {
                    () => comandaCadastro.Numero,
                    () => comandaCadastro.Descricao
                });

                comanda = new ComandaVW();

                // Reads the new row back by key with the same projection as the query, so both
                // paths return a ComandaVW of the same shape.
                comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions,
                    DetachedCriteria.NewFromKeys(comanda, EntityUtils.SerializeFirstKeyValue(comandaCadastro.Id)));
            }

            return comanda;
        }

        /// <summary>
        /// Same flow as GetAnyComandaFastFoodLivre, but requires IsEntrega true and does not filter
        /// on an exclusive client.
        /// </summary>
        public static ComandaVW GetAnyComandaDeliveryLivre(IEntityManager em, double empresaId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var comanda = new ComandaVW();

            expressions = expressions ?? ExpressionList.New
            (
                () => comanda.Id,
                () => comanda.Descricao,
                () => comanda.Empresa.Id
            );

            comanda = QueryCommand.Of(em, comanda)
                .Select(expressions)
                .Where(DetachedCriteria.New(
                    () => comanda.Empresa.Id == empresaId,
                    () => comanda.IsEntrega == true,
                    () => comanda.IsBloqueado == false,
                    () => comanda.Atendimento.Id == null
                ))
                .OrderBy(OrderBy.New(() => comanda.Id))
                .Max(1)
                .ToList<ComandaVW>()
                .FirstOrDefault();

            // Cria uma nova comanda quando não tem uma livre.
            if (comanda == null)
            {
                var comandaCadastro = new ComandaVO();

                comandaCadastro.Empresa = NewEmpresaLoaded(empresaId);
                comandaCadastro.Descricao = "Comanda Delivery";
                comandaCadastro.Numero = "0";
                comandaCadastro.IsBloqueado = false;
                comandaCadastro.IsEntrega = true;

                em.Save(comandaCadastro);

                comandaCadastro.Numero = comandaCadastro.Id.ToString();
                // For a generated Id of 12 this gives Numero "12" and Descricao "Comanda Delivery
                // 12".
                comandaCadastro.Descricao = $"{comandaCadastro.Descricao} {comandaCadastro.Id}";

                em.Save(comandaCadastro, new Expression<System.Func<object>>[]
                {
                    () => comandaCadastro.Numero,
                    () => comandaCadastro.Descricao
                });

                comanda = new ComandaVW();

                comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions,
                    DetachedCriteria.NewFromKeys(comanda, EntityUtils.SerializeFirstKeyValue(comandaCadastro.Id)));
            }

            return comanda;
        }

        #endregion

        #region Localização da Comanda

        /// <summary>
        /// Lookup by company and Id, following the same pattern as GetComanda.
        /// </summary>
        public static LocalizacaoComandaVO GetLocalizacaoComanda(IEntityManager em, double empresaId, double localizacaoComandaId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var localizacaoComanda = new LocalizacaoComandaVO();

            expressions = expressions ?? ExpressionList.New
            (
                () => localizacaoComanda.Id,
                () => localizacaoComanda.Descricao,
                () => localizacaoComanda.Empresa.Id
            );

            localizacaoComanda = EntityUtils.GetEntityByCriteria(em, localizacaoComanda, expressions,
                DetachedCriteria.New
                (
                    () => localizacaoComanda.Empresa.Id == empresaId,
                    () => localizacaoComanda.Id == localizacaoComandaId
                ));

            return localizacaoComanda;
        }

        #endregion

        #region Cliente

        /// <summary>
        /// Builds the client view through EntityUtils.NewLoaded with the id passed unchanged.
        /// </summary>
        public static ClienteVW NewClienteVwLoaded(object clienteId)
        {
            return EntityUtils.NewLoaded<ClienteVW>(clienteId);
        }

        /// <summary>
        /// The default projection loads only the Pessoa identity fields: id, name, CPF/CNPJ, RG/IE
        /// and IeProdutor.
        /// </summary>
        public static ClienteVW GetCliente(IEntityManager em, double clienteId, IEnumerable<Expression<System.Func<object>>> expressions = null)
        {
            var cliente = new ClienteVW();

            expressions = expressions ?? ExpressionList.New
            (
                () => cliente.Pessoa.Id,
                () => cliente.Pessoa.NomeRazao,
                () => cliente.Pessoa.CpfCnpj,
                () => cliente.Pessoa.RgIe,
                () => cliente.Pessoa.IeProdutor
            );

            // Delegates to ClienteBusiness.GetCliente, which takes the entity manager as its
            // second argument.
            cliente = PelnoDex.Business.Cadastros.Cliente.ClienteBusiness.GetCliente(clienteId, em, expressions);

            return cliente;
        }

        #endregion
    }
}
