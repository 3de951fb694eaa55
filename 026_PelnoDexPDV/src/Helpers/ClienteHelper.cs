/*
 * Client lookups used during a sale. Most methods first ask DataSyncHelper to pull fresh data,
 * always with a 5000 timeout and a lazily built failure message, then read the local copy through
 * ClienteBusiness. Client photos are cached as files named by checksum; when fetching is
 * impossible they come from the file cache or from ClienteBusiness. Credit checks build a uniform
 * restriction message and may demand supervisor authentication before the sale continues. Other
 * helpers detect or reject the configured default consumer client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Helpers
{
    public static class ClienteHelper
    {
        /// <summary>
        /// Subfolder passed with a checksum to SistemaUtils.GetImagemFileName, so every cached
        /// client photo path is built the same way for reading and saving.
        /// </summary>
        private const string DIR_IMAGEM_CLIENTES = "Clientes";

        #region ClienteNaoConsumidor

        /// <summary>
        /// Returns null when the sale has no client id or its client is the configured consumer.
        /// Otherwise loads the client loading only the requested fields, by default Id, NomeRazao
        /// and CpfCnpj.
        /// </summary>
        public static ClienteVO GetClienteVendaNaoConsumidor(VendaVO venda,
            IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda.Cliente?.Id == null || venda.Cliente.Id == AppConfig.Ambiente.ClienteConsumidorId)
                return null;

            // clienteTemp exists only so the default lambdas can name the properties to load.
            var clienteTemp = new ClienteVO();
            expressionsUsed = expressionsUsed ?? ExpressionList.New(
                () => clienteTemp.Id,
                () => clienteTemp.NomeRazao,
                () => clienteTemp.CpfCnpj);

            return ClienteBusiness.GetClienteVO(venda.Cliente, expressionsUsed);
        }

        #endregion

        /// <summary>
        /// A failed receive returns null without consulting local data. After a successful receive,
        /// zero local matches give null and one match is returned directly. Several matches open a
        /// selection list on the main form, and null is returned when that selection returns false.
        /// </summary>
        public static ClienteVW ReceiveAndGetClientePorCpfCnpj(string cpfCnpj, bool isChecarSeEstaOnline)
        {
            if (!DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberClientePorCpfCnpj(cpfCnpj),
                    5000,
                    () =>
                        $"Falha ao atualizar dados do cliente '{cpfCnpj.FormatCpfCnpj()}'", isChecarSeEstaOnline))
                return null;

            var clientes = ClienteBusiness.GetClientesByCpfCnpj(cpfCnpj, null);
            if (clientes.Count == 0)
                return null;

            if (clientes.Count == 1)
                return clientes[0];

            ClienteVW cliente = null;
            // InvokeIfRequired runs the selection dialog on the main form's thread; the out
            // variable is filled there and read after the call.
            if (!Sistema.Global.FrmMain.InvokeIfRequired(form =>
                FrmClienteSelcionaItemList.SelecionarClientePorCpfCnpj(form, cpfCnpj.FormatCpfCnpj(), clientes,
                    out cliente)))
                return null;

            return cliente;
        }

        /// <summary>
        /// Unlike the CPF/CNPJ variant, this passes no online-check flag and returns the single
        /// client GetClienteByFone finds, with no selection step.
        /// </summary>
        public static ClienteVW ReceiveAndGetClientePorFone(string fone)
        {
            if (!DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberClientePorFone(fone),
                    5000,
                    () =>
                        $"Falha ao atualizar dados do cliente '{fone.FormatPhone()}'"))
                return null;

            return ClienteBusiness.GetClienteByFone(fone, null);
        }

        /// <summary>
        /// Reports success only for a non-empty byte array, so both null and zero-length results
        /// count as failure.
        /// </summary>
        private static bool ReceiveClienteImagem(ClienteVO cliente, out byte[] imagem)
        {
            imagem =
                DataSyncHelper.ReceiveWithoutThrowException(
                    receive => receive.ReceberClienteImagem(cliente),
                    5000,
                    () =>
                        $"Falha ao receber imagem do cliente '{cliente.Id}' no Sistema Gestor", false);
            return imagem?.Length > 0;
        }

        /// <summary>
        /// A null client yields null; a client with a null Id throws at Id.Value.
        /// </summary>
        public static Image GetClienteImagem(ClienteVO cliente)
        {
            if (cliente == null)
                return null;

            return GetClienteImagem(cliente.Id.Value);
        }

        public static Image GetClienteImagem(double clienteId)
        {
            return GetClienteImagem(clienteId, false);
        }

        /// <summary>
        /// Fetching from the sync layer is allowed only while AppConfig.Ambiente.IsOnline is true.
        /// </summary>
        public static Image GetClienteImagem(double clienteId, bool isMostrarImgSemFotoSeNaoExistir)
        {
            return GetClienteImagem(clienteId, AppConfig.Ambiente.IsOnline, isMostrarImgSemFotoSeNaoExistir);
        }

        /// <summary>
        /// Loads only ImagemChecksum. A missing checksum means no photo, giving the placeholder or
        /// null. Online, the photo is fetched and then read from its cache file. Offline or after a
        /// failed fetch, it tries the cache file, then the bytes from ClienteBusiness.GetImagem.
        /// </summary>
        private static Image GetClienteImagem(double clienteId, bool isPodeReceberDados,
            bool isMostrarImgSemFotoSeNaoExistir)
        {
            var cliente = new ClienteVO();
            cliente = ClienteBusiness.GetClienteVOById(clienteId, ExpressionList.New(
                () => cliente.ImagemChecksum));
            if (cliente == null || string.IsNullOrEmpty(cliente.ImagemChecksum))
            {
                return isMostrarImgSemFotoSeNaoExistir ? Properties.Resources.ImgSemFoto : null;
            }

            // Local function reading cliente.ImagemChecksum at each call, so its result follows
            // later changes to that property.
            string GetClienteImagemFileName() =>
                SistemaUtils.GetImagemFileName(DIR_IMAGEM_CLIENTES, cliente.ImagemChecksum);

            // The path is captured before the checksum may be cleared below, so the cache lookup
            // keeps the original name.
            var fileName = GetClienteImagemFileName();
            if (!File.Exists(fileName) && isPodeReceberDados) cliente.ImagemChecksum = null;

            byte[] imagem;
            // Short-circuit: when fetching is not allowed, ReceiveClienteImagem is not called and
            // imagem is assigned only inside this block.
            if (!isPodeReceberDados || !ReceiveClienteImagem(cliente, out imagem))
            {
                var imagemAtualCache = SistemaUtils.GetImagem(fileName);
                if (imagemAtualCache != null)
                    return imagemAtualCache;

                imagem = ClienteBusiness.GetImagem(cliente);
                if (imagem != null)
                    return Image.FromStream(new MemoryStream(imagem));
            }

            // Reached with null only when the fetch was skipped or failed and both local sources
            // returned nothing.
            if (imagem == null)
            {
                return isMostrarImgSemFotoSeNaoExistir ? Properties.Resources.ImgSemFoto : null;
            }

            // After a successful fetch the picture is read from the cache path, not decoded from
            // the received bytes.
            return SistemaUtils.GetImagem(GetClienteImagemFileName());
        }

        /// <summary>
        /// Writes to the same checksum-based path that GetClienteImagem reads from.
        /// </summary>
        public static void SalvarImagem(string checksum, byte[] imagem)
        {
            SistemaUtils.SalvarImagem(SistemaUtils.GetImagemFileName(DIR_IMAGEM_CLIENTES, checksum), imagem);
        }

        #region ClienteComprador

        /// <summary>
        /// No local lookup: the list comes straight from the sync call, with false passed for the
        /// online-check flag.
        /// </summary>
        public static IList<ClienteComprador> ReceiveAndGetClienteCompradoresPorFone(string fone)
        {
            return DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberClienteCompradoresPorFone(fone),
                5000, () =>
                    $"Falha ao obter comprador pelo fone '{fone.FormatPhone()}'", false);
        }

        #endregion

        #region ClienteHistoricoCheque

        public static IList<ClienteHistoricoCheque> ReceiveAndGetClienteHistoricoChequesPorCpfCnpj(string cpfCnpj,
            bool isChecarSeEstaOnline)
        {
            return DataSyncHelper.ReceiveWithoutThrowException(
                receive => receive.ReceberClienteHistoricosChequesPorCpfCnpj(cpfCnpj),
                5000, () =>
                    $"Falha ao obter histórico de cheques emitidos pelo CPF/CNPJ do '{cpfCnpj.FormatCpfCnpj()}'",
                isChecarSeEstaOnline);
        }

        #endregion

        #region ClienteEndereco

        public static IList<ClienteEnderecoTipo> ReceiveAndGetClienteTiposEndereco()
        {
            // No online-check argument is passed here, unlike the calls that pass false.
            return DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberClienteEnderecoTipos(),
                5000, () => "Falha ao obter tipos de endereço no Sistema Gestor");
        }

        public static IList<ClienteEndereco> ReceiveAndGetClienteEnderecos(double clienteId)
        {
            return DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberClienteEnderecos(clienteId),
                5000, () => $"Falha ao obter lista de endereços do cliente '{clienteId}'");
        }

        #endregion

        #region Cheques

        /// <summary>
        /// Uses DataSyncHelper.Receive bound to the calling form instead of
        /// ReceiveWithoutThrowException. A returned cheque gives true plus a message built from the
        /// CPF/CNPJ, since no client record is available here.
        /// </summary>
        public static (bool IsSituacaoRestricao, string msgRestricao) ChecarSeContemChequeDevolvido(
            System.Windows.Forms.Form form, string cpfCnpj,
            decimal valorPagamento)
        {
            bool isChequeDevolvido;
            isChequeDevolvido = DataSyncHelper.Receive(form, receive => receive.ChecarSeContemChequeDevolvido(cpfCnpj),
                5000, () =>
                    $"Falha ao checar se existe cheques emitidos pelo CPF/CNPJ do '{cpfCnpj.FormatCpfCnpj()}'");
            if (isChequeDevolvido)
            {
                return (true, FormatMensagemRestricao(cpfCnpj, (int)ClienteEstadoEnum.ContemChequeDevolvido,
                    valorPagamento));
            }

            return (false, null);
        }

        #endregion

        #region Estado

        /// <summary>
        /// Overloads fill in whichever identifier is missing, so the full version receives a client
        /// or a CPF/CNPJ.
        /// </summary>
        private static string FormatMensagemRestricao(string cpfCnpj, int restricao, decimal valorPagamento) =>
            FormatMensagemRestricao(null, cpfCnpj, restricao, valorPagamento);

        private static string FormatMensagemRestricao(ClienteVO cliente, int restricao, decimal valorPagamento) =>
            FormatMensagemRestricao(cliente, null, restricao, valorPagamento);

        private static string FormatMensagemRestricao(ClienteVO cliente, string cpfCnpj, int restricao,
            decimal valorPagamento)
        {
            // A client record wins: its id and DefaultText are shown; otherwise the formatted
            // CPF/CNPJ is used.
            var clienteTxt = cliente == null
                ? $"CPF/CNPJ: {cpfCnpj.FormatCpfCnpj()}"
                : $"Cliente: {cliente.Id} ({cliente.DefaultText})";

            // Produces the situation code, a blank line, the client line, then the payment value
            // formatted as currency on its own line.
            return $"Código da Situação: {restricao}" +
                   $"{StringUtils.NewLine(2)}{clienteTxt}" +
                   $"{StringUtils.NewLine(1)}Valor do Pagamento: {valorPagamento.FormatCurrency()}";
        }

        #endregion

        #region situacao

        /// <summary>
        /// Returns true when the sale may proceed. A returned cheque blocks it outright and fills
        /// msgRestricao, the only case that sets it. Debtor or defaulting states need one
        /// supervisor approval. Otherwise overdue titles and an exceeded limit are checked in turn,
        /// each requiring its own approval, so both prompts can appear. Throws if cliente.Id is
        /// null.
        /// </summary>
        public static bool ChecarSituacao(ClienteVW cliente, decimal valorPagamento, out string msgRestricao)
        {
            msgRestricao = null;
            var situacaoResult = ClienteBusiness.GetSituacao(cliente.Id.Value, valorPagamento);
            // Holds the state code for the message; the branches below may overwrite it with a
            // more specific code.
            var restricao = (int)situacaoResult.Estado;
            if (situacaoResult.Estado == ClienteEstadoEnum.ContemChequeDevolvido)
            {
                msgRestricao = FormatMensagemRestricao(cliente, restricao, valorPagamento);
                return false;
            }

            if (situacaoResult.Estado == ClienteEstadoEnum.Deverdor ||
                situacaoResult.Estado == ClienteEstadoEnum.Inadimplente)
            {
                if (!FrmAutenticaPessoa.AutenticarSupervisor($"Restrição {restricao}",
                        FormatMensagemRestricao(cliente, restricao, valorPagamento),
                        SupervisorCredencialEnum.ClienteRestricaoExcessao))
                    return false;
            }
            else
            {
                if (situacaoResult.ContemTitulosEmAtraso)
                {
                    // The message shows the overdue-titles code instead of the code of the
                    // returned state.
                    restricao = (int)ClienteEstadoEnum.PossuiTitulosEmAtraso;
                    // Unlike the other prompts, this passes an args object so the overdue day
                    // count reaches authentication with the ReceberDuplicata credential.
                    var autentica = new AutenticaSupervisorBusinessArgs
                    {
                        Credencial = SupervisorCredencialEnum.ReceberDuplicata,
                        QuantidadeDiasDplEmAtraso = situacaoResult.QuantidadeDiasDplEmAtrado
                    };
                    if (!FrmAutenticaPessoa.AutenticarSupervisor($"Restrição {restricao}",
                            FormatMensagemRestricao(cliente, restricao, valorPagamento),
                            autentica))
                        return false;
                }

                if (situacaoResult.IsLimiteExcedido)
                {
                    // Overwrites any earlier code, so the limit prompt shows its own code even
                    // after the overdue prompt.
                    restricao = (int)ClienteEstadoEnum.LimiteExcedido;
                    if (!FrmAutenticaPessoa.AutenticarSupervisor($"Restrição {restricao}",
                            FormatMensagemRestricao(cliente, restricao, valorPagamento),
                            SupervisorCredencialEnum.ClienteLimiteCredito))
                        return false;
                }
            }

            return true;
        }

        #endregion

        #region Consumidor Final

        public static bool IsClienteConsumidor(double? clienteId)
        {
            return clienteId == AppConfig.Ambiente.ClienteConsumidorId;
        }

        /// <summary>
        /// Extension form; a null client passes a null id to the comparison.
        /// </summary>
        public static bool IsClienteConsumidor(this ClienteVO cliente) => IsClienteConsumidor(cliente?.Id);

        /// <summary>
        /// Throws when the client is the configured consumer; the message includes its id and
        /// DefaultText.
        /// </summary>
        public static void ChecarSeClienteConsumidorPadrao(ClienteVO cliente)
        {
            if (IsClienteConsumidor(cliente))
                throw new InvalidOperationException(
                    $"Cliente '{cliente.Id}' ({cliente.DefaultText}) é consumidor padrão.");
        }

        public static void ChecarSeClienteEstaNulo(ClienteVO cliente)
        {
            if (cliente == null)
                throw new InvalidOperationException("Cliente não pode ser nulo.");
        }

        #endregion

        #region Financeiro

        /// <summary>
        /// Bulk refresh whose result is discarded, with false passed for the online-check flag.
        /// </summary>
        public static void ReceiveClienteFinanceiros(IList<double> clienteIds)
        {
            DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberClientesFinanceiros(clienteIds),
                5000, () => "Falha ao atualizar dados de clientes", false);
        }

        /// <summary>
        /// Returns false without any request when the client or its id is null; otherwise returns
        /// the result of refreshing that single id.
        /// </summary>
        public static bool ReceiveClienteFinanceiro(ClienteVO cliente, bool isChecarSeEstaOnline)
        {
            if (cliente?.Id == null)
                return false;

            var clienteId = (double)cliente.Id.Value;
            return DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberClientesFinanceiros(
                    new[]
                    {
                        clienteId
                    }),
                5000,
                () => $"Falha ao atualizar dados do cliente '{clienteId}'", isChecarSeEstaOnline);
        }

        #endregion
    }
}
