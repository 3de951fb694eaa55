/*
 * Turns one partial payment of an attendance into a sale and its financial entries, and formats a
 * sale's state as a colored label. The payment path loads the client, requires the user's default
 * register and an open session of it, and creates the partial sale. It then fills one
 * AtendimentoFaturamentoArgs and hands it to the generator that matches the billing type, each
 * with the cost center the company's preferences give for that type. Only after the generator
 * returns is the billing row marked confirmed and generated. Everything runs on the caller's
 * entity manager, so the caller owns the transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Business;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Atendimento.PontoVenda;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Core.Utils;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Business.Enums.Operacao.Liberacao;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Supervisor;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.Pessoa;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Drawing;
using System.Web.UI.HtmlControls;
using Veltatec.NFe.Url;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Nothing here opens or commits a transaction; when a later step throws, the sale created
        /// by GerarVendaParcial is undone only if the caller rolls back.
        /// </summary>
        public static void GerarPagamentoParcial(IEntityManager em, UsuarioVO usuario, AtendimentoVO atendimento, AtendimentoFaturamentoParcialArgs atendimentoFaturamentoParcialArgs, TipoOperacaoFinanceiraEnum tipoOrigem)
        {

            //-- recupera o cliente
            var cliente = new ClienteVW();
            // Only the listed client fields are loaded; the client goes into the args for every
            // billing type except cash.
            cliente = EntityUtils.GetEntityByCriteria(em
                                                  , cliente
                                                  , ExpressionList.New(
                                                      () => cliente.Id,
                                                      () => cliente.Conceito.Id,
                                                      () => cliente.Conceito.Descricao,
                                                      () => cliente.DiaVencimento,
                                                      () => cliente.DiasTolerancia,
                                                      () => cliente.Inativo,
                                                      () => cliente.Observacao,
                                                      () => cliente.Pessoa.Id,
                                                      () => cliente.Pessoa.ApelidoFantasia,
                                                      () => cliente.Pessoa.CpfCnpj,
                                                      () => cliente.Pessoa.DataAlteracao,
                                                      () => cliente.Pessoa.DataInclusao,
                                                      () => cliente.Pessoa.IeProdutor,
                                                      () => cliente.Pessoa.NomeRazao,
                                                      () => cliente.Pessoa.RgIe,
                                                      () => cliente.Pessoa.SituacaoReceita,
                                                      () => cliente.Pessoa.TipoPessoa,
                                                      () => cliente.Regiao.Id,
                                                      () => cliente.Regiao.Descricao,
                                                      () => cliente.Rota.Id,
                                                      () => cliente.Rota.Descricao,
                                                      () => cliente.Segmento.Id,
                                                      () => cliente.Segmento.Descricao,
                                                      () => cliente.Tipo.Id,
                                                      () => cliente.Tipo.Descricao
                                                      )
                                                  , DetachedCriteria.New(() => cliente.Id == atendimento.Cliente.Id));

            // The register checks come before the sale is created, so a user with no default
            // register or no open session fails before any sale is written.
            var registradora = RegistradoraBusiness.GetRegistradoraPadrao(em, atendimento.Empresa, usuario);
            if (registradora == null)
            {
                throw new Exception("Este usuário não possui registradora.");
            }

            // The opening found here is the one every financial entry below is posted against.
            var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora, null);
            if (registradoraAbertura == null)
            {
                throw new Exception("Não há nenhuma registradora aberta para este usuário.");
            }

            // The sale is created before the billing type is examined, so it exists even when the
            // type matches no branch below.
            var venda = VendaBusiness.GerarVendaParcial(em, usuario, atendimento, registradoraAbertura);

            // The billing row comes from the caller's args and is the same object that is flagged
            // and saved at the end.
            AtendimentoFaturamentoVO atendimentoFaturamento = atendimentoFaturamentoParcialArgs.AtendimentoFaturamento;

            var atendimentoFaturamentoArgs = new AtendimentoFaturamentoArgs();
            atendimentoFaturamentoArgs.Empresa = atendimento.Empresa;
            atendimentoFaturamentoArgs.Usuario = usuario;
            atendimentoFaturamentoArgs.AtendimentoFaturamento = atendimentoFaturamento;
            atendimentoFaturamentoArgs.RegistradoraAbertura = registradoraAbertura;
            // No change-register opening is set for partial payments; every branch posts to the
            // opening found above.
            atendimentoFaturamentoArgs.RegistradoraAberturaTroco = null;
            atendimentoFaturamentoArgs.TipoOrigem = tipoOrigem;
            atendimentoFaturamentoArgs.Venda = venda;
            // The financial entries share the new sale's operation.
            atendimentoFaturamentoArgs.Operacao = venda.Operacao;

            // Each branch reads its cost center from the company's attendance preferences for that
            // payment kind, and cash is the only branch that sets no client. Example: a Cartao
            // billing gets the card cost center, the client, the installment list, and the
            // billing's card network and brand.
            if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Dinheiro)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaDinheiro(em, atendimento.Empresa);
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                VendaBusiness.GerarFinanceiroRegistradora(em, atendimentoFaturamentoArgs);
            }
            else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Credito)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaCredito(em, atendimento.Empresa);
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                atendimentoFaturamentoArgs.Cliente = cliente;
                VendaBusiness.GerarFinanceiroCredito(em, atendimentoFaturamentoArgs);
            }
            else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Vale)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaVale(em, atendimento.Empresa);
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                atendimentoFaturamentoArgs.Cliente = cliente;
                atendimentoFaturamentoArgs.ValeControle = atendimentoFaturamento.ValeControle;
                // IsTroco picks GerarFinanceiroValeTroco instead of GerarFinanceiroVale; both
                // receive the billing's ValeControle.
                if (atendimentoFaturamento.IsTroco)
                {
                    VendaBusiness.GerarFinanceiroValeTroco(em, atendimentoFaturamentoArgs);
                }
                else
                {
                    VendaBusiness.GerarFinanceiroVale(em, atendimentoFaturamentoArgs);
                }
            }
            else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Duplicata)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaDuplicata(em, atendimento.Empresa);
                // The installment-based types (Duplicata, Cartao, Cheque, Boleto, Pix) take their
                // installments from the partial args, not from the billing row.
                var atendimentoFaturamentoParcelaList = atendimentoFaturamentoParcialArgs.AtendimentoFaturamentoParcelaList;
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                atendimentoFaturamentoArgs.Cliente = cliente;
                atendimentoFaturamentoArgs.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;
                VendaBusiness.GerarFinanceiroDuplicata(em, atendimentoFaturamentoArgs);
            }
            else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Cartao)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaCartao(em, atendimento.Empresa);
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                var atendimentoFaturamentoParcelaList = atendimentoFaturamentoParcialArgs.AtendimentoFaturamentoParcelaList;
                atendimentoFaturamentoArgs.Cliente = cliente;
                atendimentoFaturamentoArgs.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;
                atendimentoFaturamentoArgs.RedeCartao = atendimentoFaturamento.RedeCartao;
                atendimentoFaturamentoArgs.BandeiraCartao = atendimentoFaturamento.BandeiraCartao;
                VendaBusiness.GerarFinanceiroCartao(em, atendimentoFaturamentoArgs);
            }
            else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Cheque)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaCheque(em, atendimento.Empresa);
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                var atendimentoFaturamentoParcelaList = atendimentoFaturamentoParcialArgs.AtendimentoFaturamentoParcelaList;
                atendimentoFaturamentoArgs.Cliente = cliente;
                atendimentoFaturamentoArgs.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;
                VendaBusiness.GerarFinanceiroCheque(em, atendimentoFaturamentoArgs);
            }
            else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Boleto)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaBoleto(em, atendimento.Empresa);
                var atendimentoFaturamentoParcelaList = atendimentoFaturamentoParcialArgs.AtendimentoFaturamentoParcelaList;
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                atendimentoFaturamentoArgs.Cliente = cliente;
                atendimentoFaturamentoArgs.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;
                // A boleto also gets the company's default cedente from the financial preferences.
                atendimentoFaturamentoArgs.Cedente = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(em, atendimento.Empresa, false);
                VendaBusiness.GerarFinanceiroBoleto(em, atendimentoFaturamentoArgs);
            }
            else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Pix)
            {
                var centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaPix(em, atendimento.Empresa);
                // A Pix billing uses its own bank account when it has one and falls back to the
                // default Pix account otherwise.
                var contaBancariaPix = atendimentoFaturamento.ContaBancaria ?? ContaBancariaBusiness.GetContaBancariaPixPadrao(em);
                var atendimentoFaturamentoParcelaList = atendimentoFaturamentoParcialArgs.AtendimentoFaturamentoParcelaList;
                atendimentoFaturamentoArgs.CentroCusto = centroCusto;
                atendimentoFaturamentoArgs.Cliente = cliente;
                atendimentoFaturamentoArgs.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;
                atendimentoFaturamentoArgs.ContaBancariaPix = contaBancariaPix;
                VendaBusiness.GerarFinanceiroPix(em, atendimentoFaturamentoArgs);
            }

            // A billing type outside the branches above generates no financial entries but is
            // still flagged here.
            atendimentoFaturamento.IsConfirmado = true;
            atendimentoFaturamento.IsGerado = true;

            // Only the two flags are written, so any other field changed on the object is not
            // saved by this call.
            em.Save(atendimentoFaturamento, () => atendimentoFaturamento.IsConfirmado,
                                            () => atendimentoFaturamento.IsGerado);
        }


        /// <summary>
        /// Builds the label in two pieces: a bold black "Estado: " and the state's bold description
        /// in a color chosen by group, followed by " - ". Example: Cancelada gives "Estado: " in
        /// black, then its description in red, then " - ".
        /// </summary>
        public static string GetSituacao(VendaEstadoEnum vendaEstado, int fontSize = 11)
        {
            string situacao = String.Empty;

            // The fixed label goes through TextRenderer, while every description below goes
            // through UnescapedTextRenderer.
            var customTextRenderer = new CustomTextRenderer();
            // fontSize applies to both pieces; the default is 11.
            customTextRenderer.FontSize = fontSize;
            customTextRenderer.FontWeight = FontWeight.Bold;
            customTextRenderer.Color = Color.Black;
            customTextRenderer.TextRenderer = new TextRenderer();
            situacao = situacao + customTextRenderer.Print("Estado: ");

            // Concluded, pending-delivery, ECF-issued and partially pending sales are shown in
            // green.
            if ((vendaEstado == VendaEstadoEnum.Concluida) || (vendaEstado == VendaEstadoEnum.PendenteEntrega) || (vendaEstado == VendaEstadoEnum.EmitidaECF) ||
               (vendaEstado == VendaEstadoEnum.PendenteParcial))
            {
                customTextRenderer = new CustomTextRenderer();
                customTextRenderer.FontSize = fontSize;
                customTextRenderer.FontWeight = FontWeight.Bold;
                customTextRenderer.Color = Color.Green;
                customTextRenderer.TextRenderer = new UnescapedTextRenderer();
                situacao = situacao + customTextRenderer.Print(vendaEstado.Description());
            }
            else if ((vendaEstado == VendaEstadoEnum.PendenteEntregaNFe) || (vendaEstado == VendaEstadoEnum.PendenteEntregaNFCe) ||
                 (vendaEstado == VendaEstadoEnum.EmitidaNFe) || (vendaEstado == VendaEstadoEnum.EmitidaNFCe))
            {
                // NFe and NFCe states, pending or issued, are shown in medium blue.
                customTextRenderer = new CustomTextRenderer();
                customTextRenderer.FontSize = fontSize;
                customTextRenderer.FontWeight = FontWeight.Bold;
                customTextRenderer.Color = Color.MediumBlue;
                customTextRenderer.TextRenderer = new UnescapedTextRenderer();
                situacao = situacao + customTextRenderer.Print(vendaEstado.Description());
            }
            else if (vendaEstado == VendaEstadoEnum.Cancelada)
            {
                // Cancelled sales are shown in red.
                customTextRenderer = new CustomTextRenderer();
                customTextRenderer.FontSize = fontSize;
                customTextRenderer.FontWeight = FontWeight.Bold;
                customTextRenderer.Color = Color.Red;
                customTextRenderer.TextRenderer = new UnescapedTextRenderer();
                situacao = situacao + customTextRenderer.Print(vendaEstado.Description());
            }
            else
            {
                // Any other state falls back to black, the same as the label.
                customTextRenderer = new CustomTextRenderer();
                customTextRenderer.FontSize = fontSize;
                customTextRenderer.FontWeight = FontWeight.Bold;
                customTextRenderer.Color = Color.Black;
                customTextRenderer.TextRenderer = new UnescapedTextRenderer();
                situacao = situacao + customTextRenderer.Print(vendaEstado.Description());
            }

            // The separator is appended in every case, so the result always ends in " - ".
            situacao = situacao + " - ";

            return situacao;
        }
    }
}
