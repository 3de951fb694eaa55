/*
 * Reads, checks and updates customer records for the point of sale through the entity manager,
 * along with related municipality, picture and sale-identification data. Most lookups come in
 * pairs: one overload opens and disposes its own entity manager from PdvEntity and delegates to
 * the other, which takes the caller's manager so several calls can share one connection or
 * transaction. Optional expression lists name the properties to read, so results carry only those
 * fields. Writes run inside a transaction that is begun, committed or rolled back on the manager
 * they open, and each save lists the columns it touches. Sale-related methods combine the consumer
 * identified on a sale with the sale's own customer.
 */
using System;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Entities.Cadastro.Municipio;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Enums;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Business.BusinessArgs;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System.Linq;
using Veltatec.Data.Framework.Util;
using System.Linq.Expressions;
using System.Collections.Generic;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Business.Operacoes.Venda;

namespace PelnoDex.PDV.Business.Cadastros.Pessoa
{
	public static class ClienteBusiness
    {
        /// <summary>
        /// Wraps EntityUtils.NewLoaded for a customer id; AlterarFinanceiro and
        /// AlterarClienteImagem make the same call to prepare the entity that a column-restricted
        /// Save then writes.
        /// </summary>
        public static ClienteVO NewClienteVOLoaded(double clienteId) => EntityUtils.NewLoaded<ClienteVO>(clienteId);

        /// <summary>
        /// Reads only the Id column with the paging arguments 0 and 1, so Any tells whether the
        /// customer table holds at least one row without reading the whole table.
        /// </summary>
        public static bool ContemCliente(IEntityManager em)
        {
            ClienteVO cliente = new ClienteVO();
            QueryCommand c = em.Query(cliente, ExpressionList.New(() => cliente.Id), 0, 1);
            return em.Any(c);
        }

        /// <summary>
        /// Runs the same single-row, Id-only query as ContemCliente but filtered on the id; true
        /// means a customer with that id exists.
        /// </summary>
        public static bool ValidarCliente(IEntityManager em, double clienteId)
        {
            ClienteVO cliente = new ClienteVO();
            QueryCommand c = em.Query(cliente, ExpressionList.New(() => cliente.Id), 
                                              DetachedCriteria.New(() => cliente.Id == clienteId), 0, 1);
            return em.Any(c);
        }

        /// <summary>
        /// Opens and disposes a manager for this one lookup; use the overload that takes an
        /// IEntityManager to reuse a caller's connection or transaction.
        /// </summary>
        public static ClienteVW GetClienteById(double clienteId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetClienteById(em, clienteId, expressionsUsed);
        }

        /// <summary>
        /// Returns whatever GetEntityByCriteria yields for an id match; callers in this class treat
        /// a null result as an unknown customer.
        /// </summary>
        public static ClienteVW GetClienteById(IEntityManager em, double clienteId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            ClienteVW cliente = new ClienteVW();
            return em.GetEntityByCriteria(cliente, expressionsUsed, DetachedCriteria.New(() => cliente.Id == clienteId));
        }

        public static IList<ClienteVW> GetClientesByFone(string fone, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetClientesByFone(em, fone, expressionsUsed);
        }

        /// <summary>
        /// This is a partial match: IsLike with MatchMode.Anywhere finds the digits at any
        /// position, so a short fragment such as the last four digits can return many customers.
        /// </summary>
        public static IList<ClienteVW> GetClientesByFone(IEntityManager em, string fone, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            ClienteVW cliente = new ClienteVW();
            return em.GetAllArray(cliente, expressionsUsed, DetachedCriteria.New(() => cliente.Fone.IsLike(fone, MatchMode.Anywhere)));
        }

        public static ClienteVW GetClienteByFone(string fone, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetClienteByFone(em, fone, expressionsUsed);
        }

