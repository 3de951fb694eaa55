/*
 * Adapts the consumer dialog to delivery services. It fetches the identification stored remotely
 * for the service, turns it into a starting ClienteVO and runs the shared dialog with the address
 * required. It then returns a new identification record, which keeps the previous customer id and
 * reuses the previous address id only when street, number and district are unchanged.
 */
using System.Windows.Forms;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// Identifies the consumer of a delivery service, address required. A service already
    /// identified starts from the identification the back office holds for it.
    /// </summary>
    public class FrmIdentificaConsumidorDelivery : FrmIdentificaConsumidor
    {
        public static bool IdentificarConsumidor(AtendimentoTempVW atendimento, out AtendimentoIdentificaConsumidorDelivery identificacaoConsumidor)
        {
            identificacaoConsumidor = null;

            AtendimentoIdentificaConsumidorDelivery atual = null;
            // Only a service with an Id is looked up; a null service or Id goes straight to a
            // blank form.
            if (atendimento?.Id != null)
                atual = AtendimentoMesaHelper.ReceiveAtendimentoIdentificacaoConsumidorDeliveryNoSistemaGestor(atendimento.Id.Value);

            ClienteVO cliente = null;
            if (atual != null)
            {
                // Without a customer id, a blank ClienteVO carries the stored fields. Town and
                // state are not copied from the record, so those boxes start from the loaded
                // customer or empty.
                cliente = atual.ClienteId.HasValue ? ClienteBusiness.NewClienteVOLoaded(atual.ClienteId.Value) : new ClienteVO();
                cliente.CpfCnpj = atual.CpfCnpj;
                cliente.NomeRazao = atual.NomeRazao;
                cliente.Endereco = atual.Endereco;
                cliente.Numero = atual.Numero;
                cliente.Bairro = atual.Bairro;
                cliente.Cep = atual.Cep;
                cliente.Fone = atual.Fone;
            }

            if (!Identificar(Global.FrmMain, cliente, true, out var identificado))
                return false;

            // No previous identification, or any change to street, number or district, counts as a
            // new address. For example, changing the number from 10 to 12 drops the old EnderecoId
            // and sets IsEnderecoNovo. Changes to postcode, phone or name do not count.
            var isEnderecoNovo = atual == null || atual.Endereco != identificado.Endereco || atual.Numero != identificado.Numero || atual.Bairro != identificado.Bairro;
            // The customer id always comes from the stored record, never from the dialog. The
            // municipality falls back to the company's, and the seller falls back to 0 when none
            // is set.
            identificacaoConsumidor = new AtendimentoIdentificaConsumidorDelivery
            {
                ClienteId = atual?.ClienteId,
                CpfCnpj = identificado.CpfCnpj,
                NomeRazao = identificado.NomeRazao,
                EnderecoId = isEnderecoNovo ? null : atual.EnderecoId,
                Endereco = identificado.Endereco,
                Numero = identificado.Numero,
                Bairro = identificado.Bairro,
                Cep = identificado.Cep,
                MunicipioId = atual?.MunicipioId ?? AppConfig.Empresa.MunicipioId,
                Fone = identificado.Fone,
                ComandaId = atendimento?.Comanda?.Id,
                VendedorId = AppConfig.Ambiente.Vendedor?.Id ?? 0,
                OperadorId = AppConfig.Ambiente.OperadorId,
                IsEnderecoNovo = isEnderecoNovo
            };
            return true;
        }

        /// <summary>
        /// Opens the base form with no starting consumer and the address required.
        /// </summary>
        public FrmIdentificaConsumidorDelivery() : base(null, true)
        {
        }
    }
}
