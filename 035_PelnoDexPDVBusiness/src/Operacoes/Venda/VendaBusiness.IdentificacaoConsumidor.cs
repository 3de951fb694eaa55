/*
 * Keeps the consumer identification stored for a sale, and sets the sale's customer, seller,
 * operator, buyer and failure notes. Overloads that take an IEntityManager work inside the
 * caller's transaction. Overloads without one open their own manager, begin a transaction, commit,
 * and roll back on an exception. Assigning a customer first saves the sale's Cliente reference,
 * then deletes any identification rows for the sale and saves at most one new row. The readers
 * look the row up by VendaId. The id passed as clienteConsumidorId is handled throughout as "no
 * specific customer".
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Deletes every identification row whose VendaId equals the sale's id. The empty VO only
        /// serves as the template the criteria lambda refers to. The caller must pass a non-null
        /// sale, because there is no guard here.
        /// </summary>
        public static void ExcluirIdentificacaoConsumidor(IEntityManager em, VendaVO venda)
        {
            var identificacaoConsumidor = new VendaIdentificaConsumidorVO();
            em.Delete(identificacaoConsumidor, DetachedCriteria.New(() => identificacaoConsumidor.VendaId == venda.Id));
        }

        /// <summary>
        /// Replaces the sale's identification with one built from cliente. The delete runs before
        /// the emptiness check, so a null cliente, or one with no usable data, clears the
        /// identification and saves nothing.
        /// </summary>
        private static void GravarIdentificacaoConsumidor(IEntityManager em, VendaVO venda, ClienteVO cliente, double clienteConsumidorId, bool isCadastrarAtualizarCliente)
        {
            if (venda == null || venda.Id == null)
            {
                return;
            }

            ExcluirIdentificacaoConsumidor(em, venda);

            // CpfCnpj, Numero and Cep are reduced to digits. The free-text fields are also passed
            // through RemoveInvalidChars. RgIe, IeProdutor, Municipio and Uf are copied unchanged.
            // With a null cliente, every source value is null.
            var cpfCnpj = StringUtils.OnlyNumericChars(cliente?.CpfCnpj);
            var rgIe = cliente?.RgIe;
            var ieProdutor = cliente?.IeProdutor;
            var nomeRazao = StringUtils.RemoveInvalidChars(cliente?.NomeRazao);
            var endereco = StringUtils.RemoveInvalidChars(cliente?.Endereco);
            var bairro = StringUtils.RemoveInvalidChars(cliente?.Bairro);
            var numero = StringUtils.RemoveInvalidChars(StringUtils.OnlyNumericChars(cliente?.Numero));
            var cep = StringUtils.RemoveInvalidChars(StringUtils.OnlyNumericChars(cliente?.Cep));
            var municipio = cliente?.Municipio;
            var uf = cliente?.Uf;
            var email = StringUtils.RemoveInvalidChars(cliente?.Email);
            var fone = StringUtils.RemoveInvalidChars(cliente?.Fone);
            var observacaoNF = StringUtils.RemoveInvalidChars(cliente?.ObservacaoNF);

            // A row is only written if at least one of these fields has content. MunicipioId is
            // not part of this check, so a cliente carrying only a MunicipioId still leaves the
            // sale without an identification.
            if (string.IsNullOrEmpty(cpfCnpj)
                && string.IsNullOrEmpty(rgIe)
                && string.IsNullOrEmpty(ieProdutor)
                && string.IsNullOrEmpty(nomeRazao)
                && string.IsNullOrEmpty(endereco)
                && string.IsNullOrEmpty(bairro)
                && string.IsNullOrEmpty(numero)
                && string.IsNullOrEmpty(cep)
                && string.IsNullOrEmpty(municipio)
                && string.IsNullOrEmpty(uf)
                && string.IsNullOrEmpty(email)
                && string.IsNullOrEmpty(fone)
                && string.IsNullOrEmpty(observacaoNF))
            {
                return;
            }

            // The placeholder consumer id is never stored as ClienteId. For example, with
            // clienteConsumidorId = 1, a cliente with Id 1 gives ClienteId null, and a cliente
            // with Id 57 gives 57. Either way the document and address data are still kept.
            double? clienteId = null;
            if (cliente?.Id != null
                && cliente.Id != clienteConsumidorId)
            {
                clienteId = cliente.Id;
            }

            var identificaConsumidor = new VendaIdentificaConsumidorVO()
            {
                ClienteId = clienteId,
                CpfCnpj = cpfCnpj,
                RgIe = rgIe,
                IeProdutor = ieProdutor,
                NomeRazao = nomeRazao,
                Endereco = endereco,
                Bairro = bairro,
                Numero = numero,
                Cep = cep,
                MunicipioId = cliente?.MunicipioId,
                Municipio = municipio,
                Uf = uf,
                Email = email,
                Fone = fone,
                ObservacaoNF = observacaoNF,
                VendaId = venda.Id.Value,
                IsCadastrarAtualizarCliente = isCadastrarAtualizarCliente
            };

            // The values are formatted on the entity before Save, so the formatted values are the
            // ones persisted.
            identificaConsumidor.FormatAllValues();
            em.Save(identificaConsumidor);
        }

        /// <summary>
        /// Sets cliente on the sale only when the sale has no customer or still holds the
        /// placeholder consumer, and a cliente is given. A real customer already on the sale is
        /// kept. Only the Cliente property is saved.
        /// </summary>
        private static void AtribuirClienteVendaSeNecessario(IEntityManager em, VendaVO venda, ClienteVO cliente, double clienteConsumidorId)
        {
            var vndEntVO = venda;
            if (vndEntVO == null || vndEntVO.Id == null)
            {
                return;
            }

            if ((venda.Cliente == null || venda.Cliente.Id == clienteConsumidorId)
                && cliente != null)
            {
                venda.Cliente = cliente;
                em.Save(venda, () => venda.Cliente);
            }
        }

        /// <summary>
        /// The sale's customer changes only when cliente has an Id that differs from the current
        /// one. A cliente without an Id leaves the customer reference alone. After the guard, the
        /// identification row is still rewritten from cliente's data, even when the reference is
        /// unchanged.
        /// </summary>
        private static void AtribuirClienteVenda(IEntityManager em, VendaVO venda, ClienteVO cliente, double clienteConsumidorId, bool isCadastrarAtualizarCliente)
        {
            var vndEntVO = venda;
            if (vndEntVO == null || vndEntVO.Id == null)
            {
                return;
            }

            if (cliente?.Id != null
                && cliente.Id != venda.Cliente?.Id)
            {
                venda.Cliente = cliente;
                em.Save(venda, () => venda.Cliente);
            }

            GravarIdentificacaoConsumidor(em, venda, cliente, clienteConsumidorId, isCadastrarAtualizarCliente);
        }

        /// <summary>
        /// Runs the customer assignment and identification rewrite in one transaction. On any
        /// exception both are rolled back and the exception is rethrown. A sale without an Id
        /// returns before any manager is created.
        /// </summary>
        public static void AtribuirClienteVenda(VendaVO venda, ClienteVO cliente, double clienteConsumidorId, bool isCadastrarAtualizarCliente)
        {
            if (venda == null || venda.Id == null)
            {
                return;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    AtribuirClienteVenda(em, venda, cliente, clienteConsumidorId, isCadastrarAtualizarCliente);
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
        /// Opens a short-lived entity manager only for this read and disposes it after the lookup.
        /// </summary>
        public static VendaControleEntregaVO GetControleEntrega(VendaVO venda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetControleEntrega(em, venda);
            }
        }

        /// <summary>
        /// Takes the id from the sale. A null sale or id reaches the id overload as null and yields
        /// null.
        /// </summary>
        public static VendaControleEntregaVO GetControleEntrega(IEntityManager em, VendaVO venda)
        {
            return GetControleEntrega(em, venda?.Id);
        }

        /// <summary>
        /// Returns the delivery-control entity whose VendaId matches, with all its values selected.
        /// A null id returns null without querying.
        /// </summary>
        public static VendaControleEntregaVO GetControleEntrega(IEntityManager em, double? vendaId)
        {
            if (vendaId == null)
            {
                return null;
            }
            var controleEntrega = new VendaControleEntregaVO();
            return em.GetEntityByCriteria(controleEntrega, ExpressionList.New(() => controleEntrega), DetachedCriteria.New(() => controleEntrega.VendaId == vendaId));
        }

        /// <summary>
        /// Looks for a valid CPF/CNPJ in three steps. The identification row's CpfCnpj is tried
        /// first, and only that column is loaded. If it is missing or fails ValidarCnpjCpf, a sale
        /// holding the placeholder customer yields null. Otherwise the sale customer's CpfCnpj is
        /// returned if valid. Example: the row holds an invalid document and the sale has a real
        /// customer with a valid one, so the customer's document is returned.
        /// </summary>
        public static string GetCpfCnpjIdentificado(VendaVO venda, double clienteConsumidorId)
        {
            if (venda == null || venda.Id == null)
            {
                return null;
            }
            string cpfCnpj = string.Empty;
            var identificacaoConsumidor = new VendaIdentificaConsumidorVO();
            identificacaoConsumidor = GetConsumidorIdentificado(venda, ExpressionList.New(() => identificacaoConsumidor.CpfCnpj));
            if (!string.IsNullOrEmpty(identificacaoConsumidor?.CpfCnpj))
            {
                cpfCnpj = identificacaoConsumidor.CpfCnpj;
                if (ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                {
                    return cpfCnpj;
                }
            }
            // With no customer on the sale, this comparison is false. The next check then finds no
            // CpfCnpj, and the method returns null.
            if (venda.Cliente?.Id == clienteConsumidorId)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(venda.Cliente?.CpfCnpj))
            {
                cpfCnpj = venda.Cliente.CpfCnpj;
                if (ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                {
                    return cpfCnpj;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a display name in this order: the row's NomeRazao, then the row's CpfCnpj, then
        /// the customer's name, then the customer's document, and finally "Consumidor". A null sale
        /// or id returns an empty string, not "Consumidor".
        /// </summary>
        public static string GetConsumidorIdentificadoNomeOuCpf(VendaVO venda, double clienteConsumidorId)
        {
            if (venda == null || venda.Id == null)
            {
                return string.Empty;
            }

            var identificacaoConsumidor = new VendaIdentificaConsumidorVO();
            identificacaoConsumidor = GetConsumidorIdentificado(venda, ExpressionList.New(() => identificacaoConsumidor.NomeRazao, () => identificacaoConsumidor.CpfCnpj));
            var consumidor = identificacaoConsumidor?.NomeRazao;
            if (string.IsNullOrEmpty(consumidor))
            {
                consumidor = identificacaoConsumidor?.CpfCnpj;
            }
            // With nothing on the identification row and no real customer on the sale, this
            // returns early and skips the customer reload below.
            if (string.IsNullOrEmpty(consumidor) && (venda.Cliente?.Id == null || venda.Cliente.Id == clienteConsumidorId))
            {
                return "Consumidor";
            }
            // When the sale's customer lacks a name or document, it is reloaded with just those
            // two columns. The result replaces venda.Cliente on the caller's object. This also
            // happens when a name was already found on the identification row.
            if (venda.Cliente != null
                && (string.IsNullOrEmpty(venda.Cliente.NomeRazao)
                    || string.IsNullOrEmpty(venda.Cliente.CpfCnpj)))
            {
                var cliente = new ClienteVO();
                venda.Cliente = ClienteBusiness.GetClienteVO(venda.Cliente, ExpressionList.New(() => cliente.NomeRazao, () => cliente.CpfCnpj));
            }
            if (string.IsNullOrEmpty(consumidor))
            {
                consumidor = venda.Cliente?.NomeRazao;
            }
            if (string.IsNullOrEmpty(consumidor))
            {
                consumidor = venda.Cliente?.CpfCnpj;
            }
            if (string.IsNullOrEmpty(consumidor))
            {
                consumidor = "Consumidor";
            }

            return consumidor;
        }

        /// <summary>
        /// Opens its own entity manager for a single read. The expressions choose which columns are
        /// loaded.
        /// </summary>
        public static VendaIdentificaConsumidorVO GetConsumidorIdentificado(VendaVO venda, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (venda == null || venda.Id == null)
            {
                return null;
            }
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetConsumidorIdentificado(em, venda, expressions);
            }
        }

        /// <summary>
        /// A null expression list loads the whole entity. The query is limited with 0, 1 and
        /// FirstOrDefault, so only the first matching row is returned, or null when there is none.
        /// </summary>
        public static VendaIdentificaConsumidorVO GetConsumidorIdentificado(IEntityManager em, VendaVO venda, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (venda == null || venda.Id == null)
            {
                return null;
            }
            var identificacaoConsumidorVO = new VendaIdentificaConsumidorVO();
            expressions = expressions ?? ExpressionList.New(() => identificacaoConsumidorVO);
            VendaIdentificaConsumidorVO[] vendaIdentificaConsumidorVO = em.Query(identificacaoConsumidorVO, expressions, DetachedCriteria.New(() => identificacaoConsumidorVO.VendaId == venda.Id), 0, 1).ToArray<VendaIdentificaConsumidorVO>();
            return vendaIdentificaConsumidorVO.FirstOrDefault();
        }

        /// <summary>
        /// Checks that the sale has an identification with both Endereco and Bairro filled. These
        /// are checked in that order, and msg holds the first problem found. A null sale returns
        /// false with msg left null.
        /// </summary>
        public static bool ContemConsumidorIdentificadoEntregaValido(VendaVO venda, out string msg)
        {
            msg = null;

            if (venda == null || venda.Id == null)
            {
                return false;
            }

            var identificacaoConsumidor = GetConsumidorIdentificado(venda, null);
            if (identificacaoConsumidor == null)
            {
                msg = "É necessário identificar o consumidor para emitir o controle de entrega.";
                return false;
            }
            if (string.IsNullOrEmpty(identificacaoConsumidor.Endereco))
            {
                msg = "O endereço de entrega é obrigatório.";
                return false;
            }
            if (string.IsNullOrEmpty(identificacaoConsumidor.Bairro))
            {
                msg = "O bairro de entrega é obrigatório.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens a manager only to run the existence check below.
        /// </summary>
        public static bool ContemConsumidorIdentificado(VendaVO venda)
        {
            if (venda == null || venda.Id == null)
            {
                return false;
            }
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemConsumidorIdentificado(em, venda);
            }
        }

        /// <summary>
        /// Selects only VendaId for at most one row and asks DataUtils.Any whether a row exists. No
        /// identification data is loaded.
        /// </summary>
        public static bool ContemConsumidorIdentificado(IEntityManager em, VendaVO venda)
        {
            if (venda == null || venda.Id == null)
            {
                return false;
            }
            var identificacaoConsumidorVO = new VendaIdentificaConsumidorVO();
            var query = em.Query(identificacaoConsumidorVO, ExpressionList.New(() => identificacaoConsumidorVO.VendaId), DetachedCriteria.New(() => identificacaoConsumidorVO.VendaId == venda.Id), 0, 1);
            return DataUtils.Any(em, query);
        }

        /// <summary>
        /// Treats a missing identification, one without ClienteId, or one linked to the placeholder
        /// consumer as matching any customer. Otherwise the ids are compared, which needs a
        /// non-null cliente. Example: ClienteId 57 against cliente.Id 57 gives true, and against 60
        /// gives false.
        /// </summary>
        public static bool ClienteIdentificacaoEstaIgualCliente(VendaIdentificaConsumidorVO identificacaoConsumidor, ClienteVO cliente, double clienteConsumidorId)
        {
            if (identificacaoConsumidor == null || identificacaoConsumidor.ClienteId == null || identificacaoConsumidor.ClienteId == clienteConsumidorId)
            {
                return true;
            }
            return identificacaoConsumidor.ClienteId == cliente.Id;
        }

        /// <summary>
        /// Saves only the Vendedor property of the sale inside its own transaction, rolling back
        /// and rethrowing on failure.
        /// </summary>
        public static void AtribuirVendedorVenda(VendaVO venda, VendedorVO vendedor)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    AtribuirVendedorVenda(em, venda, vendedor);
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
        /// Runs within the caller's transaction. There is no null check on venda, and vendedor is
        /// stored as given.
        /// </summary>
        public static void AtribuirVendedorVenda(IEntityManager em, VendaVO venda, VendedorVO vendedor)
        {
            venda.Vendedor = vendedor;
            em.Save(venda, () => venda.Vendedor);
        }

        /// <summary>
        /// Same pattern as the seller assignment, applied to the Operador property.
        /// </summary>
        public static void AtribuirOperadorVenda(VendaVO venda, OperadorVO operador)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    AtribuirOperadorVenda(em, venda, operador);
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
        /// Runs within the caller's transaction and saves only the Operador property.
        /// </summary>
        public static void AtribuirOperadorVenda(IEntityManager em, VendaVO venda, OperadorVO operador)
        {
            venda.Operador = operador;
            em.Save(venda, () => venda.Operador);
        }

        /// <summary>
        /// Appends the trimmed text as a new line to the sale's Falhas. Blank or null text is
        /// ignored. Starting from empty Falhas, "erro A" followed by "erro B" stores both as
        /// separate lines.
        /// </summary>
        public static void IncluirFalhaVenda(VendaVO venda, string falha)
        {
            falha = falha?.Trim();
            if (string.IsNullOrEmpty(falha))
            {
                return;
            }

            var builder = new StringBuilder(venda.Falhas);
            builder.AppendLine(falha);
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    venda.Falhas = builder.ToString();
                    em.Save(venda, () => venda.Falhas);
                    em.CommitTransaction();
                }
                catch
                {
                    // This handler does not rethrow. When the save fails, venda.Falhas in memory
                    // already holds the appended text while the stored value stays as before.
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Delegates with a null phone, which ends up as the phone value compared and stored.
        /// </summary>
        public static void AtribuirCompradorVenda(VendaVO venda, string comprador)
        {
            AtribuirCompradorVenda(venda, comprador, null);
        }

        /// <summary>
        /// The phone is reduced to digits before the comparison, so "(12) 34-56" matches a stored
        /// "123456", and an unchanged name and phone return without touching the database.
        /// </summary>
        public static void AtribuirCompradorVenda(VendaVO venda, string comprador, string compradorFone)
        {
            compradorFone = StringUtils.OnlyNumericChars(compradorFone);
            if (comprador == venda.Comprador && compradorFone == venda.CompradorFone)
            {
                return;
            }

            venda.Comprador = comprador;
            venda.CompradorFone = compradorFone;
            // Both properties go through CheckValue before the save that writes only Comprador and
            // CompradorFone.
            venda.CheckValue(entity => entity.Comprador);
            venda.CheckValue(entity => entity.CompradorFone);
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    em.Save(venda, () => venda.Comprador, () => venda.CompradorFone);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