        /// <summary>
        /// This is an exact match on Fone, unlike GetClientesByFone. No row gives null and one row
        /// is returned. Two or more rows throw InvalidOperationException, whose message shows the
        /// number formatted by FormaterUtils.FormatPhone and points the user to the management
        /// system.
        /// </summary>
        public static ClienteVW GetClienteByFone(IEntityManager em, string fone, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        { 
            ClienteVW cliente = new ClienteVW();
            ClienteVW[] clientes = em.GetAllArray(cliente, expressionsUsed, DetachedCriteria.New(() => cliente.Fone == fone));
            if (clientes.Length == 0)
                return null;

            if (clientes.Length > 1)
                throw new InvalidOperationException(
                    "Fone '{0}' com duplicidade.\nVerifique o cadastro no Sistema Gestor.".FormatString(
                        FormaterUtils.FormatPhone(fone)));

            return clientes.FirstOrDefault();
        }

        public static IList<ClienteVW> GetClientesByCpfCnpj(string cpfCnpj, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        { 
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetClientesByCpfCnpj(em, cpfCnpj, expressionsUsed);
        }

        /// <summary>
        /// The argument is trimmed and upper-cased, then compared by equality. So ' 12345678000199
        /// ' matches a stored '12345678000199', but a stored value holding punctuation or
        /// lower-case letters would not match.
        /// </summary>
        public static IList<ClienteVW> GetClientesByCpfCnpj(IEntityManager em, string cpfCnpj, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            ClienteVW cliente = new ClienteVW();
            return em.GetAllArray(cliente, expressionsUsed, DetachedCriteria.New(() => cliente.CpfCnpj == cpfCnpj.Trim().ToUpper()));
        }

        /// <summary>
        /// Returns null for a null customer or one with no Id, without querying; otherwise reloads
        /// the customer by id with its own entity manager.
        /// </summary>
        public static ClienteVO GetClienteVO(ClienteVO cliente, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            if ((cliente == null) || (cliente.Id == null))
                return null;

            return GetClienteVOById(cliente.Id.Value, expressionsUsed);
        }

        public static ClienteVO GetClienteVOById(double clienteId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetClienteVOById(em, clienteId, expressionsUsed);
        }

        public static ClienteVO GetClienteVOById(IEntityManager em, double clienteId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            ClienteVO cliente = new ClienteVO();
            return em.GetEntityByCriteria(cliente, expressionsUsed, DetachedCriteria.New(() => cliente.Id == clienteId));
        }

        /// <summary>
        /// A null comanda, or one without an Id, gives null; otherwise the customer is found
        /// through the view's ComandaId column.
        /// </summary>
        public static ClienteVW GetClienteByComanda(ComandaVO comanda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            if ((comanda == null) || (comanda.Id == null))
                return null;

            return GetClienteByComandaId(comanda.Id.Value, expressionsUsed);
        }

        public static ClienteVW GetClienteByComandaId(double comandaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetClienteByComandaId(em, comandaId, expressionsUsed);
        }

        public static ClienteVW GetClienteByComandaId(IEntityManager em, double comandaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            ClienteVW clienteVW = new ClienteVW();
            return em.GetEntityByCriteria(clienteVW, expressionsUsed, DetachedCriteria.New(() => clienteVW.ComandaId == comandaId));
        }

        /// <summary>
        /// Unlike ValidarCliente, this opens its own manager and passes the generated SELECT text
        /// to Any instead of a QueryCommand; the query carries no row limit.
        /// </summary>
        public static bool IsClienteValido(double clienteId)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
            {
                ClienteVO cliente = new ClienteVO();
                string sql = em.GetSelectQuery(cliente, ExpressionList.New(() => cliente.Id),
                                                        DetachedCriteria.New(() => cliente.Id == clienteId));
                return em.Any(sql);
            }
        }

        /// <summary>
        /// Loads only the credit and due-date fields and throws when the id is unknown. The
        /// compared date is PrimeiroVencimento, or today when that is null, moved forward by
        /// CarenciaAtraso days. For example, a first due date ten days ago with a grace of 3 days
        /// gives a date seven days ago, so ContemTitulosEmAtraso is true and
        /// QuantidadeDiasDplEmAtrado is 7. A date in the future gives a negative span, which is
        /// clamped to 0.
        /// </summary>
        public static ClienteSituacaoResult GetSituacao(double clienteId, decimal valorPagamento)
        {
            ClienteVW cliente = new ClienteVW();
            cliente = GetClienteById(clienteId, ExpressionList.New(
                                                () => cliente.LimiteDisponivel,
                                                () => cliente.PrimeiroVencimento,
                                                () => cliente.CarenciaAtraso,
                                                () => cliente.UltimoVencimento,
                                                () => cliente.Estado));
            if (cliente == null)
                throw new Exception("Cliente '{0}' inválido.".FormatString(clienteId));

            decimal limiteDisponivel = cliente.LimiteDisponivel;
            // Takes the date part only, so the time of day does not change the day count.
            DateTime dataAtraso = DateTime.Now.Date;
            DateTime ultimoVencimento = cliente.PrimeiroVencimento.GetValueOrDefault(dataAtraso).
                                        AddDays(cliente.CarenciaAtraso);

            TimeSpan t = (dataAtraso - ultimoVencimento);
            int qtdeDiasDplEmAtraso = t.Days;
            if (qtdeDiasDplEmAtraso < 0)
                qtdeDiasDplEmAtraso = 0;

            // Estado is stored as a number and mapped to ClienteEstadoEnum by its value.
            ClienteEstadoEnum estado = EnumUtils.GetEnumByValue<ClienteEstadoEnum>(cliente.Estado);

            // IsLimiteExcedido uses a strict comparison: a payment equal to the available limit is
            // still within it.
            return new ClienteSituacaoResult
            {
                Estado = estado,
                IsLimiteExcedido = limiteDisponivel < valorPagamento,
                ContemTitulosEmAtraso = ultimoVencimento < dataAtraso,
                QuantidadeDiasDplEmAtrado = qtdeDiasDplEmAtraso
            };
        }

        /// <summary>
        /// Reads only Credito; an unknown id throws instead of returning zero.
        /// </summary>
        public static decimal GetCredito(double clienteId)
        {
            ClienteVW cliente = new ClienteVW();
            cliente = GetClienteById(clienteId, ExpressionList.New(() => cliente.Credito));
            if (cliente == null)
                throw new Exception("Cliente '{0}' inválido.".FormatString(clienteId));

            return cliente.Credito;
        }

        /// <summary>
        /// Resets the out values first, so they hold empty, zero and false when the customer is
        /// null or has no Id; otherwise delegates by id.
        /// </summary>
        public static bool ContemPercentualDescontoAutomaticoNaVenda(ClienteVO cliente, out string nomeRazao,
                                                                     out decimal descontoPercentual, 
                                                                     out bool isDescontoAutomatico)
        {
            nomeRazao = string.Empty;
            descontoPercentual = 0;
            isDescontoAutomatico = false;

            if ((cliente == null) || (cliente.Id == null))
                return false;

            return ContemPercentualDescontoAutomaticoNaVenda((double)cliente.Id, out nomeRazao, 
                                                             out descontoPercentual, out isDescontoAutomatico);
        }

        /// <summary>
        /// A discount counts only when it lies strictly between 0 and 100 percent. A value of 15 is
        /// returned, while 0, 100 or 120 leave descontoPercentual at 0 and the method returns
        /// false. The automatic flag is reported only together with a valid percentage. nomeRazao
        /// is filled whenever the customer exists, even when there is no discount.
        /// </summary>
        public static bool ContemPercentualDescontoAutomaticoNaVenda(double clienteId, out string nomeRazao,
                                                                     out decimal descontoPercentual, 
                                                                     out bool isDescontoAutomatico)
        {
            nomeRazao = string.Empty;
            descontoPercentual = 0;
            isDescontoAutomatico = false;

            using (IEntityManager em = PdvEntity.CreateEntityManager())
            {
                ClienteVO cliente = new ClienteVO();
                cliente = GetClienteVOById(clienteId, ExpressionList.New(
                                                     () => cliente.DescontoVendaPercentual,
                                                     () => cliente.IsDescontoVendaAutomatico,
                                                     () => cliente.NomeRazao));
                if (cliente == null)
                    return false;

                nomeRazao = cliente.NomeRazao;
                if ((cliente.DescontoVendaPercentual > 0) && (cliente.DescontoVendaPercentual < 100))
                    descontoPercentual = cliente.DescontoVendaPercentual;

                isDescontoAutomatico = (descontoPercentual > 0) && (cliente.IsDescontoVendaAutomatico);

                return descontoPercentual > 0;
            }                         
        }

        /// <summary>
        /// A non-empty Senha returns true without touching the database. Only when it is empty are
        /// the registered fingerprints read through BiometriaBusiness, and any entry found there
        /// counts.
        /// </summary>
        public static bool ContemSenhaOuBiometria(ClienteVO cliente)
        {
            if ((cliente == null) || (cliente.Id == null))
                return false;

            if (!string.IsNullOrEmpty(cliente.Senha))
                return true;

            IDictionary<string, double> dicDedos = BiometriaBusiness.GetFingersByPessoaId((double)cliente.Id);
            return dicDedos.Count > 0;
        }

        /// <summary>
        /// Overwrites the financial summary of one customer; the Save names only the six listed
        /// columns. Any exception rolls the transaction back and is not rethrown, so the method
        /// returns normally whether or not the save happened.
        /// </summary>
        public static void AlterarFinanceiro(double clientId, decimal limite, decimal credito, 
                                             decimal valorTitulosEmAberto, DateTime? primeiroVencimento, 
                                             DateTime? ultimoVencimento, int estado)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
            {
                try
                {
                    em.BeginTransaction();

                    ClienteVO cliente = EntityUtils.NewLoaded<ClienteVO>(clientId);
                    cliente.Limite = limite;
                    cliente.Credito = credito;
                    cliente.ValorTitulosEmAberto = valorTitulosEmAberto;
                    cliente.PrimeiroVencimento = primeiroVencimento;
                    cliente.UltimoVencimento = ultimoVencimento;
                    cliente.Estado = estado;
                    em.Save(cliente, () => cliente.Limite, () => cliente.Credito, () => cliente.ValorTitulosEmAberto,
                                      () => cliente.PrimeiroVencimento, () => cliente.UltimoVencimento, () => cliente.Estado);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        public static void DeleteAllClienteImagemOrfao(IEntityManager em)
        {
            ClienteImagemVO clienteImagem = new ClienteImagemVO();
            ClienteVO cliente = new ClienteVO();

            string campoCliente = ManagedEntityUtils.GetColumnAttribute(() => cliente.Id).Name;
            string sql = string.Format("DELETE FROM {0} WHERE NOT EXISTS (SELECT {2} FROM {1} WHERE {1}.{2} = {0}.{2})",
                                       clienteImagem.TableAttribute.Name, cliente.TableAttribute.Name, campoCliente);
            em.ExecuteStatement(sql);
        }

        public static MunicipioVO GetMunicipioById(double municipioId)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetMunicipioById(em, municipioId);
        }

        public static MunicipioVO GetMunicipioById(IEntityManager em, double municipioId)
        {
            MunicipioVO municipioVO = new MunicipioVO();
            return em.GetEntityByCriteria(municipioVO, DetachedCriteria.New(() => municipioVO.Id == municipioId));
        }

        public static MunicipioVO GetMunicipioByNome(string municipio, string uf)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetMunicipioByNome(em, municipio, uf);
        }

        /// <summary>
        /// Returns null without querying when either the name or the state is null or empty. The
        /// name is trimmed and upper-cased before the equality match. The state is only passed
        /// through FormatString and trimmed, so its letter case must already match the stored
        /// value.
        /// </summary>
        public static MunicipioVO GetMunicipioByNome(IEntityManager em, string municipio, string uf)
        {
            if (string.IsNullOrEmpty(municipio) || string.IsNullOrEmpty(uf))
                return null;

            MunicipioVO municipioVO = new MunicipioVO();
            return em.GetEntityByCriteria(municipioVO, 
                                          DetachedCriteria.New(() => municipioVO.Nome == municipio.Trim().ToUpper(),
                                                               () => municipioVO.UF == uf.FormatString().Trim()));
        }

        public static MunicipioVO GetMunicipioByCliente(ClienteVO cliente)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
                return GetMunicipioByCliente(em, cliente);
        }

