/*
 * Handles NF-e steps that go through the SEFAZ web service: voiding a range of note numbers,
 * sending a correction letter (CC-e), cancelling a linked return record, and turning an
 * atendimento's billing into receivables for a note. Both SEFAZ methods follow the same path. They
 * read the company's certificate serial, release package, environment and log flag from the EFD
 * preferences. They build an ISefazServico for the company's UF, call a helper, and then write the
 * reply onto the notes. Writes save only the listed properties. The correction letter opens and
 * commits its own entity manager and transaction, while the other methods write through the
 * caller's em.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Xml.Serialization;
using System.Net.NetworkInformation;


using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;

using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;



using Veltatec.NFe.Util;
using Veltatec.NFe.Url;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Cadastros.Sistema;
using System.Security.Cryptography.X509Certificates;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework;
using PelnoDex.Business.Preferencias.Empresa.EFD;


namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        

        /// <summary>
        /// Sends a single voiding request for numeroInicial..numeroFinal and applies its one reply
        /// to every note in the list, so all notes end in the same branch. The list must hold at
        /// least one note, because the first note supplies the series and model for the whole
        /// range. The range numbers are sent as given and are not read from the list. Returns the
        /// service message, or an error-prefixed message when the status matches no branch and the
        /// note is already Inutilizada.
        /// </summary>
        public static String InutilizarFaixaDeNotaFiscal(IEntityManager em, List<NotaFiscalPropriaVO> notaFiscalInutilizadaList, EmpresaVW empresa,UsuarioVO usuario, String serverPath, Int32 numeroInicial, Int32 numeroFinal)
        {
            
            // The serial comes from the company's preferences. A missing certificate aborts before
            // any service is built or called.
            String serialCertificado = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(em, empresa);
            X509Certificate2 certificado = SignUtils.FindCertificateBySerialNumber(serialCertificado);
            if (certificado == null)
                throw new Exception("Certificado '" + serialCertificado + "' inválido.");

            Int32 pacote = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(em, empresa);

            Int32 ambiente = PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(em, empresa);

            String uf = empresa.Endereco.Municipio.UF.Sigla;

            Boolean gerarLogServico = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(em, empresa);

            // The service is chosen by release package, environment and the UF of the company's
            // address. EnviarCartaCorrecao builds it the same way.
            ISefazServico sefazServico = Veltatec.NFe.Client.Servicos.SefazServicoFactory.CreateService(pacote, ambiente, uf, serverPath, gerarLogServico);

            NotaFiscalPropriaVO notaFiscal = notaFiscalInutilizadaList.FirstOrDefault();

            //cnpj
            String cnpj = empresa.PessoaJuridica?.Pessoa?.CpfCnpj;
            // Series and model come only from the first note, so every note in the list is assumed
            // to share them.
            String serie = notaFiscal.Serie;
            // The justification is a fixed text sent in upper case for every request.
            String justificativa = "Inutilizacao de nota fiscal".ToUpper();
            String modelo = notaFiscal.Modelo.Id;

            // One request covers the whole range; the loop below does not call the service again.
            NFeInutilizacaoResult retorno = NFeInutilizacaoHelper.InutilizarNFe(
                                    sefazServico, serie, numeroInicial, numeroFinal, cnpj, justificativa, certificado, modelo);

            

            String msg = retorno.Mensagem;

            // cStat is the same on every pass, so the order of the checks below decides the state
            // for all notes. The voided check comes first, then authorized, cancelled and denied.
            foreach (NotaFiscalPropriaVO notaFiscalPropriaInutilizada in notaFiscalInutilizadaList)
            {

                Int32 cStat = retorno.cStat;
                if (NFeStatusHelper.IsInutilizada(cStat))
                {
                    // The number is now voided, so the access key is cleared and the voiding
                    // protocol and returned XML are kept. ProcInutNFe may be null, and then
                    // XmlInutilizacao becomes null.
                    notaFiscalPropriaInutilizada.Estado = NotaFiscalPropriaEstado.Inutilizada;
                    notaFiscalPropriaInutilizada.NumeroProtocoloInutilizacao = retorno.nProtInutNFe;
                    notaFiscalPropriaInutilizada.XmlInutilizacao = retorno.ProcInutNFe?.OuterXml;
                    // Motivo is appended, not replaced, so repeated attempts pile up messages. If
                    // Motivo is null, C# concatenation treats it as empty and only the new message
                    // remains.
                    notaFiscalPropriaInutilizada.Motivo += retorno.Mensagem;
                    notaFiscalPropriaInutilizada.Chave = null;
                    // Only the five changed properties are written.
                    em.Save(notaFiscalPropriaInutilizada, () => notaFiscalPropriaInutilizada.Estado, () => notaFiscalPropriaInutilizada.Motivo, () => notaFiscalPropriaInutilizada.NumeroProtocoloInutilizacao, () => notaFiscalPropriaInutilizada.XmlInutilizacao, () => notaFiscalPropriaInutilizada.Chave);
                }
                else if (NFeStatusHelper.IsAutorizada(cStat))
                {
                    // The reply reports the number as used by an authorized note, so the note
                    // takes that state and its regular protocol.
                    notaFiscalPropriaInutilizada.Estado = NotaFiscalPropriaEstado.Autorizada;
                    notaFiscalPropriaInutilizada.NumeroProtocolo = retorno.nProt;
                    notaFiscalPropriaInutilizada.Motivo += retorno.Mensagem;
                    em.Save(notaFiscalPropriaInutilizada, () => notaFiscalPropriaInutilizada.Estado, () => notaFiscalPropriaInutilizada.Motivo, () => notaFiscalPropriaInutilizada.NumeroProtocolo);

                }
                else if (NFeStatusHelper.IsCancelada(cStat))
                {
                    notaFiscalPropriaInutilizada.Estado = NotaFiscalPropriaEstado.Cancelada;
                    // A cancelled note stores the cancellation event protocol, not nProt.
                    notaFiscalPropriaInutilizada.NumeroProtocoloCancelamento = retorno.nProtEventoNFeCancelamento;
                    notaFiscalPropriaInutilizada.Motivo += retorno.Mensagem;
                    em.Save(notaFiscalPropriaInutilizada, () => notaFiscalPropriaInutilizada.Estado, () => notaFiscalPropriaInutilizada.Motivo, () => notaFiscalPropriaInutilizada.NumeroProtocoloCancelamento);
                }
                else if (NFeStatusHelper.IsDenegada(cStat))
                {
                    // A denied note stores nProt in the same field as an authorized one.
                    notaFiscalPropriaInutilizada.Estado = NotaFiscalPropriaEstado.Denegada;
                    notaFiscalPropriaInutilizada.NumeroProtocolo = retorno.nProt;
                    notaFiscalPropriaInutilizada.Motivo += retorno.Mensagem;
                    em.Save(notaFiscalPropriaInutilizada, () => notaFiscalPropriaInutilizada.Estado, () => notaFiscalPropriaInutilizada.Motivo, () => notaFiscalPropriaInutilizada.NumeroProtocolo);
                }
                else
                {
                    // In this branch Motivo changes only on the object; no Save runs here.
                    notaFiscalPropriaInutilizada.Motivo += retorno.Mensagem;
                    // This message becomes the return value whenever the loop finishes without
                    // throwing.
                    msg = String.Format("Erro ao inutilizar nota fiscal.\n{0}", retorno.Mensagem);

                    // A note already marked Inutilizada lets the loop go on. Any other note throws
                    // here, before any note in this branch is saved.
                    if (notaFiscalPropriaInutilizada.Estado != NotaFiscalPropriaEstado.Inutilizada)
                    {
                        throw new Exception(retorno.Mensagem);
                    }
                }
            }


            return msg;
        }

        /// <summary>
        /// Does nothing unless the note's CFOP is flagged as a return. It then looks up the return
        /// record whose NotaPropriaPrimaryKey equals the note's PrimaryKey and marks it cancelled
        /// by the given user. If no record matches, nothing is written.
        /// </summary>
        public static void CancelarOperacaoDevolucao(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, UsuarioVO usuario)
        {
            if (notaFiscalPropria.Cfop.IsDevolucao)
            {
                NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao = new NotaFiscalPropriaDevolucaoVO();

                //encontrando a nota de cupom referente a devolução
                notaFiscalPropriaDevolucao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, notaFiscalPropriaDevolucao
                    , ExpressionList.New(() => notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id
                                        , () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id
                                        , () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Serie
                                        , () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Numero
                                        , () => notaFiscalPropriaDevolucao.NotaPropriaPrimaryKey)
                    , DetachedCriteria.New(() => notaFiscalPropriaDevolucao.NotaPropriaPrimaryKey == notaFiscalPropria.PrimaryKey));

                if (notaFiscalPropriaDevolucao != null)
                {                    
                    notaFiscalPropriaDevolucao.MakeLoaded();
                    notaFiscalPropriaDevolucao.Estado = DevolucaoEstadoEnum.Cancelado;
                    // The cancellation time is the server's local clock, not a time from SEFAZ.
                    notaFiscalPropriaDevolucao.DataCancelamento = DateTime.Now;
                    notaFiscalPropriaDevolucao.UsuarioCancelamento = usuario;

                    // Only state, date and user are written, through the caller's em and
                    // transaction.
                    em.Save(notaFiscalPropriaDevolucao, () => notaFiscalPropriaDevolucao.Estado, () => notaFiscalPropriaDevolucao.DataCancelamento, () => notaFiscalPropriaDevolucao.UsuarioCancelamento);
                }
            }
        }

        /// <summary>
        /// Registers a correction letter at SEFAZ for an authorized model 55 note, then stores it
        /// locally. sequencia is both the event sequence sent to the service and the Id of the
        /// saved record. Takes no em, so it loads the company and opens its own entity manager.
        /// </summary>
        public static EnviarCartaCorrecaoResult EnviarCartaCorrecao(NotaFiscalPropriaVO notaFiscalPropria, UsuarioVO usuario, String serverPath, String texto, Int32 sequencia)
        {
            // A correction needs an authorized note, so an empty protocol number stops the method
            // before any lookup.
            if (StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocolo))
            {
                throw new Exception("Não é possível gerar uma CC-e de uma nota fiscal não protocolada.");
            }

            // notas do tipo avulsa devem abortar
            if (notaFiscalPropria.Modelo.Id != "55")
            {
                // Every model other than "55" is rejected here.
                throw new Exception(String.Format("Nota fiscal modelo {0} não permite o evento de Carta de Correção.", notaFiscalPropria.Modelo.Id));
            }

            EmpresaVW empresa = new EmpresaVW();

            // The company is loaded with only the CNPJ and the municipality and UF abbreviations
            // that the steps below read.
            empresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(notaFiscalPropria.Empresa.Id)
                , ExpressionList.New(() => empresa.PessoaJuridica.Pessoa.CpfCnpj
                                    , () => empresa.Endereco.Municipio.Sigla
                                    , () => empresa.Endereco.Municipio.UF.Sigla));

            // These overloads take the company alone, with no entity manager.
            String serialCertificado = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(empresa);
            X509Certificate2 certificado = SignUtils.FindCertificateBySerialNumber(serialCertificado);
            if (certificado == null)
            {
                throw new Exception("Certificado '" + serialCertificado + "' inválido.");
            }

            Int32 pacote = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(empresa);
            Int32 ambiente = PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(empresa);
            String uf = empresa.Endereco.Municipio.UF.Sigla;
            Boolean gerarLogServico = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(empresa);

            ISefazServico sefazServico = Veltatec.NFe.Client.Servicos.SefazServicoFactory.CreateService(pacote, ambiente, uf, serverPath, gerarLogServico);

            // Unlike the voiding method, this line reads the CNPJ without null-conditional access.
            String cnpj = empresa.PessoaJuridica.Pessoa.CpfCnpj;

            // The note's stored access key identifies the note in the event.
            NFeRecepcaoEventoCartaCorrecaoResult retorno = NFeRecepcaoEventoCartaCorrecaoHelper.EfetuarCartaCorrecao(
                                    sefazServico, sequencia, notaFiscalPropria.Chave, texto, cnpj, certificado);

            // Any status other than 135 throws the service message before anything is written
            // locally.
            if (retorno.cStat != 135)
            {
                throw new Exception(retorno.Mensagem);
            }

            NotaFiscalPropriaCartaCorrecaoVO cartaCorrecao;

            // The SEFAZ call has already finished, so a rollback inside this block removes only
            // the local writes, not the registered event.
            using (IEntityManager _em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    _em.BeginTransaction();

                    // The service message is appended to Motivo and saved within the same
                    // transaction as the letter.
                    notaFiscalPropria.Motivo += retorno.Mensagem;
                    _em.Save(notaFiscalPropria, () => notaFiscalPropria.Motivo);

                    cartaCorrecao = new NotaFiscalPropriaCartaCorrecaoVO();
                    // The record's Id is the sequence number converted to Double.
                    cartaCorrecao.Id = (Double)sequencia;
                    cartaCorrecao.NotaFiscalPropria = notaFiscalPropria;
                    cartaCorrecao.Usuario = usuario;
                    // The timestamp is the registration time returned by SEFAZ, converted from its
                    // string form.
                    cartaCorrecao.DataHora = ConvertibleUtils.ToDateTime(retorno.dhRegEvento);
                    cartaCorrecao.NumeroProtocolo = retorno.nProt;
                    cartaCorrecao.DescricaoEvento = retorno.descEvento;
                    // Texto is the correction text echoed back in the reply, not the texto
                    // argument.
                    cartaCorrecao.Texto = retorno.xCorrecao;
                    cartaCorrecao.CondicaoUso = retorno.xCondUso;

                    _em.Save(cartaCorrecao);
                    _em.CommitTransaction();
                }
                catch
                {
                    // The rollback runs on any failure, and the bare throw rethrows the original
                    // exception with its stack intact.
                    _em.RollbackTransaction();
                    throw;
                }
            }

            // The letter record and the service message are returned together.
            return new EnviarCartaCorrecaoResult() { CartaoCorrecao = cartaCorrecao, Msg = retorno.Mensagem };
        }

        /// <summary>
        /// Copies each billing entry of the atendimento, matched by atendimento and company, into a
        /// receivable tied to the note's operation, along with its instalments. It then sets the
        /// note's payment type. With no billing entries, nothing is created and Vista is saved.
        /// </summary>
        public static void GerarFaturaFromAtendimento(IEntityManager em,AtendimentoVO atendimento, NotaFiscalPropriaVO notaFiscalPropria)
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            AtendimentoFaturamentoVO[] atendimentoFaturamentoArray = em.GetAllArray(atendimentoFaturamento
                , ExpressionList.New(() => atendimentoFaturamento)
                , DetachedCriteria.New(() => atendimentoFaturamento.Atendimento.Id == atendimento.Id
                                            && atendimentoFaturamento.Atendimento.Empresa.Id == atendimento.Empresa.Id));

            // Starts as Vista and can only move to Prazo.
            TipoPagamentoEnum tipoPagamento = TipoPagamentoEnum.Vista;

            foreach (AtendimentoFaturamentoVO atendimentoFaturamentoItem in atendimentoFaturamentoArray)
            {
                OperacaoFaturamentoReceberVO operFaturamentoReceber = new OperacaoFaturamentoReceberVO();
                operFaturamentoReceber.Operacao = notaFiscalPropria.Operacao;
                operFaturamentoReceber.FormaPagamento = atendimentoFaturamentoItem.FormaPagamento;
                operFaturamentoReceber.QtdParcelas = atendimentoFaturamentoItem.QtdParcelas;

                // Both paid value and invoice value take the product portion of the amount paid.
                operFaturamentoReceber.ValorPago = atendimentoFaturamentoItem.ValorPagoProduto;
                operFaturamentoReceber.ValorFatura = atendimentoFaturamentoItem.ValorPagoProduto;

                operFaturamentoReceber.Tipo = atendimentoFaturamentoItem.Tipo;

                operFaturamentoReceber.TipoOperacaoFinanceira = TipoOperacaoFinanceiraEnum.NFPropria;

                //Dados do cheque
                operFaturamentoReceber.NumeroAutorizacao = atendimentoFaturamentoItem.NumeroAutorizacao;
                operFaturamentoReceber.NumeroDoc = atendimentoFaturamentoItem.NumeroDoc;
                operFaturamentoReceber.Banco = atendimentoFaturamentoItem.Banco;
                operFaturamentoReceber.Agencia = atendimentoFaturamentoItem.Agencia;
                operFaturamentoReceber.NumeroConta = atendimentoFaturamentoItem.NumeroConta;
                operFaturamentoReceber.Emitente = atendimentoFaturamentoItem.Emitente;
                operFaturamentoReceber.CpfCnpjEmitente = atendimentoFaturamentoItem.CpfCnpjEmitente;
                operFaturamentoReceber.Fone = atendimentoFaturamentoItem.Fone;

                // Saved before its instalments so that each instalment can reference it.
                em.Save(operFaturamentoReceber);

                // One entry of any type other than Dinheiro switches the whole note to Prazo. For
                // example, entries of Dinheiro and then any other type give Prazo, and later
                // Dinheiro entries do not change it back.
                if (operFaturamentoReceber.Tipo != FaturamentoTipoEnum.Dinheiro)
                {
                    tipoPagamento = TipoPagamentoEnum.Prazo;
                }

                AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                // Instalments are queried per entry by atendimento, company and entry id, so each
                // receivable gets only its own instalments.
                AtendimentoFaturamentoParcelaVO[] atendimentoFaturamentoParcelaArray = em.GetAllArray(atendimentoFaturamentoParcela
                    , ExpressionList.New(() => atendimentoFaturamentoParcela)
                    , DetachedCriteria.New(() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamentoItem.Atendimento.Id
                                                && atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimentoFaturamentoItem.Atendimento.Empresa.Id
                                                && atendimentoFaturamentoParcela.AtendimentoFaturamento.Id == atendimentoFaturamentoItem.Id));

                foreach (AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcelaItem in atendimentoFaturamentoParcelaArray)
                {
                    OperacaoFaturamentoReceberParcelaVO operFaturamentoReceberParcela = new OperacaoFaturamentoReceberParcelaVO();
                    operFaturamentoReceberParcela.OperacaoFaturamentoReceber = operFaturamentoReceber;
                    operFaturamentoReceberParcela.Emissao = atendimentoFaturamentoParcelaItem.Emissao;
                    operFaturamentoReceberParcela.Vencimento = atendimentoFaturamentoParcelaItem.Vencimento;
                    // The instalment value is the product portion, matching the receivable totals
                    // above.
                    operFaturamentoReceberParcela.Valor = atendimentoFaturamentoParcelaItem.ValorProduto;
                    operFaturamentoReceberParcela.Tipo = atendimentoFaturamentoParcelaItem.Tipo;
                    
                    //Dados do cheque
                    operFaturamentoReceberParcela.NumeroCheque = atendimentoFaturamentoParcelaItem.NumeroCheque;

                    em.Save(operFaturamentoReceberParcela);
                }
            }

            // Only TipoPagamento is written on the note, after all receivables and instalments are
            // saved.
            notaFiscalPropria.TipoPagamento = tipoPagamento;
            em.Save(notaFiscalPropria, () => notaFiscalPropria.TipoPagamento);
        }
    }
}
