/*
 * Creates and moves deliveries ("entregas") of a sale through their states, persisting each change
 * through an IEntityManager. New deliveries start as Incompleto, with recipient, address and phone
 * copied from the attendance or from the client's default records. Each delivery item links to an
 * attendance item and marks it for delivery. The delivery moves to SaiuParaEntrega, Concluido or
 * Cancelado, and its items follow as Pendente to SaiuParaEntrega to Entregue, or to Cancelado.
 * Most operations have a public overload that opens its own entity manager and transaction, and an
 * overload taking an existing IEntityManager, so several steps can share one transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Atendimento.Entrega;
using System;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Business.Operacoes.Atendimento.Entrega
{
    /// <summary>
    /// Stateless helpers. Each transactional pair follows one shape: the wrapper begins a
    /// transaction, calls the em overload, commits, and on any exception rolls back and rethrows.
    /// The em overloads never begin or commit a transaction, so the caller decides when the work
    /// becomes durable.
    /// </summary>
    public static class EntregaBusiness
    {
        /// <summary>
        /// Public entry point that builds and saves a delivery for the sale in a transaction of its
        /// own; see the private overload for how the fields are filled.
        /// </summary>
        public static EntregaVO NovaEntrega(VendaVO venda, UsuarioVO usuario, EmpresaVO empresa)
        {
            //Data
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // The delivery and its operation are saved here but only become permanent at
                    // the commit below.
                    var entrega = NovaEntrega(em, venda, usuario, empresa);

                    em.CommitTransaction();

                    return entrega;
                }
                catch
                {
                    // Rolling back first discards both the operation and the delivery rows, then
                    // the bare throw passes the original exception and stack trace to the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the delivery inside the caller's transaction: generates an operation, loads the
        /// attendance fields of the sale, fills recipient, address and phone, and saves operation
        /// and delivery. It does not commit, so GerarEntregaPorVenda can add items to the same
        /// delivery before committing.
        /// </summary>
        private static EntregaVO NovaEntrega(IEntityManager em, VendaVO venda, UsuarioVO usuario, EmpresaVO empresa)
        {
            //Gerando uma Nova Operação
            var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true) as OperacaoVO;
            // The description embeds the sale id, e.g. sale 42 gives "Nova entrega da venda[42]".
            operacao.Descricao = string.Format("Nova entrega da venda[{0}]", venda.Id);

            //Carrega os campos do atendimento
            var vendaVO = new VendaVO();
            // vendaVO only serves as a template for the property expressions; the loaded entity is
            // assigned back to venda, and all later reads of venda.Atendimento use these fields.
            venda = venda.FillEntity(em, ExpressionList.New(() => vendaVO.Atendimento.Id,
                                                            () => vendaVO.Atendimento.Empresa.Id,
                                                            () => vendaVO.Atendimento.Cliente.Id,
                                                            () => vendaVO.Atendimento.Cliente.Pessoa.Id,
                                                            () => vendaVO.Atendimento.Cliente.Pessoa.NomeRazao,
                                                            () => vendaVO.Atendimento.Comprador,
                                                            () => vendaVO.Atendimento.Observacoes,
                                                            () => vendaVO.Atendimento.Fone,
                                                            () => vendaVO.Atendimento.EnderecoTipo.Id,
                                                            () => vendaVO.Atendimento.EnderecoTipo.Descricao,
                                                            () => vendaVO.Atendimento.EnderecoCep,
                                                            () => vendaVO.Atendimento.EnderecoLogradouro,
                                                            () => vendaVO.Atendimento.EnderecoNumero,
                                                            () => vendaVO.Atendimento.EnderecoComplemento,
                                                            () => vendaVO.Atendimento.EnderecoBairro.Id,
                                                            () => vendaVO.Atendimento.EnderecoBairro.Nome,
                                                            () => vendaVO.Atendimento.EnderecoMunicipio.Id,
                                                            () => vendaVO.Atendimento.EnderecoMunicipio.Nome,
                                                            () => vendaVO.Atendimento.EnderecoMunicipio.Sigla,
                                                            () => vendaVO.Atendimento.EnderecoDistrito));

            // Alias of venda.Atendimento taken after the reload, so it carries the fields just
            // loaded.
            var atendimento = venda.Atendimento;

            var consumidorGeral = new ClienteVW();
            // Only the Id of the generic consumer client is requested, which is what the
            // comparison below needs.
            var clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, empresa, ExpressionList.New(() => consumidorGeral.Id), false);

            //Cria a nova entrega
            var entrega = new EntregaVO();
            entrega.Operacao = operacao;
            entrega.Atendimento = venda.Atendimento;
            entrega.Cliente = venda.Atendimento.Cliente;
            // The delivery date is stamped at creation; SalvarItemEntrega later copies it onto
            // each attendance item.
            entrega.DataEntrega = DateTime.Now;
            // Every new delivery starts as Incompleto, the state HasEntregaIncompleta counts.
            entrega.Estado = EntregaEstadoEnum.Incompleto;

            //Caso o cliente for o Consumidor Geral, pega o endereço e informações do atendimento
            if (ClienteBusiness.IsClienteConsumidor(venda.Atendimento.Cliente, clienteConsumidorGeral))
            {
                // For the generic consumer the buyer typed on the attendance is the recipient, and
                // the address comes from the attendance fields loaded above instead of a person
                // record, so PessoaEndereco stays null.
                entrega.Destinatario = venda.Atendimento.Comprador;
                entrega.PessoaEndereco = null;
                entrega.EnderecoTipo = atendimento.EnderecoTipo;
                entrega.EnderecoCep = atendimento.EnderecoCep;
                // The attendance street (Logradouro) is stored in the delivery's EnderecoDescricao
                // field.
                entrega.EnderecoDescricao = atendimento.EnderecoLogradouro;
                entrega.EnderecoNumero = atendimento.EnderecoNumero;
                entrega.EnderecoComplemento = atendimento.EnderecoComplemento;
                entrega.EnderecoBairro = atendimento.EnderecoBairro;
                entrega.EnderecoMunicipio = atendimento.EnderecoMunicipio;
                entrega.EnderecoDistrito = atendimento.EnderecoDistrito;
            }
            else
            {
                // A registered client receives the delivery under the person's name or company
                // name.
                entrega.Destinatario = venda.Atendimento.Cliente.Pessoa.NomeRazao;

                //Pessoa Endereco
                var pessoaEnderecoVO = new PessoaEnderecoVO();
                // Fetches the person's address flagged Padrao, loading only the listed columns;
                // when none exists the result is null and every ?. assignment below leaves the
                // address fields null.
                var pessoaEnderecoVO_retorno = EntityUtils.GetEntityByCriteria(em, pessoaEnderecoVO,
                                                                               ExpressionList.New(() => pessoaEnderecoVO.Id,
                                                                                                  () => pessoaEnderecoVO.EnderecoTipo.Id,
                                                                                                  () => pessoaEnderecoVO.Cep,
                                                                                                  () => pessoaEnderecoVO.Descricao,
                                                                                                  () => pessoaEnderecoVO.Numero,
                                                                                                  () => pessoaEnderecoVO.Complemento,
                                                                                                  () => pessoaEnderecoVO.Bairro.Id,
                                                                                                  () => pessoaEnderecoVO.Municipio.Id,
                                                                                                  () => pessoaEnderecoVO.Distrito),
                                                                               DetachedCriteria.New(() => pessoaEnderecoVO.Pessoa.Id == venda.Atendimento.Cliente.Pessoa.Id,
                                                                                                    () => pessoaEnderecoVO.Padrao == true));

                //Pessoa Fone
                var pessoaFoneVO = new PessoaFoneVO();
                // Same lookup for the person's default phone, loading only its id and number.
                var pessoaFoneVO_retorno = EntityUtils.GetEntityByCriteria(em, pessoaFoneVO,
                                                                           ExpressionList.New(() => pessoaFoneVO.Id,
                                                                                              () => pessoaFoneVO.Fone),
                                                                           DetachedCriteria.New(() => pessoaFoneVO.Pessoa.Id == venda.Atendimento.Cliente.Pessoa.Id,
                                                                                                () => pessoaFoneVO.Padrao == true));

                // Both the link to the address record and a copy of its values are kept on the
                // delivery.
                entrega.PessoaEndereco = pessoaEnderecoVO_retorno;
                entrega.EnderecoTipo = pessoaEnderecoVO_retorno?.EnderecoTipo;
                entrega.EnderecoCep = pessoaEnderecoVO_retorno?.Cep;
                entrega.EnderecoDescricao = pessoaEnderecoVO_retorno?.Descricao;
                entrega.EnderecoNumero = pessoaEnderecoVO_retorno?.Numero;
                entrega.EnderecoComplemento = pessoaEnderecoVO_retorno?.Complemento;
                entrega.EnderecoBairro = pessoaEnderecoVO_retorno?.Bairro;
                entrega.EnderecoMunicipio = pessoaEnderecoVO_retorno?.Municipio;
                entrega.EnderecoDistrito = pessoaEnderecoVO_retorno?.Distrito;
                entrega.Fone = pessoaFoneVO_retorno;
                // Stores digits only, e.g. "(11) 5555-0000" becomes "1155550000"; null when the
                // person has no default phone.
                entrega.TelefoneNumero = pessoaFoneVO_retorno != null ? pessoaFoneVO_retorno.Fone.OnlyNumericChars() : null;
            }

            //Caso o atendimento possuir Telefone, deve usar este telefone para entrega
            if (!StringUtils.IsEmpty(atendimento.Fone))
            {
                // A phone typed on the attendance overrides whichever phone either branch chose,
                // and the link to the person's phone record is cleared so only the typed number
                // remains.
                entrega.Fone = null;
                entrega.TelefoneNumero = venda.Atendimento.Fone.OnlyNumericChars();
            }

            //Salvando
            em.Save(operacao);
            // The operation is saved first because the delivery refers to it.
            em.Save(entrega);

            return entrega;
        }

        /// <summary>
        /// Reports whether the sale's attendance already has a delivery in Incompleto state for the
        /// same company. It opens its own entity manager and runs a read-only count without a
        /// transaction.
        /// </summary>
        public static bool HasEntregaIncompleta(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                //Atualiza o Atendimento da Venda
                if (venda == null || venda.Atendimento == null || !venda.Atendimento.Id.HasValue ||
                    venda == null || venda.Atendimento == null || venda.Atendimento.Empresa == null || !venda.Atendimento.Empresa.Id.HasValue)
                {
                    // When the attendance id or company id is missing, those two ids are loaded
                    // onto venda before the query uses them.
                    var vendaVO = new VendaVO();
                    venda = venda.FillEntity(ExpressionList.New(() => vendaVO.Atendimento.Id,
                                                                () => vendaVO.Atendimento.Empresa.Id));
                }

                var entrega = new EntregaVO();

                // Builds SELECT COALESCE(COUNT(id), 0) over deliveries filtered by attendance id,
                // company id and state Incompleto; COALESCE keeps the scalar at zero rather than
                // null.
                DBSelectQuery dbSelect = DBQuery.Select()
                                                .Field(DBFunction.Coalesce(DBAggregate.Count(DBField.Field(() => entrega.Id)), DBConst.Decimal(0M)))
                                                .From(entrega)
                                                .WhereField(entrega.TableAttribute.Name, () => entrega.Atendimento.Id, Compare.Equal, DBConst.Int32(venda.Atendimento.Id))
                                                .AndWhere(entrega.TableAttribute.Name, () => entrega.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(venda.Atendimento.Empresa.Id))
                                                .AndWhere(entrega.TableAttribute.Name, () => entrega.Estado, Compare.Equal, DBConst.Int32(EntregaEstadoEnum.Incompleto));

                // The SQL text is generated with the entity manager's builder, so it follows that
                // database's dialect.
                var sql = dbSelect.ToSQLString(em.DatabaseSqlBuilder(), false);

                var count = DataUtils.ExecuteScalar<Decimal>(em, sql);

                // E.g. one incomplete delivery gives 1 and true; none gives 0 and false.
                return count > 0;
            }
        }

        /// <summary>
        /// Counts only the delivery's items still in Pendente, not all of its items; items already
        /// sent, delivered or cancelled are left out.
        /// </summary>
        public static Int32 CountEntregaItens(EntregaVO entrega)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var entregaItem = new EntregaItemVO();

                // Same COALESCE(COUNT) pattern as HasEntregaIncompleta, filtered by delivery id
                // and item state.
                DBSelectQuery dbSelect = DBQuery.Select()
                                                .Field(DBFunction.Coalesce(DBAggregate.Count(DBField.Field(() => entregaItem.Id)), DBConst.Decimal(0M)))
                                                .From(entregaItem)
                                                .WhereField(entregaItem.TableAttribute.Name, () => entregaItem.Entrega.Id, Compare.Equal, DBConst.Int32(entrega.Id))
                                                .AndWhere(entregaItem.TableAttribute.Name, () => entregaItem.Estado, Compare.Equal, DBConst.Int32(EntregaItemEstadoEnum.Pendente));

                var sql = dbSelect.ToSQLString(em.DatabaseSqlBuilder(), false);

                var count = DataUtils.ExecuteScalar<Decimal>(em, sql);

                // The decimal scalar is converted to an integer, e.g. 3 pending items gives 3M and
                // then 3.
                return count.ToInteger();
            }
        }

        /// <summary>
        /// Creates a delivery holding every valid attendance item flagged for delivery, then copies
        /// the attendance vehicle and courier onto it, all in one transaction. It returns null both
        /// when no item qualifies and when any step throws.
        /// </summary>
        public static EntregaVO GerarEntregaPorVenda(VendaVO venda, UsuarioVO usuario, EmpresaVO empresa)
        {
            //Data
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    //Carrega os itens
                    var atendimentoItemVO = new AtendimentoItemVO();
                    // Selects the attendance items of this attendance and company that are Valido
                    // and have IsEntrega set, loading only id, quantity and the vehicle and
                    // courier ids.
                    var atendimentoItems = em.GetAllList(atendimentoItemVO,
                                                         ExpressionList.New(() => atendimentoItemVO.Id,
                                                                            () => atendimentoItemVO.Quantidade,
                                                                            () => atendimentoItemVO.Atendimento.Veiculo.Id,
                                                                            () => atendimentoItemVO.Atendimento.Entregador.Id),
                                                         DetachedCriteria.New(() => atendimentoItemVO.Atendimento.Id == venda.Atendimento.Id,
                                                                              () => atendimentoItemVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                                                                              () => atendimentoItemVO.IsEntrega == true,
                                                                              () => atendimentoItemVO.Estado == AtendimentoItemEstadoEnum.Valido));

                    //Caso não haja item, cancela a operação
                    if (atendimentoItems.Count < 1)
                    {
                        // Returning here, before NovaEntrega runs, means no operation or delivery
                        // is saved and the transaction is never committed.
                        return null;
                    }

                    //Gera uma nova entrega
                    var entrega = EntregaBusiness.NovaEntrega(em, venda, usuario, empresa);

                    //Percorrerá os itens que devem ser enviadas para geração posterior de nota
                    foreach (var atendimentoItem in atendimentoItems)
                    {
                        //Executa a rotina para ser salvo os itens de entrega
                        EntregaBusiness.SalvarItemEntrega(em, atendimentoItem.Quantidade, atendimentoItem.PrimaryKey, entrega.PrimaryKey, usuario);
                    }

                    //Fazer o comando no banco de dados para que fique consistente para busca dos dados poterior
                    em.FlushTransaction();

                    //Veículo e entregador da entrega são os mesmos do atendimento
                    var vendaVO = new VendaVO();
                    // The reload goes through the same em after the flush, so it reads within the
                    // open transaction.
                    venda = venda.FillEntity(em, ExpressionList.New(() => vendaVO.Atendimento.Veiculo.Id,
                                                                    () => vendaVO.Atendimento.Entregador.Id));

                    // Vehicle and courier are set only after the items are saved, so the delivery
                    // is saved twice in this method.
                    entrega.Veiculo = venda.Atendimento.Veiculo;
                    entrega.Entregador = venda.Atendimento.Entregador;
                    // This second save lists only Veiculo and Entregador, on top of the delivery
                    // already saved by NovaEntrega.
                    em.Save(entrega, () => entrega.Veiculo,
                                     () => entrega.Entregador);

                    em.CommitTransaction();

                    return entrega;
                }
                catch
                {
                    // Any failure undoes the operation, the delivery and every item written above.
                    em.RollbackTransaction();
                    // Unlike the other wrappers this one does not rethrow, so a null result covers
                    // both no eligible items and a failed transaction.
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds one item to an existing delivery in its own transaction, identified by the primary
        /// keys of the attendance item and the delivery.
        /// </summary>
        public static void SalvarItemEntrega(decimal quantidade, string atendimentoItemPrimarykey, string entregaPrimarykey, UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Delegates to the em overload, which both marks the attendance item and
                    // creates the delivery item.
                    EntregaBusiness.SalvarItemEntrega(em, quantidade, atendimentoItemPrimarykey, entregaPrimarykey, usuario);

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
        /// Links an attendance item to a delivery: the attendance item takes the delivery date and
        /// the IsEntrega flag, and a new delivery item is created as Pendente with the quantity
        /// given. Runs inside the caller's transaction.
        /// </summary>
        public static void SalvarItemEntrega(IEntityManager em, decimal quantidade, string atendimentoItemPrimarykey, string entregaPrimarykey, UsuarioVO usuario)
        {
            var entregaItemVO = new EntregaItemVO();
            var entregaVO = new EntregaVO();

            // The delivery is identified by key and then filled with only DataEntrega, the one
            // field used below.
            entregaVO.SetPrimaryKey(entregaPrimarykey);
            entregaVO = entregaVO.FillEntity(em, ExpressionList.New(() => entregaVO.DataEntrega));

            var atendimentoItemVO = new AtendimentoItemVO();
            atendimentoItemVO.SetPrimaryKey(atendimentoItemPrimarykey);
            // The attendance item is not read from the database; it is built from its key and
            // marked loaded, and the save below lists only DataEntrega and IsEntrega.
            atendimentoItemVO.MakeLoaded();

            //Atualiza o item do atendimento
            atendimentoItemVO.DataEntrega = entregaVO.DataEntrega;
            atendimentoItemVO.IsEntrega = true;

            entregaItemVO.Entrega = entregaVO;
            entregaItemVO.AtendimentoItem = atendimentoItemVO;
            entregaItemVO.Quantidade = quantidade;
            // Pendente is the state EnviarAllEntregaItem picks up and CountEntregaItens counts.
            entregaItemVO.Estado = EntregaItemEstadoEnum.Pendente;
            entregaItemVO.DataIncluido = DateTime.Now;
            entregaItemVO.UsuarioIncluido = usuario;

            // The attendance item is saved with its two changed fields before the new delivery
            // item is saved in full.
            em.Save(atendimentoItemVO,
                    () => atendimentoItemVO.DataEntrega,
                    () => atendimentoItemVO.IsEntrega);
            em.Save(entregaItemVO);
        }

        /// <summary>
        /// Cancels all open items of a delivery in its own transaction.
        /// </summary>
        public static void RemoveAllItemEntrega(string entregaPrimarykey, UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EntregaBusiness.RemoveAllItemEntrega(em, entregaPrimarykey, usuario);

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
        /// Cancels every item of the delivery that is Pendente, SaiuParaEntrega or Devolvida; items
        /// already Entregue or Cancelado are left as they are. Each one goes through
        /// RemoveItemEntrega in the caller's transaction.
        /// </summary>
        public static void RemoveAllItemEntrega(IEntityManager em, string entregaPrimarykey, UsuarioVO usuario)
        {
            var entregaVO = new EntregaVO();
            // Only the key is set; the delivery's Id is read from it in the criteria below.
            entregaVO.SetPrimaryKey(entregaPrimarykey);

            //Data
            var entregaItemVO = new EntregaItemVO();

            //Detached Criteria
            var detachedCriteria = DetachedCriteria.New(() => entregaItemVO.Entrega.Id == entregaVO.Id);
            // The three states form an OR group that is ANDed with the delivery filter, so items
            // of other deliveries never match.
            detachedCriteria.AndDisjunction(() => entregaItemVO.Estado == EntregaItemEstadoEnum.Pendente,
                                            () => entregaItemVO.Estado == EntregaItemEstadoEnum.SaiuParaEntrega,
                                            () => entregaItemVO.Estado == EntregaItemEstadoEnum.Devolvida);

            // Only the item id and its attendance item id are loaded, which is what
            // RemoveItemEntrega needs to update both rows.
            var entregaItens = em.GetAllList(entregaItemVO,
                                             ExpressionList.New(() => entregaItemVO.Id,
                                                                () => entregaItemVO.AtendimentoItem.Id),
                                             detachedCriteria);

            // Items are cancelled one at a time through the same em, so a failure on any item
            // rolls back all of them in the wrapper.
            foreach (EntregaItemVO entregaItem in entregaItens)
            {
                EntregaBusiness.RemoveItemEntrega(em, entregaItem, usuario);
            }
        }

        /// <summary>
        /// Cancels a single delivery item in its own transaction.
        /// </summary>
        public static void RemoveItemEntrega(EntregaItemVO entregaItem, UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EntregaBusiness.RemoveItemEntrega(em, entregaItem, usuario);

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
        /// Reverses SalvarItemEntrega: clears the attendance item's delivery date and IsEntrega
        /// flag, and marks the delivery item Cancelado with time and user. The item must carry an
        /// AtendimentoItem with its id, as RemoveAllItemEntrega loads it.
        /// </summary>
        public static void RemoveItemEntrega(IEntityManager em, EntregaItemVO entregaItem, UsuarioVO usuario)
        {
            // The attendance item is marked loaded and saved without being read first.
            entregaItem.AtendimentoItem.MakeLoaded();
            entregaItem.AtendimentoItem.DataEntrega = null;
            entregaItem.AtendimentoItem.IsEntrega = false;

            entregaItem.MakeLoaded();
            // The item is marked Cancelado; a cancelled item matches none of the state filters in
            // this class.
            entregaItem.Estado = EntregaItemEstadoEnum.Cancelado;
            entregaItem.DataCancelado = DateTime.Now;
            entregaItem.UsuarioCancelado = usuario;

            // The attendance item is saved before the delivery item, each with only its listed
            // fields.
            em.Save(entregaItem.AtendimentoItem,
                    () => entregaItem.AtendimentoItem.DataEntrega,
                    () => entregaItem.AtendimentoItem.IsEntrega);
            em.Save(entregaItem,
                    () => entregaItem.Estado,
                    () => entregaItem.DataCancelado);
        }

        /// <summary>
        /// Marks a delivery as sent in its own transaction.
        /// </summary>
        public static void EnviarEntrega(EntregaVO entrega, UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EntregaBusiness.EnviarEntrega(em, entrega, usuario);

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
        /// Sets the delivery to SaiuParaEntrega with time and user, then moves its Pendente items
        /// to SaiuParaEntrega in the same transaction.
        /// </summary>
        public static void EnviarEntrega(IEntityManager em, EntregaVO entrega, UsuarioVO usuario)
        {
            entrega.Estado = EntregaEstadoEnum.SaiuParaEntrega;
            entrega.DataSaidaEntrega = DateTime.Now;
            entrega.UsuarioSaidaEntrega = usuario;
            em.Save(entrega,
                    () => entrega.Estado,
                    () => entrega.DataSaidaEntrega);

            //Envia todas os items da entrega
            EnviarAllEntregaItem(em, entrega, usuario);
        }

        /// <summary>
        /// Completes a delivery in its own transaction.
        /// </summary>
        public static void ConcluirEntrega(EntregaVO entrega, UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EntregaBusiness.ConcluirEntrega(em, entrega, usuario);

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
        /// Sets the delivery to Concluido and moves only items in SaiuParaEntrega to Entregue; e.g.
        /// completing a delivery that was never sent leaves its items Pendente.
        /// </summary>
        public static void ConcluirEntrega(IEntityManager em, EntregaVO entrega, UsuarioVO usuario)
        {
            entrega.Estado = EntregaEstadoEnum.Concluido;
            entrega.DataConcluido = DateTime.Now;
            entrega.UsuarioConcluido = usuario;
            em.Save(entrega,
                    () => entrega.Estado,
                    () => entrega.DataConcluido);

            //Conclui todos os items da entrega
            ConcluirAllEntregaItem(em, entrega, usuario);
        }

        /// <summary>
        /// Cancels a delivery and its open items in its own transaction.
        /// </summary>
        public static void CancelarEntrega(EntregaVO entrega, UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EntregaBusiness.CancelarEntrega(em, entrega, usuario);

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
        /// Marks the delivery Cancelado with time and user, then cancels its open items.
        /// </summary>
        public static void CancelarEntrega(IEntityManager em, EntregaVO entrega, UsuarioVO usuario)
        {
            entrega.Estado = EntregaEstadoEnum.Cancelado;
            entrega.DataCancelado = DateTime.Now;
            entrega.UsuarioCancelado = usuario;
            em.Save(entrega,
                    () => entrega.Estado,
                    () => entrega.DataCancelado,
                    () => entrega.UsuarioCancelado);

            // Using the same em keeps the delivery cancellation and the item cancellations in one
            // transaction, committed or rolled back together.
            EntregaBusiness.RemoveAllItemEntrega(em, entrega.PrimaryKey, usuario);
        }

        /// <summary>
        /// Loads the ids of the delivery's Pendente items and sends each one; items in other states
        /// are not touched.
        /// </summary>
        private static void EnviarAllEntregaItem(IEntityManager em, EntregaVO entrega, UsuarioVO usuario)
        {
            //Data
            var entregaItemVO = new EntregaItemVO();

            var entregaItens = em.GetAllList(entregaItemVO,
                                             ExpressionList.New(() => entregaItemVO.Id),
                                             DetachedCriteria.New(() => entregaItemVO.Entrega.Id == entrega.Id, () => entregaItemVO.Estado == EntregaItemEstadoEnum.Pendente));

            foreach (var entregaItem in entregaItens)
            {
                EnviarItemEntrega(em, entregaItem, usuario);
            }
        }

        /// <summary>
        /// Loads the ids of the delivery's items in SaiuParaEntrega and marks each one Entregue.
        /// </summary>
        private static void ConcluirAllEntregaItem(IEntityManager em, EntregaVO entrega, UsuarioVO usuario)
        {
            //Data
            var entregaItemVO = new EntregaItemVO();

            var entregaItens = em.GetAllList(entregaItemVO,
                                             ExpressionList.New(() => entregaItemVO.Id),
                                             DetachedCriteria.New(() => entregaItemVO.Entrega.Id == entrega.Id,
                                                                  () => entregaItemVO.Estado == EntregaItemEstadoEnum.SaiuParaEntrega));

            foreach (var entregaItem in entregaItens)
            {
                ConcluirItemEntrega(em, entregaItem, usuario);
            }
        }

        /// <summary>
        /// Moves one item to SaiuParaEntrega, stamping the time and user.
        /// </summary>
        private static void EnviarItemEntrega(IEntityManager em, EntregaItemVO entregaItem, UsuarioVO usuario)
        {
            entregaItem.MakeLoaded();
            entregaItem.Estado = EntregaItemEstadoEnum.SaiuParaEntrega;
            entregaItem.DataSaidaEntrega = DateTime.Now;
            entregaItem.UsuarioSaidaEntrega = usuario;
            em.Save(entregaItem,
                    () => entregaItem.Estado,
                    () => entregaItem.DataSaidaEntrega);
        }

        /// <summary>
        /// Moves one item to Entregue, stamping the time and user.
        /// </summary>
        private static void ConcluirItemEntrega(IEntityManager em, EntregaItemVO entregaItem, UsuarioVO usuario)
        {
            entregaItem.MakeLoaded();
            entregaItem.Estado = EntregaItemEstadoEnum.Entregue;
            entregaItem.DataEntregue = DateTime.Now;
            entregaItem.UsuarioEntregue = usuario;
            em.Save(entregaItem,
                    () => entregaItem.Estado,
                    () => entregaItem.DataEntregue);
        }
    }
}