        /// <summary>
        /// Prefers the MunicipioId link. When that is null or finds nothing, it falls back to
        /// matching the customer's Municipio text and Uf, and that fallback itself yields null if
        /// either value is empty.
        /// </summary>
        public static MunicipioVO GetMunicipioByCliente(IEntityManager em, ClienteVO cliente)
        {
            MunicipioVO municipio = null;
            if (cliente.MunicipioId != null)
                municipio = GetMunicipioById((double)cliente.MunicipioId);

            return municipio ?? GetMunicipioByNome(em, cliente.Municipio, cliente.Uf);
        }

        /// <summary>
        /// Without a field list, ClienteId and Imagem are read. The match is on cliente.Id, so the
        /// customer passed in must be non-null.
        /// </summary>
        public static ClienteImagemVO GetClienteImagem(ClienteVO cliente, IEnumerable<Expression<Func<object>>> fieldList = null)
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager())
            {
                ClienteImagemVO clienteImagem = new ClienteImagemVO();
                clienteImagem = em.GetEntityByCriteria(clienteImagem, fieldList ?? ExpressionList.New(
                                                                                () => clienteImagem.ClienteId,
                                                                                () => clienteImagem.Imagem), 
                                                       DetachedCriteria.New(() => clienteImagem.ClienteId == cliente.Id));
                return clienteImagem;
            }
        }

        /// <summary>
        /// Reads only the Imagem column; the null-conditional access returns null when the lookup
        /// yields no row object.
        /// </summary>
        public static byte[] GetImagem(ClienteVO cliente)
        { 
            using (IEntityManager em = PdvEntity.CreateEntityManager())
            {
                ClienteImagemVO clienteImagem = new ClienteImagemVO();
                clienteImagem = em.GetEntityByCriteria(clienteImagem, ExpressionList.New(() => clienteImagem.Imagem), 
                                                       DetachedCriteria.New(() => clienteImagem.ClienteId == cliente.Id));
                return clienteImagem?.Imagem;
            }
        }

        /// <summary>
        /// Writes the picture bytes and the customer's ImagemChecksum in one transaction, so both
        /// change or neither does. The caller must supply a ClienteImagemVO whose ClienteId is set,
        /// because that id locates the customer row for the checksum. On an exception the
        /// transaction is rolled back and the exception is not rethrown.
        /// </summary>
        public static void AlterarClienteImagem(ClienteImagemVO clienteImagem, byte[] imagem, string checksum)
        { 
            using (IEntityManager em = PdvEntity.CreateEntityManager())
            {
                try
                {
                    em.BeginTransaction();

                    clienteImagem.Imagem = imagem;
                    em.Save(clienteImagem, () => clienteImagem.ClienteId, () => clienteImagem.Imagem);

                    ClienteVO cliente = EntityUtils.NewLoaded<ClienteVO>(clienteImagem.ClienteId);
                    cliente.ImagemChecksum = checksum;
                    em.Save(cliente, () => cliente.ImagemChecksum);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Builds SELECT MAX(column) AS column FROM table from the mapped names of
        /// DataHoraUltimaAlteracao and the customer table. A null scalar becomes a null result; any
        /// other value is converted with Convert.ToDateTime.
        /// </summary>
        public static DateTime? GetMaxDataHoraUltimaAtualizacao()
        {
            using (IEntityManager em = PdvEntity.CreateEntityManager()) 
            {
                ClienteVO cliente = new ClienteVO();
                string campoDataHoraUltimaAlteracao = ManagedEntityUtils.GetColumnAttribute(() => cliente.DataHoraUltimaAlteracao).Name;
                string sql = String.Format("SELECT MAX({0}) AS {0} FROM {1}", campoDataHoraUltimaAlteracao,
                                                                              cliente.TableAttribute.Name);
                object result = em.ExecuteScalar<object>(sql);
                return (result != null) ? Convert.ToDateTime(result) : (DateTime?)null;
            }
        }

        /// <summary>
        /// Decides whether a fiscal document of the given modelo may be issued for a customer typed
        /// as an id, a CPF or a CNPJ. Empty input allows it, with no customer. Text of 11 or 14
        /// characters is looked up as a CPF or CNPJ, and any other text is parsed as a numeric id:
        /// '12345678901' takes the CPF/CNPJ path and '42' takes the id path. A customer that is not
        /// found, or text that fails to parse, yields null, and the document is then allowed.
        /// </summary>
        public static bool IsPodeEmitirDocumentoFiscal(string idOuCpfOuCnpj, int modelo, out ClienteVW clienteOut)
        {
            clienteOut = null;
            if (string.IsNullOrEmpty(idOuCpfOuCnpj))
                return true;

            if ((idOuCpfOuCnpj.Length == 11) || (idOuCpfOuCnpj.Length == 14))
                clienteOut = GetClienteIdouCPFOUCNPJ(idOuCpfOuCnpj);
            else
                clienteOut = GetClienteById(idOuCpfOuCnpj);

            return ValidarClienteParaEmitirNota(clienteOut, modelo);
        }
        /// <summary>
        /// Takes the first match only and reads just the name and the two no-issue flags; any
        /// exception during the lookup becomes null.
        /// </summary>
        private static ClienteVW GetClienteIdouCPFOUCNPJ(string idOuCpfOuCnpj)
        {
            ClienteVW cliente;
            try
            {
                ClienteVW clienteCpfCnpj = new ClienteVW();
                cliente = GetClientesByCpfCnpj(idOuCpfOuCnpj, ExpressionList.New(() => clienteCpfCnpj.NomeRazao,
                                                                                 () => clienteCpfCnpj.NaoEmitirNFe,
                                                                                 () => clienteCpfCnpj.NaoEmitirNFCe)).FirstOrDefault();
            }
            catch
            {
                cliente = null;
            }
            return cliente;
        }

        private static ClienteVW GetClienteById(string idOuCpfOuCnpj)
        {
            ClienteVW cliente;
            try
            {
                ClienteVW clienteId = new ClienteVW();
                cliente = GetClienteById(Convert.ToDouble(idOuCpfOuCnpj), expressionsUsed: ExpressionList.New(() => clienteId.NomeRazao,
                                                                                                              () => clienteId.NaoEmitirNFe,
                                                                                                              () => clienteId.NaoEmitirNFCe));
            }
            catch
            {
                cliente = null;
            }
            return cliente;
        }

        /// <summary>
        /// A null customer allows issuing. Modelo 55 is refused when NaoEmitirNFe is set, and 65
        /// when NaoEmitirNFCe is set; every other modelo is allowed.
        /// </summary>
        private static bool ValidarClienteParaEmitirNota(ClienteVW pCliente, int modelo)
        {
            if (pCliente == null)
                return true;

            if (modelo == 55)
                return !pCliente.NaoEmitirNFe;
            
            if (modelo == 65)
                return !pCliente.NaoEmitirNFCe;

            return true;
        }

        /// <summary>
        /// Returns false only when IsSomentePrazo is set and IsSomenteCheque is not. With both
        /// flags set, or with IsSomentePrazo clear, cheque is allowed.
        /// </summary>
        public static bool IsPermiteVenderCheque(ClienteVW cliente)
        {
            ClienteVW cliVW = new ClienteVW();
            cliVW = EntityUtils.FillEntity(cliente, ExpressionList.New(() => cliVW.IsSomenteCheque,
                                                                       () => cliVW.IsSomentePrazo));
            return !cliVW.IsSomentePrazo || (cliVW.IsSomenteCheque && cliVW.IsSomentePrazo);
        }

        /// <summary>
        /// Works as the mirror of IsPermiteVenderCheque: it returns false only when IsSomenteCheque
        /// is set and IsSomentePrazo is not.
        /// </summary>
        public static bool IsPermiteVenderPrazo(ClienteVW cliente)
        {
            ClienteVW cliVW = new ClienteVW();
            cliVW = EntityUtils.FillEntity(cliente, ExpressionList.New(() => cliVW.IsSomenteCheque,
                                                                       () => cliVW.IsSomentePrazo));
            return !cliVW.IsSomenteCheque || (cliVW.IsSomenteCheque && cliVW.IsSomentePrazo);
        }

        public static bool IsPermiteVenderSomenteNF(ClienteVW cliente)
        {
            ClienteVW cliVW = new ClienteVW();
            cliVW = EntityUtils.FillEntity(cliente, ExpressionList.New(() => cliVW.IsSomenteNF));
            return cliVW.IsSomenteNF;
        }


        /// <summary>
        /// Collects at most two customers for a sale. The identified consumer comes first, carrying
        /// only ClienteId and CpfCnpj, and its Id may be null. The sale's own customer is then
        /// loaded by id unless that id is already in the list. An identified ClienteId of 7 with
        /// sale customer 7 gives one entry; an identified ClienteId of null with sale customer 7
        /// gives two.
        /// </summary>
        public static IList<ClienteVW> GetClientesIdentificadosNaVenda(VendaVO venda)
        {
            List<ClienteVW> clientesIdentificados = new List<ClienteVW>();

            // Both lookups share this one manager, passed to GetConsumidorIdentificado and to
            // GetClienteById.
            using (IEntityManager em = PdvEntity.CreateEntityManager())
            {
                VendaIdentificaConsumidorVO identificaConsumidor = new VendaIdentificaConsumidorVO();
                identificaConsumidor = VendaBusiness.GetConsumidorIdentificado(em, venda,
                                        ExpressionList.New(() => identificaConsumidor.ClienteId, 
                                                           () => identificaConsumidor.CpfCnpj));
                if (identificaConsumidor != null)
                {
                    var cliente = new ClienteVW
                    {
                        Id = identificaConsumidor.ClienteId,
                        CpfCnpj = identificaConsumidor.CpfCnpj
                    };

                    clientesIdentificados.Add(cliente);
                }

                if (!clientesIdentificados.Any(c => c.Id != null && c.Id == venda?.Cliente?.Id) &&
                    (venda?.Cliente?.Id != null))
                {
                    var cliente = new ClienteVW();
                    cliente = GetClienteById(em, (double)venda.Cliente.Id,
                              ExpressionList.New(() => cliente.Id, () => cliente.CpfCnpj));

                    if (cliente != null)
                        clientesIdentificados.Add(cliente);
                }
            }

            return clientesIdentificados;
        }

        /// <summary>
        /// The consumer identified on the sale takes precedence: when present, isIdentificacao is
        /// set and a ClienteVW is built from its name, document, address and contact fields.
        /// Otherwise the sale's customer is loaded by id with the same fields, and isIdentificacao
        /// stays false. With no customer id on the sale, the result is null.
        /// </summary>
        public static ClienteVW GetClienteIdentificadoNaVenda(IEntityManager em, VendaVO venda, out bool isIdentificacao)
        {
            isIdentificacao = false;

            VendaIdentificaConsumidorVO identificaConsumidor = new VendaIdentificaConsumidorVO();
            identificaConsumidor = VendaBusiness.GetConsumidorIdentificado(em, venda, 
                                    ExpressionList.New(() => identificaConsumidor.NomeRazao,
                                                       () => identificaConsumidor.CpfCnpj,
                                                       () => identificaConsumidor.RgIe,
                                                       () => identificaConsumidor.IeProdutor,
                                                       () => identificaConsumidor.Endereco,
                                                       () => identificaConsumidor.Numero,
                                                       () => identificaConsumidor.Bairro,
                                                       () => identificaConsumidor.Cep,
                                                       () => identificaConsumidor.MunicipioId,
                                                       () => identificaConsumidor.Municipio,
                                                       () => identificaConsumidor.Uf,
                                                       () => identificaConsumidor.Email,
                                                       () => identificaConsumidor.Fone,
                                                       () => identificaConsumidor.ObservacaoNF));
            if (identificaConsumidor != null)
            {
                isIdentificacao = true;
                return new ClienteVW
                {
                    Id = identificaConsumidor.ClienteId,
                    NomeRazao = identificaConsumidor.NomeRazao,
                    CpfCnpj = identificaConsumidor.CpfCnpj,
                    RgIe = identificaConsumidor.RgIe,
                    IeProdutor = identificaConsumidor.IeProdutor,
                    Endereco = identificaConsumidor.Endereco,
                    Numero = identificaConsumidor.Numero,
                    Bairro = identificaConsumidor.Bairro,
                    Cep = identificaConsumidor.Cep,
                    MunicipioId = identificaConsumidor.MunicipioId,
                    Municipio = identificaConsumidor.Municipio,
                    Uf = identificaConsumidor.Uf,
                    Email = identificaConsumidor.Email,
                    Fone = identificaConsumidor.Fone,
                    ObservacaoNF = identificaConsumidor.ObservacaoNF
                };
            } 

            var cliente = new ClienteVW();
            // venda and venda.Cliente may both be null; the null-conditional chain then skips the
            // lookup. The loaded customer may also be null when the id matches no row.
            if (venda?.Cliente?.Id != null)
            {
                cliente = GetClienteById(em, (double)venda.Cliente.Id,
                      ExpressionList.New(() => cliente.NomeRazao, () => cliente.CpfCnpj, () => cliente.RgIe,
                                         () => cliente.IeProdutor, () => cliente.Endereco, () => cliente.Numero,
                                         () => cliente.Bairro, () => cliente.Cep, () => cliente.MunicipioId,
                                         () => cliente.Municipio, () => cliente.Uf, () => cliente.Email,
                                         () => cliente.Fone, () => cliente.ObservacaoNF));
                return cliente;
            }

            return null;
        }
    }
}
