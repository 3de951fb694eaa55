/*
 * Builds, signs and validates the XML of an outgoing electronic invoice, either model 55 (NF-e) or
 * model 65 (NFC-e), from a stored invoice record, and writes the resulting access key and,
 * optionally, the signed XML back to that record. GerarNFe loads the issuing company and the
 * recipient, applies the recipient rules for each model, picks the destination indicator and finds
 * the signing certificate. It then fills separate argument objects for identification, payment,
 * issuer, recipient, references, items with their taxes, totals, transport and additional
 * information, and hands them all to NFeXmlHelper.GerarAssinarValidarNFeXml. Along the way it
 * saves NCM/CEST corrections, approximate tax values and item numbers for each item, and may
 * append a credit text to Observacao. Any failure is rethrown with a "Falha ao gerar XML" prefix,
 * and the certificate is reset in every case.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.BusinessArgs.InfNFeDetImposto;
using Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms;
using Veltatec.NFe.Business.BusinessArgs.InfNFeTransp;
using Veltatec.NFe.Business.Utils;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Destinatario;
using Veltatec.NFe.Model.InfNFe.Detalhe;
using Veltatec.NFe.Model.InfNFe.Detalhe.DeclaracaoImportacao;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.InfNFe.Pagamento;
using Veltatec.NFe.Util.Utils;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Entry point for generating one invoice's XML. tipoEmissao goes straight into the
        /// identification block, isValidarXml is handed to the XML helper, and isGravarXml only
        /// decides whether the signed XML text is stored on the record. Several em.Save calls run
        /// before the XML is built: item NCM/CEST corrections, item approximate-tax values and item
        /// numbers, and the credit observation. A later exception does not undo them within this
        /// method.
        /// </summary>
        public static void GerarNFe(IEntityManager em, ISefazServico service, NotaFiscalPropriaVO notaFiscalPropria, int tipoEmissao, bool isGravarXml, bool isValidarXml)
        {
            // A null record returns quietly with no exception, just like the already-final states
            // checked next. In those checks a final state counts only when its protocol number is
            // also present; an authorised record with an empty protocol is generated again.
            if (notaFiscalPropria == null)
                return;

            // Ignora caso já esteja autorizada
            if (CollectionUtils.In(notaFiscalPropria.Estado, Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Autorizada, Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Contingencia) &&
                !string.IsNullOrEmpty(notaFiscalPropria.NumeroProtocolo))
                return;

            // Ignora caso já esteja cancelada
            if (CollectionUtils.In(notaFiscalPropria.Estado, Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Cancelada) &&
                !string.IsNullOrEmpty(notaFiscalPropria.NumeroProtocoloCancelamento))
                return;

            // Ignora caso já esteja inutilizada
            if (CollectionUtils.In(notaFiscalPropria.Estado, Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Inutilizada) &&
                !string.IsNullOrEmpty(notaFiscalPropria.NumeroProtocoloInutilizacao))
                return;

            // Certificado digital
            X509Certificate2 certificate = null;

            // Every step inside the try, including the early validation throws, ends up wrapped by
            // the catch below. The finally releases the certificate even when generation fails
            // part-way.
            try
            {
                #region Recuperar dados

                EmpresaVW empresa = new EmpresaVW();
                // Only the listed company columns are loaded, namely person, address,
                // municipality, UF, country, phone and contract. Any other property read later
                // from empresa comes from this partial projection.
                empresa = em.GetEntityByCriteria(empresa, ExpressionList.New(
                                                                                () => empresa.Id,
                                                                                () => empresa.PessoaJuridica.Pessoa.Id,
                                                                                () => empresa.PessoaJuridica.Pessoa.NomeRazao,
                                                                                () => empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                                                                                () => empresa.PessoaJuridica.Pessoa.RgIe,
                                                                                () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                                                                () => empresa.PessoaJuridica.Pessoa.IndicadorIe,
                                                                                () => empresa.PessoaJuridica.Pessoa.TipoPessoa,
                                                                                () => empresa.Endereco.Descricao,
                                                                                () => empresa.Endereco.Municipio.Id,
                                                                                () => empresa.Endereco.Municipio.Nome,
                                                                                () => empresa.Endereco.Municipio.Sigla,
                                                                                () => empresa.Endereco.Municipio.UF.Id,
                                                                                () => empresa.Endereco.Municipio.Pais.Nome,
                                                                                () => empresa.Endereco.Cep,
                                                                                () => empresa.Endereco.Numero,
                                                                                () => empresa.Endereco.Complemento,
                                                                                () => empresa.Endereco.Bairro.Nome,
                                                                                () => empresa.Fone.Fone,
                                                                                () => empresa.Contrato),
                                                                    DetachedCriteria.NewFromKeys(empresa, notaFiscalPropria.Empresa.PrimaryKey));

                // Stays internal unless the non-NFC-e branch below changes it. For model 65 it is
                // always internal.
                IdentificadorDestinoOperacao indicadorLocalDestinatario = IdentificadorDestinoOperacao.OperacaoInterna;

                PessoaVW destinatarioPessoa = null;
                // The recipient is loaded only when the note references a person. Without one,
                // model 55 is rejected at once, and other models go on with destinatarioPessoa
                // null.
                if (notaFiscalPropria.DestinatarioPessoa != null)
                {
                    destinatarioPessoa = new PessoaVW();
                    destinatarioPessoa = em.GetEntityByCriteria(destinatarioPessoa, ExpressionList.New(
                                                                                                            () => destinatarioPessoa.Id,
                                                                                                            () => destinatarioPessoa.CpfCnpj,
                                                                                                            () => destinatarioPessoa.NomeRazao,
                                                                                                            () => destinatarioPessoa.ApelidoFantasia,
                                                                                                            () => destinatarioPessoa.RgIe,
                                                                                                            () => destinatarioPessoa.IeProdutor,
                                                                                                            () => destinatarioPessoa.IndicadorIe,
                                                                                                            () => destinatarioPessoa.TipoPessoa,
                                                                                                            () => destinatarioPessoa.Email,
                                                                                                            () => destinatarioPessoa.Endereco.Descricao,
                                                                                                            () => destinatarioPessoa.Endereco.Municipio.Id,
                                                                                                            () => destinatarioPessoa.Endereco.Municipio.Nome,
                                                                                                            () => destinatarioPessoa.Endereco.Municipio.Sigla,
                                                                                                            () => destinatarioPessoa.Endereco.Municipio.UF.Id,
                                                                                                            () => destinatarioPessoa.Endereco.Municipio.Pais.Nome,
                                                                                                            () => destinatarioPessoa.Endereco.Cep,
                                                                                                            () => destinatarioPessoa.Endereco.Numero,
                                                                                                            () => destinatarioPessoa.Endereco.Complemento,
                                                                                                            () => destinatarioPessoa.Endereco.Bairro.Nome,
                                                                                                            () => destinatarioPessoa.Endereco.Pais.Nome,
                                                                                                            () => destinatarioPessoa.Fone.Fone,
                                                                                                            () => destinatarioPessoa.IdEstrangeiro),
                                                                                                DetachedCriteria.NewFromKeys(destinatarioPessoa, notaFiscalPropria.DestinatarioPessoa.PrimaryKey));
                }
                else
                {
                    // Model identifiers are compared as strings throughout: "55" is NF-e and "65"
                    // is NFC-e.
                    if (notaFiscalPropria.Modelo.Id == "55")
                        throw new Exception("Não é possível gerar uma Nota Fiscal Eletrônica sem destinatário.");
                }

                //Recupera o cliente consumidor do banco de dados.
                ClienteVW clienteConsumidor = new ClienteVW();
                // The company's general consumer client, used to recognise anonymous sales. It may
                // come back null, and that is checked only on the NFC-e path where the note's
                // person is a registered client.
                clienteConsumidor = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, empresa, ExpressionList.New(() => clienteConsumidor.Id, () => clienteConsumidor.Pessoa.Id), true);

                //Verifica se existe a cfop para a nota sendo carregada
                notaFiscalPropria.Cfop = EntityUtils.FillEntity(notaFiscalPropria.Cfop, em);

                //Caso o modelo da nota seja NFC-e (65)
                if (notaFiscalPropria.Modelo.Id == "65")
                {
                    ClienteVO clienteNotaFiscal = null;
                    // For NFC-e the recipient is kept only when the chosen person is also
                    // registered as a client. If no client row matches, the dest group is left
                    // empty even though a person was picked.
                    if (notaFiscalPropria.DestinatarioPessoa != null)
                    {
                        clienteNotaFiscal = new ClienteVO();
                        clienteNotaFiscal = em.GetEntityByCriteria(clienteNotaFiscal, ExpressionList.New(() => clienteNotaFiscal.Id), DetachedCriteria.New(() => clienteNotaFiscal.Pessoa.Id == notaFiscalPropria.DestinatarioPessoa.Id));
                    }

                    // Example: a counter sale to the general consumer with no valid CPF/CNPJ typed
                    // on the note drops the recipient, so the XML has no identified buyer. The
                    // same consumer with a valid CPF keeps destinatarioPessoa, and the consumer
                    // branch further down then copies only the document number.
                    if (clienteNotaFiscal == null)
                    {
                        // Caso não tenha sido escolhido a pessoa, não preenche o destino
                        destinatarioPessoa = null;
                    }
                    else
                    {
                        //Caso não exista um cliente consumidor geral, lança mensagem de erro.
                        if (clienteConsumidor == null)
                            throw new Exception("Cliente Consumidor não informado nas preferências");

                        //Caso o cliente consumidor seja o mesmo da nota, não passa o CPF/CNPJ do consumidor.
                        if (clienteConsumidor.PrimaryKey.Equals(clienteNotaFiscal.PrimaryKey))
                        {
                            // Caso não tenha sido escolhido a pessoa, não preenche o destino
                            if (!ValidatorHelper.ValidarCnpjCpf(notaFiscalPropria.DestinatarioCpfCnpj))
                                destinatarioPessoa = null;
                        }
                    }
                }
                else
                {
                    // Valida o documento
                    if (!ValidatorHelper.ValidarCnpjCpf(notaFiscalPropria.DestinatarioCpfCnpj))
                        throw new Exception(string.Format("CPF/CNPJ {0} inválido.", notaFiscalPropria.DestinatarioCpfCnpj));

                    #region Checar as configurações de estado do destinatário

                    // Verifica e guarda o estado do destino informado.
                    if (destinatarioPessoa == null || destinatarioPessoa.Endereco == null)
                        throw new Exception("Não é possível gerar uma NF-e sem destinatário.");

                    if (destinatarioPessoa.Endereco == null)
                        throw new Exception("Endereço do destinatário não cadastrado.");
                    // For every model other than 65, the CPF/CNPJ, the recipient person, its
                    // address and its municipality are all mandatory. Each missing piece raises
                    // its own message.
                    if (destinatarioPessoa.Endereco.Municipio == null)
                        throw new Exception("Cidade do endereço do destinatário não cadastrada.");

                    // The order of these three checks decides the result. A different state makes
                    // the operation interstate, a CFOP that is not IsForaUF forces it back to
                    // internal, and an IsExterior CFOP overrides both. Example: a company in SP
                    // and a recipient in RJ with an out-of-state CFOP give interstate; the same
                    // pair with an in-state CFOP gives internal.
                    if (empresa.Endereco.Municipio.Sigla != destinatarioPessoa.Endereco.Municipio.Sigla)
                        indicadorLocalDestinatario = IdentificadorDestinoOperacao.OperacaoInterestadual;

                    if (!notaFiscalPropria.Cfop.IsForaUF)
                        indicadorLocalDestinatario = IdentificadorDestinoOperacao.OperacaoInterna;

                    if (notaFiscalPropria.Cfop.IsExterior)
                        indicadorLocalDestinatario = IdentificadorDestinoOperacao.OperacaoComExterior;

                    #endregion
                }

                //Guarda o modelo de DANFE da nota.
                TipoImpressaoDanfe impressaoDanfe = PreferenciaEmpresaEFDBusiness.GetModeloDANFE(em, empresa);

                //Guarda o serial do certificado da nota.
                string certificateSerialNumber = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(em, empresa);
                // The certificate is found by the serial number stored in the company's EFD
                // preferences. A serial that matches nothing stops generation with that serial in
                // the message.
                certificate = SignUtils.FindCertificateBySerialNumber(certificateSerialNumber, false, true);
                if (certificate == null)
                    throw new Exception("Certificado '" + certificateSerialNumber + "' inválido.");

                #endregion

                // These argument objects are filled piece by piece in the steps below and joined
                // into one InfNFeArgs only just before signing.
                InfNFeIdeArgs iDE = new InfNFeIdeArgs();
                InfNFeEmitArgs emit = new InfNFeEmitArgs();
                InfNFeDestArgs dest = new InfNFeDestArgs();
                List<InfNFeDetArgs> dets = new List<InfNFeDetArgs>();
                InfNFeTotalArgs total = new InfNFeTotalArgs();
                InfNFeTranspArgs transp = new InfNFeTranspArgs();
                InfNFeInfAdicArgs infAdic = new InfNFeInfAdicArgs();
                InfNFePagArgs infPag = new InfNFePagArgs();

                // The identification UF is the numeric code of the company's state, not its
                // abbreviation; the abbreviation is used for the issuer address instead.
                iDE.Uf = empresa.Endereco.Municipio.UF.Id.ToInteger();
                iDE.Cnpj = empresa.PessoaJuridica.Pessoa.CpfCnpj;
                // The operation nature is the CFOP description cut to 25 characters.
                iDE.NaturezaOperacao = StringUtils.StrMax(notaFiscalPropria.Cfop.Descricao, 25);
                // Model, series and number are passed through FormatInteger, so the stored values
                // must hold integers.
                iDE.Modelo = FormaterUtils.FormatInteger(notaFiscalPropria.Modelo.Id);
                iDE.Serie = FormaterUtils.FormatInteger(notaFiscalPropria.Serie);
                iDE.NumeroNF = FormaterUtils.FormatInteger(notaFiscalPropria.Numero);
                iDE.ChaveNFe = notaFiscalPropria.Chave;
                iDE.DataHoraEmissao = notaFiscalPropria.DataEmissao;
                iDE.DataHoraSaidaEntrega = notaFiscalPropria.DataSaida;
                iDE.Municipio = FormaterUtils.FormatInteger(empresa.Endereco.Municipio.Id);
                // The DANFE type set here comes from the company preference. For model 65 it is
                // overwritten further down.
                iDE.TipoImpressaoDanfe = FormaterUtils.FormatInteger(impressaoDanfe.ToInteger());
                iDE.TipoEmissao = FormaterUtils.FormatInteger(tipoEmissao);
                iDE.IndicadorLocalDestinatario = EnumUtils.GetValueAsString(indicadorLocalDestinatario);
                iDE.IndicaOperacaoConsumidorFinal = EnumUtils.GetValueAsString(IndicaConsumidorFinal.Normal);
                // The consumer-final indicator is always Normal. Buyer presence falls back to
                // in-person when the note does not set it.
                iDE.IndicaPresencaComprador = EnumUtils.GetValueAsString(notaFiscalPropria.PresencaComprador ?? Domain.Enums.NotaFiscal.PresencaCompradorEnum.Presencial);
                // The operation type is driven only by the CFOP: "0" when it is an entry, "1"
                // otherwise.
                if (notaFiscalPropria.Cfop.IsEntrada)
                    iDE.TipoOperacao = "0";
                else
                    iDE.TipoOperacao = "1";

                #region Checa fatura

                OperacaoFaturamentoReceberVO operacaoFaturamentoReceberVO = new OperacaoFaturamentoReceberVO();
                // Loads the non-return receivable invoices of the note's operation, for the same
                // operation and company. These become the payment entries.
                OperacaoFaturamentoReceberVO[] faturamentos = em.GetAllArray(operacaoFaturamentoReceberVO,
                                                                        ExpressionList.New(
                                                                                                () => operacaoFaturamentoReceberVO.Id,
                                                                                                () => operacaoFaturamentoReceberVO.Operacao.Id,
                                                                                                () => operacaoFaturamentoReceberVO.Operacao.Empresa.Id,
                                                                                                () => operacaoFaturamentoReceberVO.ValorFatura,
                                                                                                () => operacaoFaturamentoReceberVO.ValorPago,
                                                                                                () => operacaoFaturamentoReceberVO.Tipo,
                                                                                                () => operacaoFaturamentoReceberVO.FormaPagamento.Mensal,
                                                                                                () => operacaoFaturamentoReceberVO.FormaPagamento.Descricao,
                                                                                                () => operacaoFaturamentoReceberVO.FormaPagamento.DiasEntreParcelas),
                                                                        DetachedCriteria.New(
                                                                                                () => operacaoFaturamentoReceberVO.Operacao.Id == notaFiscalPropria.Operacao.Id,
                                                                                                () => operacaoFaturamentoReceberVO.Operacao.Empresa.Id == notaFiscalPropria.Operacao.Empresa.Id,
                                                                                                () => operacaoFaturamentoReceberVO.IsDevolucao == false));
                // The sum covers every invoice, including zero and negative ones. The mismatch
                // check runs only when at least one invoice exists. Example: invoices of 60.00 and
                // 40.00 against a 100.00 note pass, while the same invoices against 99.99 throw. A
                // note with no invoices is never checked.
                decimal value = faturamentos.Sum(x => x.ValorFatura);
                if (value != notaFiscalPropria.TotalNotaValor && faturamentos.Length != 0)
                    throw new Exception("O valor das faturas difere do valor total da nota.");

                // Only invoices with a positive value become payment entries. Zero and negative
                // ones still count in the total check above.
                List<OperacaoFaturamentoReceberVO> faturamentosAIncluir = faturamentos.Where(x => x.ValorFatura > 0.00M).ToList();
                if (notaFiscalPropria.Modelo.Id == "65")
                {
                    // NFC-e always prints as NFCe, whatever the company preference says. This
                    // value also decides further down whether the token and CSC are read.
                    impressaoDanfe = TipoImpressaoDanfe.NFCe;
                    iDE.TipoImpressaoDanfe = FormaterUtils.FormatInteger(impressaoDanfe.ToInteger());
                }

                #endregion

                // The service's release package decides whether the free-text payment description
                // is written.
                PacoteLiberacao pacoteLiberacao = service.PacoteLiberacao;

                pag pags = new pag();
                foreach (OperacaoFaturamentoReceberVO pagamento in faturamentosAIncluir)
                {
                    // Each invoice type maps to one payment form, and anything not matched falls
                    // back to Outro.
                    FormaPagamento formaPag = FormaPagamento.Outro;
                    string xPag = null;
                    decimal valorFatura = pagamento.ValorFatura;

                    if (pagamento.Tipo == Domain.Enums.Financeiro.FaturamentoTipoEnum.Dinheiro)
                        formaPag = FormaPagamento.Dinheiro;
                    else if (pagamento.Tipo == Domain.Enums.Financeiro.FaturamentoTipoEnum.Cheque)
                        formaPag = FormaPagamento.Cheque;
                    else if (pagamento.Tipo == Domain.Enums.Financeiro.FaturamentoTipoEnum.Cartao)
                    {
                        var formaDePagamento = pagamento.FormaPagamento;
                        // A card counts as debit only when its payment form exists, has at most 5
                        // days between instalments and is not monthly. Example: 0 days and not
                        // monthly gives debit; 30 days, or 3 days on a monthly form, gives credit.
                        // A card invoice with no payment form gives credit, because the lifted
                        // comparison with null is false.
                        if (formaDePagamento?.DiasEntreParcelas <= 5 && !formaDePagamento.Mensal)
                            formaPag = FormaPagamento.CartaoDebito;
                        else
                            formaPag = FormaPagamento.CartaoCredito;
                    }
                    else if (pagamento.Tipo == Domain.Enums.Financeiro.FaturamentoTipoEnum.Cheque)
                        formaPag = FormaPagamento.CreditoLoja;
                    else if (pagamento.Tipo == Domain.Enums.Financeiro.FaturamentoTipoEnum.Cheque)
                        formaPag = FormaPagamento.BoletoBancario;
                    else if (pagamento.Tipo == Domain.Enums.Financeiro.FaturamentoTipoEnum.Pix)
                        formaPag = FormaPagamento.PixEstatico;

                    // The description is filled only for the Outro form and only from package
                    // PL_009k onwards. It uses the payment form's description, or the CreditoLoja
                    // description when there is none.
                    if (formaPag == FormaPagamento.Outro)
                        if (pacoteLiberacao >= PacoteLiberacao.PL_009k)
                            xPag = pagamento.FormaPagamento?.Descricao ?? EnumUtils.Description(FormaPagamento.CreditoLoja);

                    // The description has special characters removed and is cut to the name length
                    // limit. When xPag is null it is passed to these helpers as null.
                    detPag detalhePagamento = new detPag { tPag = formaPag, xPag = StringUtils.StrMax(StringUtils.RemoveSpecials(xPag), NFE_XML_XNOME_MAX_LENGTH), vPag = valorFatura };

                    // Credit and debit entries get a card group marked as not integrated. Other
                    // forms carry no card data.
                    if (CollectionUtils.In(formaPag, FormaPagamento.CartaoCredito, FormaPagamento.CartaoDebito))
                    {
                        detalhePagamento.card = new card
                        {
                            tpIntegra = TipoIntegracaoPagamento.NaoIntegrado
                        };
                    }

                    pags.detPag.Add(detalhePagamento);
                }

                // Caso não exista nada na nota, lança pagamento "Sem pagamento" caso seja tipo 65, do contrário, adiciona um registro em branco.
                if (pags.detPag.Count == 0)
                {
                    // With no positive invoice, NFC-e still needs a payment. It gets one Outro
                    // entry for the whole note total, for example a single 150.00 entry for a
                    // 150.00 note.
                    if (notaFiscalPropria.Modelo.Id == "65")
                    {
                        FormaPagamento formaPag = FormaPagamento.Outro;
                        string xPag = null;
                        decimal valorFatura = notaFiscalPropria.TotalNotaValor;

                        if (formaPag == FormaPagamento.Outro)
                            if (pacoteLiberacao >= PacoteLiberacao.PL_009k)
                                xPag = EnumUtils.Description(FormaPagamento.CreditoLoja);

                        pags.detPag.Add(new detPag { tPag = formaPag, xPag = StringUtils.StrMax(StringUtils.RemoveSpecials(xPag), NFE_XML_XNOME_MAX_LENGTH), vPag = valorFatura });
                    }
                    else
                    {
                        // Every other model gets a single no-payment entry of 0.00.
                        pags.detPag.Add(new detPag { tPag = FormaPagamento.SemPagamento, vPag = 0.00M });
                    }
                }

                // Se tipo 65, o troco (se houver) tem que estar preenchido na raiz do pag (fora de detPag).
                if (notaFiscalPropria.Modelo.Id == "65")
                {
                    // Change stays null unless the included invoices exceed the note total. The
                    // total check above requires all invoices to sum to the note total, so an
                    // excess can only come from negative invoices that were left out. Example:
                    // invoices of 120.00 and -20.00 on a 100.00 note give 120.00 paid and change
                    // of 20.00.
                    decimal? vTroco = null;

                    decimal totalPago = faturamentosAIncluir.Sum(x => x.ValorFatura);
                    if (totalPago > notaFiscalPropria.TotalNotaValor)
                    {
                        vTroco = totalPago - notaFiscalPropria.TotalNotaValor;
                    }

                    pags.vTroco = vTroco;
                }

                // The completed payment group is attached here. Nothing below adds to pags.
                infPag.pag = pags;

                #region Emitente

                // The issuer CNPJ comes from the company record, while the names and IE come from
                // the values stored on the note. The names are cut to the name length limit, and
                // the IE has its symbols removed.
                emit.CnpjCpf = empresa.PessoaJuridica.Pessoa.CpfCnpj;
                emit.Nome = StringUtils.StrMax(notaFiscalPropria.EmitenteNomeRazao, NFE_XML_XNOME_MAX_LENGTH);
                emit.Fantasia = StringUtils.StrMax(notaFiscalPropria.EmitenteApelidoFantasia, NFE_XML_XNOME_MAX_LENGTH);
                emit.Ie = StringUtils.RemoveSimbols(notaFiscalPropria.EmitenteRgIe);

                if (empresa.Endereco == null)
                    throw new Exception("O emitente não possui endereço.");

                if (empresa.Endereco != null)
                {
                    emit.Endereco.Logradouro = empresa.Endereco.Descricao;
                    emit.Endereco.Numero = empresa.Endereco.Numero;
                    // The district name is trimmed. The municipality is sent as its numeric id
                    // turned to text, and the UF as the municipality's abbreviation.
                    emit.Endereco.Bairro = empresa.Endereco.Bairro.Nome.Trim();
                    emit.Endereco.Complemento = empresa.Endereco.Complemento;
                    emit.Endereco.Municipio = empresa.Endereco.Municipio.Id.ToString();
                    emit.Endereco.MunicipioNome = empresa.Endereco.Municipio.Nome;
                    emit.Endereco.Uf = empresa.Endereco.Municipio.Sigla;
                    emit.Endereco.Cep = empresa.Endereco.Cep;
                }
                // A company without a phone record stops generation.
                if (empresa.Fone == null)
                    throw new Exception("O emitente não possui telefone.");
                emit.Endereco.Fone = empresa.Fone.Fone;

                #endregion

                // Última tentativa de recuperar o regime fiscal da preferência da empresa
                var regimeFiscal = notaFiscalPropria.RegimeFiscal ?? PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, empresa, false);
                // The tax regime comes from the note or, failing that, from the company
                // preference. Its numeric id above 1 gives CRT "3", otherwise "1". Example: id 1
                // gives "1"; ids 2 and 3 both give "3".
                if (regimeFiscal.Id.ToInteger() > 1)
                    emit.Crt = "3";
                else
                    emit.Crt = "1";

                // A Normal note whose CFOP is a return is sent with purpose "4". Every other
                // purpose is sent as stored.
                if (notaFiscalPropria.Finalidade == FinalidadeNFeEnum.Normal)
                {
                    iDE.FinalidadeEmissao = EnumUtils.GetValueAsString(notaFiscalPropria.Finalidade);
                    if (notaFiscalPropria.Cfop.IsDevolucao)
                        iDE.FinalidadeEmissao = "4";
                }
                else
                    iDE.FinalidadeEmissao = EnumUtils.GetValueAsString(notaFiscalPropria.Finalidade);

                // Anonymous case: no recipient person, or the recipient is the general consumer.
                // Model 55 is rejected here. Otherwise only a non-empty CPF/CNPJ from the note is
                // written, with no name or address.
                if (destinatarioPessoa == null || clienteConsumidor.Pessoa.Id == destinatarioPessoa.Id)
                {
                    if (notaFiscalPropria.Modelo.Id == "55")
                        throw new Exception("Destinatário inválido.");

                    if (!StringUtils.IsEmpty(notaFiscalPropria.DestinatarioCpfCnpj))
                    {
                        dest.CpfCnpj = notaFiscalPropria.DestinatarioCpfCnpj;
                    }
                }
                else
                {
                    // For foreign operations the person's foreign id goes into the CPF/CNPJ field
                    // in place of the note's document number.
                    var notaEstrangeiro = indicadorLocalDestinatario == IdentificadorDestinoOperacao.OperacaoComExterior;
                    if (notaEstrangeiro)
                        dest.CpfCnpj = destinatarioPessoa?.IdEstrangeiro;//Usado para passar a ID de estrangeiro cuando for nota com CFOPS de exterior.
                    else
                        dest.CpfCnpj = notaFiscalPropria.DestinatarioCpfCnpj;

                    // The name, IE and email come from the note's stored fields. The IE loses its
                    // symbols, and the name is cut to the name length limit.
                    dest.Nome = StringUtils.StrMax(notaFiscalPropria.DestinatarioNomeRazao, NFE_XML_XNOME_MAX_LENGTH);
                    dest.Ie = StringUtils.RemoveSimbols(notaFiscalPropria.DestinatarioRgIe);
                    dest.Email = notaFiscalPropria.DestinatarioEmail;

                    // The address group is always filled for model 55. For model 65 it is filled
                    // only when the person has an address. The street comes from the note, while
                    // the number and complement come from the person's address record.
                    if (notaFiscalPropria.Modelo.Id == "55" || (notaFiscalPropria.Modelo.Id == "65" && destinatarioPessoa.Endereco != null))
                    {
                        dest.Endereco.Logradouro = notaFiscalPropria.DestinatarioEndereco;
                        dest.Endereco.Numero = destinatarioPessoa.Endereco.Numero;
                        dest.Endereco.Complemento = destinatarioPessoa.Endereco.Complemento;

                        if (destinatarioPessoa.Endereco.Bairro == null)
                            throw new Exception("O bairro do destinatário é inválido.");
                        dest.Endereco.Bairro = destinatarioPessoa.Endereco.Bairro.Nome;

                        // The same pattern repeats for the municipality, and again for the
                        // country, just below: model 55 throws when the item is missing, while
                        // model 65 simply skips the sub-group.
                        if (notaFiscalPropria.Modelo.Id == "55" || (notaFiscalPropria.Modelo.Id == "65" && destinatarioPessoa.Endereco.Municipio != null))
                        {
                            if (destinatarioPessoa.Endereco.Municipio == null) throw new Exception("O município do destinatário é inválido.");

                            PaisVO pais = null;
                            // The country is taken from the address first, then from the
                            // municipality. It is loaded and written onto Municipio.Pais so that
                            // the country check below uses this choice. When neither is set, Pais
                            // becomes null.
                            if (destinatarioPessoa.Endereco.Pais != null)
                                pais = EntityUtils.FillEntity(destinatarioPessoa.Endereco.Pais, em);
                            else if (destinatarioPessoa.Endereco.Municipio.Pais != null)
                                pais = EntityUtils.FillEntity(destinatarioPessoa.Endereco.Municipio.Pais, em);
                            destinatarioPessoa.Endereco.Municipio.Pais = pais;

                            // The municipality code and name come from the note's stored fields,
                            // but the UF abbreviation comes from the person's municipality record.
                            dest.Endereco.Municipio = FormaterUtils.FormatInteger(notaFiscalPropria.DestinatarioMunicipioId);
                            dest.Endereco.MunicipioNome = notaFiscalPropria.DestinatarioMunicipio;
                            if (notaFiscalPropria.Modelo.Id == "55" || (notaFiscalPropria.Modelo.Id == "65" && destinatarioPessoa.Endereco.Municipio.Pais != null))
                            {
                                if (destinatarioPessoa.Endereco.Municipio.Pais == null) throw new Exception("O pais do destinatário é inválido.");
                                dest.Endereco.Pais = FormaterUtils.FormatInteger(destinatarioPessoa.Endereco.Municipio.Pais.Id);
                                dest.Endereco.PaisNome = destinatarioPessoa.Endereco.Municipio.Pais.Nome;
                            }
                            if (destinatarioPessoa.Endereco.Municipio.UF == null)
                                throw new Exception("A UF do destinatário é inválida.");
                            dest.Endereco.Uf = destinatarioPessoa.Endereco.Municipio.Sigla;
                        }
                        // The CEP is required whenever the address group is written, for both
                        // models.
                        if (string.IsNullOrEmpty(destinatarioPessoa.Endereco.Cep))
                            throw new Exception("O CEP do destinatário é inválido.");
                        dest.Endereco.Cep = destinatarioPessoa.Endereco.Cep;
                    }

                    if (destinatarioPessoa.Fone != null)
                    {
                        // The phone is sent only when it passes phone validation. An invalid one
                        // is left out without an error.
                        if (ValidatorHelper.ValidarPhone(destinatarioPessoa.Fone.Fone))
                        {
                            dest.Endereco.Fone = destinatarioPessoa.Fone.Fone;
                        }
                    }

                    // A natural person ("F") is always sent as a non-contributor, with IE and IsUf
                    // cleared. Other types use the person's own IE indicator.
                    if (destinatarioPessoa.TipoPessoa == "F")
                    {
                        dest.Ie = null;
                        dest.IsUf = null;
                        dest.IndIeDestinatario = IndicadorIeDestinatario.NaoContribuinte;
                    }
                    else
                    {
                        dest.IndIeDestinatario = ToConvertido((int)destinatarioPessoa.IndicadorIe);
                    }

                    // A producer IE, when present, replaces the IE and sets the indicator from the
                    // person's record again. This applies even to a natural person, undoing the
                    // non-contributor setting above.
                    if (!StringUtils.IsEmpty(destinatarioPessoa.IeProdutor))
                    {
                        dest.Ie = destinatarioPessoa.IeProdutor;
                        dest.IndIeDestinatario = ToConvertido((int)destinatarioPessoa.IndicadorIe);
                    }
                }

                #region Referencia

                // References, whether to other keys or to fiscal coupons, are built only for model
                // 55.
                if (notaFiscalPropria.Modelo.Id == "55")
                {
                    NotaFiscalPropriaReferenciadaVO refencias = new NotaFiscalPropriaReferenciadaVO();
                    // Stored references are matched by company, model, series and number of this
                    // note. The optional ChaveReferenciada is then added to the list.
                    IList<NotaFiscalPropriaReferenciadaVO> notasReferenciadas = em.GetAllList(refencias,
                                                                                                ExpressionList.New(() => refencias.Chave,
                                                                                                                    () => refencias.NotaFiscalPropria.Modelo.Id,
                                                                                                                    () => refencias.NotaFiscalPropria.Serie,
                                                                                                                    () => refencias.NotaFiscalPropria.Numero),
                                                                                                DetachedCriteria.New(
                                                                                                                    () => refencias.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                                                    () => refencias.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                                                    () => refencias.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                                                    () => refencias.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));

                    List<string> chaves = notasReferenciadas.Select(x => x.Chave).ToList();
                    if (!string.IsNullOrEmpty(notaFiscalPropria.ChaveReferenciada))
                        chaves.Add(notaFiscalPropria.ChaveReferenciada);

                    foreach (string chave in chaves)
                    {
                        // With a CFOP marked IsReferenciado, each key is broken into its parts and
                        // sent as a reference to a model "01" paper note. A key whose own model is
                        // 55 is rejected, because a key cannot be given in that form.
                        if (notaFiscalPropria.Cfop.IsReferenciado)
                        {
                            string ufChave = NFeUtils.GetUfFromChave(chave);
                            Estado uf = EnumUtils.GetEnumByValue<Estado>(ufChave);
                            string anoMes = NFeUtils.GetAnoMesFromChave(chave);
                            string cnpj = NFeUtils.GetCnpjFromChave(chave);
                            string modelo = NFeUtils.GetModeloFromChave(chave);
                            string serie = NFeUtils.GetSerieFromChave(chave);
                            string numero = NFeUtils.GetNumeroFromChave(chave);

                            if (modelo == "55")
                                throw new Exception(string.Format("Notas Fiscais do Modelo 55 não podem ser referenciadas no CFOP {0:0}. Chave: {1}", notaFiscalPropria.Cfop.Id, chave));

                            // The series and number taken from the key are converted to integers
                            // before being added.
                            iDE.NFReferencia.AddRefNF(uf, anoMes, cnpj, "01", FormaterUtils.FormatInteger(serie.ToInteger()), numero.ToInteger());
                        }
                        else
                        {
                            // Otherwise each key is added once as an electronic reference. Each
                            // new key is also appended to Observacao as "|Ref.:" followed by the
                            // key, which then reaches the additional information.
                            if (!iDE.NFReferencia.Exists(x => x.RefNFe == chave))
                            {
                                iDE.NFReferencia.AddRefNFe(chave);
                                notaFiscalPropria.Observacao += string.Format("|Ref.:{0:0}", chave);
                            }
                        }
                    }

                    // Não tem modo de referenciar varios NFCe no mesmo Modelo E CFOP
                    if (notaFiscalPropria.NumeroCOO != null)
                    {
                        // Coupon references are loaded only when the note has a COO number. Each
                        // one is added as a model "2D" reference and appended to Observacao as
                        // "|COO:" followed by the number.
                        NotaFiscalPropriaCupomReferenciadoVO refenciasECF = new NotaFiscalPropriaCupomReferenciadoVO();
                        IList<NotaFiscalPropriaCupomReferenciadoVO> notaFiscalPropriaCupomReferenciados = em.GetAllList(refenciasECF,
                                                                                                                        ExpressionList.New(() => refenciasECF.NumeroCOO,
                                                                                                                                            () => refenciasECF.NumeroSerie,
                                                                                                                                            () => refenciasECF.Sequencial),
                                                                                                                        DetachedCriteria.New(
                                                                                                                                            () => refenciasECF.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                                                                            () => refenciasECF.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                                                                            () => refenciasECF.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                                                                            () => refenciasECF.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));

                        foreach (var refenciaECF in notaFiscalPropriaCupomReferenciados)
                        {
                            iDE.NFReferencia.AddRefECF("2D", refenciaECF.Sequencial.ToInteger(), refenciaECF.NumeroCOO);
                            notaFiscalPropria.Observacao += string.Format("|COO:{0:0}", refenciaECF.NumeroCOO);
                        }
                    }
                }

                #endregion

                // These accumulators gather the interstate destination ICMS figures across all
                // items. They are written into the totals only when at least one item produced
                // that group.
                bool hasDiferencaICMS = false;
                decimal totalICMSUFDestino = 0.00M;
                decimal totalICMSUFDestinatario = 0.00M;
                decimal totalICMSUFRemetente = 0.00M;

                // Return notes change the IPI treatment, both for each item and in the totals, and
                // they also switch off the interstate split.
                var valoresBaseDevolucao = notaFiscalPropria.Cfop?.IsDevolucao ?? false;

                // Sum of the Simples Nacional ICMS credit over all items. A positive value
                // produces the credit observation text near the end.
                decimal creditoIcms = 0.00M;
                // Shared across items and filled by the fuel rate lookup each time it runs.
                decimal? aliquota = null;
                decimal aliquotaFcpUfDestino = 0.00M;
                decimal aliquotaIcmsUfDestino = 0.00M;
                decimal aliquotaIcmsInterestadualBeneficiario = 0.00M;
                decimal aliquotaIcmsInterestadualNaoBeneficiario = 0.00M;
                // The item list is read once. It feeds the loop and also the later ICMS base and
                // value totals.
                var notaFiscalPropriaItens = GetNotaFiscalPropriaItems(em, notaFiscalPropria);
                int nItem = 0;
                foreach (NotaFiscalPropriaItemVW notaFiscalPropriaItem in notaFiscalPropriaItens)
                {
                    ProdutoEmbalagemVO produtoEmbalagem = notaFiscalPropriaItem.ProdutoEmbalagem;
                    ProdutoVO produto = produtoEmbalagem?.Produto;
                    // Every item must resolve to a product through its packaging.
                    if (produto == null) throw new Exception(string.Format("Produto embalagem '{0}' ({1}) inválido.", produtoEmbalagem.Id, produtoEmbalagem.DefaultText));

                    // Item numbers start at 1 and follow the loop order. The same number is saved
                    // back on the item record below.
                    nItem++;

                    InfNFeDetArgs det = new InfNFeDetArgs();
                    det.NumeroItem = FormaterUtils.FormatInteger(nItem);
                    det.Produto.Produto = FormaterUtils.FormatString(produto.Id);
                    // The product code is the product id, and the description is cut to 120
                    // characters.
                    det.Produto.Descricao = StringUtils.StrMax(notaFiscalPropriaItem.Descricao, 120);

                    #region Verifica NCM (produto e do item, caso seja diferente, atualiza)

                    // The product's NCM and CEST win over the item's. An item keeps its own only
                    // when the product has none.
                    EfdNcmVO ncm = produto.NCM ?? notaFiscalPropriaItem.Ncm;
                    EfdCestVO cest = produto.Cest ?? notaFiscalPropriaItem.Cest;

                    if (ncm == null)
                        throw new Exception(string.Format("Produto {0:0} com NCM está inválido.", produto.Id));

                    // An NCM id shorter than 8 characters is rejected. Longer ids are not checked
                    // here.
                    if (ncm.Id.Length < 8)
                        throw new Exception(string.Format("Produto {0:0} não está com NCM ({1}) de oito dígitos.", produto.Id, ncm.Id));

                    // When the chosen NCM or CEST differs from what the item holds, the item is
                    // updated in place before the XML exists. Only the two properties are saved,
                    // on an object marked as loaded.
                    if (ncm.Id != notaFiscalPropriaItem?.Ncm?.Id || cest?.Id != notaFiscalPropriaItem.Cest?.Id)
                    {
                        NotaFiscalPropriaItemVO notaFiscalPropriaItemUpdate = new NotaFiscalPropriaItemVO();
                        notaFiscalPropriaItemUpdate.SetEntityId(notaFiscalPropriaItem.Id);
                        notaFiscalPropriaItemUpdate.NotaFiscalPropria = notaFiscalPropriaItem.NotaFiscalPropria;
                        notaFiscalPropriaItemUpdate.Ncm = ncm;
                        notaFiscalPropriaItemUpdate.Cest = cest;

                        notaFiscalPropriaItemUpdate.MakeLoaded();
                        em.Save(notaFiscalPropriaItemUpdate, () => notaFiscalPropriaItemUpdate.Ncm, () => notaFiscalPropriaItemUpdate.Cest);
                    }

                    det.Produto.Ncm = ncm.Id;
                    det.Produto.Cest = cest?.Id;

                    #endregion

                    det.Produto.Cfop = FormaterUtils.FormatInteger(notaFiscalPropriaItem.Cfop.Id);
                    det.Produto.Ean = notaFiscalPropriaItem.Ean;
                    det.Produto.UnidadeComercial = notaFiscalPropriaItem.Unidade;
                    det.Produto.QuantidadeComercial = notaFiscalPropriaItem.Quantidade;
                    det.Produto.ValorUnitarioComercial = notaFiscalPropriaItem.ValorUnitarioBruto;

                    // The benefit code comes from the product's table code and is null when the
                    // product has none.
                    det.Produto.cBenef = produto.CodigoBeneficioIcmsTabela5_2?.Id;

                    // The purchase order number is taken from the note only when both the item has
                    // an order line and the note has an order.
                    if (notaFiscalPropriaItem.PedidoItem != null)
                    {
                        if (notaFiscalPropria.Pedido != null)
                            det.Produto.Pedido = FormaterUtils.FormatInteger(notaFiscalPropria.Pedido);

                        det.Produto.NumeroItemPedido = notaFiscalPropriaItem.PedidoItem.ToInteger();
                    }

                    #region Checa se unidade é tributavel

                    // The taxable unit starts as a copy of the commercial EAN, unit, quantity and
                    // price. It changes only in the case below.
                    string em_ean = notaFiscalPropriaItem.Ean;
                    string em_unidade = notaFiscalPropriaItem.Unidade?.Trim();
                    decimal em_quantidade = notaFiscalPropriaItem.Quantidade;
                    decimal em_valorUnitario = notaFiscalPropriaItem.ValorUnitarioBruto;

                    var produtoEmbalagemTributavel = produto.ProdutoEmbalagemTributavel;
                    // The taxable packaging is used only when the product sells only as taxable,
                    // that packaging has an EAN, and that EAN differs from the item's own.
                    // Otherwise the commercial figures are repeated as taxable.
                    if (produto.IsVendaApenasTributavel && !string.IsNullOrEmpty(produtoEmbalagemTributavel?.Ean) && produtoEmbalagemTributavel.Ean != notaFiscalPropriaItem.Ean)
                    {
                        em_ean = produtoEmbalagemTributavel.Ean;
                        em_unidade = produtoEmbalagemTributavel.ProdutoUnidade?.Sigla?.Trim();

                        // Caso o produtoEmbalagem seja nulo, o valor é 1.
                        decimal qtdeEmbalagem = produtoEmbalagem?.QtdeEmbalagem ?? 1;

                        // Caso a quantidade da embalagem seja diferente de uma, corrija o valor da quantidade e multiplique pelo valor da unidade da embalagem.
                        if (qtdeEmbalagem != produtoEmbalagemTributavel.QtdeEmbalagem)
                        {
                            // Caso seja um valor diferente, efetua a multiplicação e divisão
                            decimal quantidade = notaFiscalPropriaItem.Quantidade * qtdeEmbalagem;
                            // The price is divided by the package quantity. The converted
                            // quantity and price replace the commercial ones only when they give
                            // the same rounded total as the commercial figures; otherwise the
                            // commercial figures stay.
                            decimal valorUnitario = MathUtils.Round(notaFiscalPropriaItem.ValorUnitarioBruto / qtdeEmbalagem, 10);
                            // Example: 2 packages of 12 at 24.00 each, where the taxable packaging
                            // holds 1, gives 24 units at 2.0000000000. That makes 48.00 on both
                            // sides, so the converted figures are used.
                            if (MathUtils.Round(valorUnitario * quantidade, 2) == MathUtils.Round(notaFiscalPropriaItem.ValorUnitarioBruto * notaFiscalPropriaItem.Quantidade, 2))
                            {
                                em_quantidade = quantidade;
                                em_valorUnitario = valorUnitario;
                            }
                        }
                    }

                    // Only the taxable fields differ from the commercial ones. The commercial
                    // quantity and price set earlier stay as sold.
                    det.Produto.EanTributavel = em_ean;
                    det.Produto.UnidadeTributavel = em_unidade;
                    det.Produto.QuantidadeTributavel = em_quantidade;
                    det.Produto.ValorUnitarioTributavel = em_valorUnitario;

                    #endregion

                    // The amount fields come straight from the item, with no recalculation.
                    det.Produto.ValorProduto = notaFiscalPropriaItem.ValorTotalBruto;
                    det.Produto.ValorDesconto = notaFiscalPropriaItem.DescontoValor;
                    det.Produto.ValorFrete = notaFiscalPropriaItem.FreteValor;
                    det.Produto.ValorSeguro = notaFiscalPropriaItem.SeguroValor;
                    det.Produto.ValorOutrasDespesas = notaFiscalPropriaItem.OutrasDespesas;

                    // On a complementary note, an item with zero gross value is marked as not
                    // counting in the total ("0"). Every other item counts ("1").
                    if (notaFiscalPropria.Finalidade == FinalidadeNFeEnum.Complementar && notaFiscalPropriaItem.ValorTotalBruto == 0.00M)
                        det.Produto.IndicaTotal = "0";
                    else
                        det.Produto.IndicaTotal = "1";

                    // Fuel products with an ANP link carry its id as text together with its
                    // description.
                    if (produto.ProdutoAnp != null)
                    {
                        det.Produto.cProdANP = Convert.ToString(produto.ProdutoAnp.Id);
                        det.Produto.descANP = produto.ProdutoAnp.Descricao;
                    }

                    det.InformacaoAdicional = notaFiscalPropriaItem.Observacao;

                    #region Declaracao de importação

                    NotaFiscalPropriaDeclaracaoImportacaoVO notaFiscalPropriaDeclaracaoImportacaoVO = new NotaFiscalPropriaDeclaracaoImportacaoVO();
                    // The import declarations of this item are queried once per item, filtered by
                    // item id and the note's keys. Each declaration then gets its own query for
                    // additions.
                    NotaFiscalPropriaDeclaracaoImportacaoVO[] notaFiscalPropriaDeclaracaoImportacaos = em.GetAllArray(notaFiscalPropriaDeclaracaoImportacaoVO,
                                                                                                                        ExpressionList.New(
                                                                                                                                            () => notaFiscalPropriaDeclaracaoImportacaoVO,
                                                                                                                                            () => notaFiscalPropriaDeclaracaoImportacaoVO.NotaFiscalPropriaItem.Id),
                                                                                                                        DetachedCriteria.New(
                                                                                                                                            () => notaFiscalPropriaDeclaracaoImportacaoVO.NotaFiscalPropriaItem.Id == notaFiscalPropriaItem.Id,
                                                                                                                                            () => notaFiscalPropriaDeclaracaoImportacaoVO.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id,
                                                                                                                                            () => notaFiscalPropriaDeclaracaoImportacaoVO.NotaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaItem.NotaFiscalPropria.Serie,
                                                                                                                                            () => notaFiscalPropriaDeclaracaoImportacaoVO.NotaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaItem.NotaFiscalPropria.Numero,
                                                                                                                                            () => notaFiscalPropriaDeclaracaoImportacaoVO.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id));
                    foreach (NotaFiscalPropriaDeclaracaoImportacaoVO notaFiscalPropriaDeclaracaoImportacao in notaFiscalPropriaDeclaracaoImportacaos)
                    {
                        // The stored transport and intermediary codes are turned into the library
                        // enums by value.
                        TipoViaTransporteInternacional tipoViaTransporte = EnumUtils.GetEnumByValue<TipoViaTransporteInternacional>(notaFiscalPropriaDeclaracaoImportacao.TipoViaTransporte);
                        TipoIntermedio tipoIntermedio = EnumUtils.GetEnumByValue<TipoIntermedio>(notaFiscalPropriaDeclaracaoImportacao.FormaImportacao);

                        decimal? valorAFRMM = null;

                        // The AFRMM value is sent only when positive, and null leaves the tag out.
                        // The same rule applies to the addition discount below.
                        if (notaFiscalPropriaDeclaracaoImportacao.ValorAfrmn > 0.00M)
                            valorAFRMM = notaFiscalPropriaDeclaracaoImportacao.ValorAfrmn;

                        // The registration and clearance dates are formatted as yyyy-MM-dd.
                        DI di = new DI
                        {
                            nDI = notaFiscalPropriaDeclaracaoImportacao.NumeroDocumento,
                            dDI = FormaterUtils.FormatDate(notaFiscalPropriaDeclaracaoImportacao.DataRegistro, "yyyy-MM-dd"),
                            xLocDesemb = notaFiscalPropriaDeclaracaoImportacao.LocalDesembaraco,
                            UFDesemb = notaFiscalPropriaDeclaracaoImportacao.UfDesembaraco,
                            dDesemb = FormaterUtils.FormatDate(notaFiscalPropriaDeclaracaoImportacao.DataDesembaraco, "yyyy-MM-dd"),
                            tpViaTransp = tipoViaTransporte,
                            vAFRMM = valorAFRMM,
                            tpIntermedio = tipoIntermedio,
                            CNPJ = notaFiscalPropriaDeclaracaoImportacao.CnpjAdquirente,
                            UFTerceiro = notaFiscalPropriaDeclaracaoImportacao.UfAdquirente,
                            cExportador = notaFiscalPropriaDeclaracaoImportacao.CodigoExportador
                        };

                        #region Adições de Importação

                        NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO notaFiscalPropriaDeclaracaoImportacaoAdicaoVO = new NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO();
                        NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO[] notaFiscalPropAdicionados = em.GetAllArray(notaFiscalPropriaDeclaracaoImportacaoAdicaoVO,
                                                                                                                    ExpressionList.New(
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO,
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO.NotaFiscalPropriaDeclaracaoImportacao.Id),
                                                                                                                    DetachedCriteria.New(
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO.NotaFiscalPropriaDeclaracaoImportacao.Id == notaFiscalPropriaDeclaracaoImportacao.Id,
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.Id == notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.Id,
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id,
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Serie,
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Numero,
                                                                                                                                        () => notaFiscalPropriaDeclaracaoImportacaoAdicaoVO.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id));

                        // Coloca as adições
                        di.adi = new List<adi>();
                        foreach (var notaFiscalPropAdicionado in notaFiscalPropAdicionados)
                        {
                            decimal? descontoAdicao = null;

                            if (notaFiscalPropAdicionado.ValorDescontoAdicao > 0.00M)
                                descontoAdicao = notaFiscalPropAdicionado.ValorDescontoAdicao;

                            di.adi.Add(new adi
                            {
                                nAdicao = notaFiscalPropAdicionado.NumeroAdicao,
                                nSeqAdic = notaFiscalPropAdicionado.NumeroSequencia,
                                cFabricante = notaFiscalPropAdicionado.CodigoFabricante,
                                vDescDI = descontoAdicao,
                                nDraw = notaFiscalPropAdicionado.NumeroDrawback
                            });
                        }

                        #endregion

                        // A declaration is attached to the item even when it has no additions, in
                        // which case its adi list is empty.
                        det.DiList.Add(di);
                    }

                    #endregion

                    // Se não tiver origem (nulo), considera nacional.
                    var proveniencia = FormaterUtils.FormatInteger(notaFiscalPropriaItem.Origem.ToInteger());
                    // The CST code as text decides which ICMS group is built.
                    string cstIcms = EfdBusiness.GetCstIcmsId(notaFiscalPropriaItem.CstIcms);

                    #region ICMS Repasse

                    // For model 55 with CST 41 or 60, only the pass-on group is written. That
                    // branch skips the regular ICMS fields, the fuel fields and IBS/CBS. Model 65
                    // with these CSTs takes the regular path.
                    if (notaFiscalPropria.Modelo.Id == "55" && (cstIcms == "41" || cstIcms == "60"))
                        det.Impostos.AddIcmsRepasse(proveniencia, cstIcms);
                    else
                    {
                        // Only CST 101 and 201 with a positive credit add to the Simples credit.
                        // Example: items with 3.50 and 1.20 give 4.70 in the observation text.
                        if ((cstIcms == "101" || cstIcms == "201") && notaFiscalPropriaItem.IcmsCreditoValor > 0.00M)
                            creditoIcms += notaFiscalPropriaItem.IcmsCreditoValor;

                        // The regular ICMS group copies every rate and value from the item as
                        // stored. None of them are recalculated here.
                        IcmsArgs icmsIEA = new IcmsArgs
                        {
                            orig = proveniencia,
                            cst = cstIcms,
                            vBC = notaFiscalPropriaItem.BaseCalculoIcms,
                            pRedBC = notaFiscalPropriaItem.ReducaoIcmsPercentual,
                            pICMS = notaFiscalPropriaItem.IcmsPercentual,
                            vICMS = notaFiscalPropriaItem.IcmsValor,
                            pMVAST = notaFiscalPropriaItem.MvaPercentual,
                            pRedBCST = notaFiscalPropriaItem.ReducaoIcmsStPercentual,
                            vBCST = notaFiscalPropriaItem.BaseCalculoIcmsSt,
                            pICMSST = notaFiscalPropriaItem.IcmsStPercentual,
                            vICMSST = notaFiscalPropriaItem.IcmsStValor,
                            pFCP = notaFiscalPropriaItem.FcpPercentual,
                            vFCP = notaFiscalPropriaItem.FcpValor,
                            pFCPST = notaFiscalPropriaItem.FcpStPercentual,
                            vFCPST = notaFiscalPropriaItem.FcpStValor,
                            pCredSN = notaFiscalPropriaItem.IcmsCreditoPercentual,
                            vCredICMSSN = notaFiscalPropriaItem.IcmsCreditoValor
                        };

                        #region Tributação do ICMS monofasica

                        // Single-phase fuel ICMS: the rate is set only when the product qualifies.
                        // The retained ICMS is quantity × rate. Example: 100 units at 1.20 gives
                        // 120.00. The retained ICMS is set only when the rate has a value.
                        if (CombustivelUtils.IsCstCombustivelSujeitoTributacaoMonofasica(cstIcms))
                        {
                            if (CombustivelUtils.IsCombustivelSujeitoTributacaoMonofasica(det.Produto, out aliquota))
                            {
                                icmsIEA.adRemICMSRet = aliquota;
                            }

                            // For these CSTs the retained quantity is always set to the item
                            // quantity, even when no rate was found.
                            icmsIEA.qBCMonoRet = notaFiscalPropriaItem.Quantidade;
                            if (icmsIEA.adRemICMSRet.HasValue)
                                icmsIEA.vICMSMonoRet = icmsIEA.qBCMonoRet.Value * icmsIEA.adRemICMSRet.Value;
                        }

                        #endregion

                        // ICMS is added before IBS/CBS, PIS, COFINS and IPI. The interstate split
                        // below reads the last tax added, so it must come straight after its own
                        // AddIcmsUfDest.
                        det.Impostos.AddIcms(icmsIEA);
                        #region IBS e CBS

                        // IBS and CBS are built only outside the Simples Nacional. The tax rule is
                        // looked up per item from the company, packaging, CFOP and recipient.
                        if (!regimeFiscal.IsSimplesNacional())
                        {
                            var tributacao = TributacaoBusiness.GetRegraTributariaCorreta(em, empresa, produtoEmbalagem, notaFiscalPropria.Cfop, notaFiscalPropria.DestinatarioPessoa, false);
                            if (TributacaoBusiness.ContemClassTribIbsCbs(tributacao))
                            {
                                var tributacaoCbs = tributacao.ClassificacaoTributariaCbs;
                                // The IBS/CBS base is the item's net total. The CST and
                                // classification come from the rule's CBS classification, and the
                                // rates and reductions from the rule itself.
                                var baseCalculo = notaFiscalPropriaItem.ValorTotalLiquido;
                                IbsCbsArgs ibsCbs = new IbsCbsArgs
                                {
                                    cst = tributacaoCbs.CstIbsCbs.Id,
                                    cClassTrib = tributacaoCbs.Id,
                                    vBC = baseCalculo,
                                    pIBSUF = tributacao.AliquotaIbsUf,
                                    pIBSMun = tributacao.AliquotaIbsMun,
                                    pRedAliqCBS = tributacao.ReducaoCbs,
                                    pCBS = tributacao.AliquotaCbs,
                                    pRedAliqIBS = tributacao.ReducaoIbs,
                                };
                                det.Impostos.AddIbsCbs(ibsCbs);
                            }
                        }
                        #endregion
                    }

                    #endregion

                    // PIS and COFINS are added for every item on both ICMS paths, using the item's
                    // stored CST, base, rate and value.
                    det.Impostos.AddPis(notaFiscalPropriaItem.CstPis.Id, notaFiscalPropriaItem.BaseCalculoPis, notaFiscalPropriaItem.PisPercentual, notaFiscalPropriaItem.PisValor);
                    det.Impostos.AddCofins(notaFiscalPropriaItem.CstCofins.Id, notaFiscalPropriaItem.BaseCalculoCofins, notaFiscalPropriaItem.CofinsPercentual, notaFiscalPropriaItem.CofinsValor);

                    // The IPI block runs only when the note-level IPI is positive. On a return
                    // note the item's IPI goes into the returned-tax group with a 0 percentage;
                    // otherwise it goes into a regular IPI group.
                    if (notaFiscalPropria.IpiValor > 0M)
                    {
                        if (valoresBaseDevolucao)
                        {
                            det.ImpostoDevolvido = new impostoDevol
                            {
                                pDevol = decimal.Zero,
                            };
                            det.ImpostoDevolvido.IPI = new IPIDevol
                            {
                                vIPIDevol = notaFiscalPropriaItem.IpiValor,
                            };
                        }
                        else
                            det.Impostos.AddIpi(notaFiscalPropriaItem.CstIpi.Id, notaFiscalPropriaItem.BaseCalculoIpi, notaFiscalPropriaItem.IpiPercentual, notaFiscalPropriaItem.IpiValor);
                    }

                    // The interstate split runs only for model 55, interstate operations ("2"),
                    // non-contributor recipients and non-return notes.
                    if (notaFiscalPropria.Modelo.Id == "55")
                    {
                        #region ICMS inter-estaduais (EC 87/2015)

                        // https://www.confaz.fazenda.gov.br/legislacao/convenios/2015/CV093_15

                        if (iDE.IndicadorLocalDestinatario.Equals("2") && dest.IndIeDestinatario == IndicadorIeDestinatario.NaoContribuinte &&
                            !valoresBaseDevolucao)
                        {
                            // The CST parameters come from the item, or from the database when the
                            // item lacks them. The split runs when the company preference allows
                            // it and the parameters are missing or allow it.
                            EfdCstIcmsParametrosVO cstICMSParametros = notaFiscalPropriaItem.CstIcms.CstIcmsParametros;
                            if (cstICMSParametros == null)
                            {
                                cstICMSParametros = new EfdCstIcmsParametrosVO();
                                cstICMSParametros = EntityUtils.GetEntityByKeys(em, cstICMSParametros, notaFiscalPropriaItem.CstIcms.PrimaryKey);
                            }

                            bool efetuarPartilhaICMS = PreferenciaEmpresaEFDBusiness.IsEfetuarPartilhaIcmsInterestadual(em, empresa) && (cstICMSParametros == null || cstICMSParametros.IsEfetuaPartilhaIcms);
                            if (efetuarPartilhaICMS)
                            {
                                // The emission date must be set here, because .Value on a null
                                // date throws.
                                var anoEmissao = iDE.DataHoraEmissao.Value.Year;
                                var ufEmitente = empresa.Endereco.Municipio.Sigla;
                                var ufDestino = destinatarioPessoa.Endereco.Municipio.Sigla;

                                // The rates depend on the issuer and destination state
                                // abbreviations. When no rates are found, the item gets no
                                // destination group and adds nothing to the totals.
                                if (AliquotaImcsInterestadualUtils.GetAliquotasIcms(ufEmitente, ufDestino, out aliquotaFcpUfDestino, out aliquotaIcmsUfDestino, out aliquotaIcmsInterestadualBeneficiario, out aliquotaIcmsInterestadualNaoBeneficiario))
                                {
                                    // Origin "0" uses the Beneficiario interstate rate, and any
                                    // other origin uses the NaoBeneficiario one. Example: origin
                                    // "1" gets the NaoBeneficiario rate.
                                    decimal aliquotaIcmsInterestadualEfetiva = proveniencia == "0" ? aliquotaIcmsInterestadualBeneficiario : aliquotaIcmsInterestadualNaoBeneficiario;

                                    var icmsUFDestArgs = new InfNFeDetImpostoIcmsUfDestArgs
                                    {
                                        ValorBaseCalculoIcmsUfDestino = notaFiscalPropriaItem.ValorTotalLiquido,
                                        AliquotaFcpUfDestino = aliquotaFcpUfDestino,
                                        AliquotaIcmsUfDestino = aliquotaIcmsUfDestino,
                                        AliquotaIcmsInterestadual = aliquotaIcmsInterestadualEfetiva,
                                        AnoEmissao = anoEmissao,
                                    };
                                    // The NF-e version from the service is passed to the library,
                                    // which builds the group.
                                    det.Impostos.AddIcmsUfDest(icmsUFDestArgs, (int)service.VersaoNFe);
                                    // The group is expected as the last tax just added. If it is
                                    // not an ICMSUFDest, the item adds nothing and
                                    // hasDiferencaICMS is left as it was.
                                    Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual.ICMSUFDest icms = det.Impostos.LastOrDefault() as Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual.ICMSUFDest;
                                    if (icms != null)
                                    {
                                        hasDiferencaICMS = true;

                                        totalICMSUFDestino += icms.vFCPUFDest;
                                        totalICMSUFDestinatario += icms.vICMSUFDest;
                                        totalICMSUFRemetente += icms.vICMSUFRemet;
                                    }
                                }
                            }
                        }

                        #endregion
                    }

                    #region Impostos Aproximados

                    // The approximate tax uses the NCM's national rate, or its imported rate when
                    // the origin is "1". It is applied to the item's net total.
                    decimal percentualAproximado = ncm.AliquotaNacional;
                    if (proveniencia == "1")
                        percentualAproximado = ncm.AliquotaImportado;
                    decimal baseCalculoAproximado = notaFiscalPropriaItem.ValorTotalLiquido;
                    decimal totalImposto = FinancialsUtils.GetRealValue(baseCalculoAproximado, percentualAproximado);
                    det.ValorTotalTributos = totalImposto;

                    #endregion

                    dets.Add(det);

                    #region Grava item de nota com valores totais de impostos aproximados

                    NotaFiscalPropriaItemVO notaFiscalItemVO = new NotaFiscalPropriaItemVO();
                    // The item is saved with its approximate tax and its number, written only to
                    // those two properties.
                    notaFiscalItemVO.SetPrimaryKey(notaFiscalPropriaItem.PrimaryKey);
                    notaFiscalItemVO.MakeLoaded();
                    notaFiscalItemVO.TotalImpostoAproximado = totalImposto;
                    notaFiscalItemVO.nItem = nItem;
                    em.Save(notaFiscalItemVO, () => notaFiscalItemVO.TotalImpostoAproximado, () => notaFiscalItemVO.nItem);

                    #endregion
                }

                // The totals mix the note's stored values with sums over the items, as set out
                // below.
                InfNFeTotalIcmsArgs vICMS = new InfNFeTotalIcmsArgs();

                // The ST base and value are set only when positive, and are left at the library
                // default otherwise.
                if (notaFiscalPropria.BaseCalculoIcmsStValor > 0.00M)
                    vICMS.vBCST = notaFiscalPropria.BaseCalculoIcmsStValor;
                if (notaFiscalPropria.IcmsStValor > 0.00M)
                    vICMS.vST = notaFiscalPropria.IcmsStValor;
                // On return notes the regular IPI total is 0, because the item IPI is reported as
                // returned IPI instead.
                if (valoresBaseDevolucao)
                    vICMS.vIPI = 0.00M;
                else
                    vICMS.vIPI = notaFiscalPropria.IpiValor;

                decimal vProdutos = notaFiscalPropria.TotalProdutosValor;
                decimal vDesconto = notaFiscalPropria.DescontoValor;
                decimal vFrete = notaFiscalPropria.FreteValor;
                decimal vOutro = notaFiscalPropria.OutrasDespesasValor;
                decimal vNF = notaFiscalPropria.TotalNotaValor;

                // The ICMS base and value are summed from the items. The other amounts come from
                // the note's own fields.
                decimal vBc = notaFiscalPropriaItens.Sum(x => x.BaseCalculoIcms);
                decimal vIcms = notaFiscalPropriaItens.Sum(x => x.IcmsValor);
                decimal vPIS = notaFiscalPropria.PisValor;
                decimal vCOFINS = notaFiscalPropria.CofinsValor;
                // The approximate tax total is the sum of the per-item values. It is also copied
                // to the note below.
                decimal totalTributos = dets.Sum(x => x.ValorTotalTributos);
                decimal vFCP = notaFiscalPropria.FcpValor;
                decimal vFCPST = notaFiscalPropria.FcpStValor;
                // Items without fuel data add nothing, so these sums are 0, and ToConvertido then
                // drops them from the totals.
                var vBCMonoRet = dets.Sum(x => x.qBCMonoRet);
                var vICMSMonoRet = dets.Sum(x => x.vICMSMonoRet);

                vICMS.vBC = vBc;
                vICMS.vICMS = vIcms;
                vICMS.vPIS = vPIS;
                vICMS.vCOFINS = vCOFINS;
                vICMS.vProd = vProdutos;
                vICMS.vDesc = vDesconto;
                vICMS.vFrete = vFrete;
                vICMS.vOutro = vOutro;
                vICMS.vNF = vNF;
                vICMS.vFCP = vFCP;
                vICMS.vFCPST = vFCPST;
                vICMS.vFCPSTRet = 0.00M;
                vICMS.vIPIDevol = 0.00M;
                vICMS.qBCMonoRet = ToConvertido(vBCMonoRet);
                vICMS.vICMSMonoRet = ToConvertido(vICMSMonoRet);

                // The returned IPI total is the sum over items that got a returned-tax group. It
                // stays 0.00 when there are none.
                IEnumerable<IPIDevol> ipisDevol = dets.Where(x => x.ImpostoDevolvido?.IPI != null).Select(x => x.ImpostoDevolvido.IPI);
                if (ipisDevol.Any())
                {
                    vICMS.vIPIDevol = ipisDevol.Sum(x => x.vIPIDevol);
                }

                // The destination ICMS totals are written only when at least one item produced
                // that group.
                if (hasDiferencaICMS)
                {
                    vICMS.vFCPUFDest = totalICMSUFDestino;
                    vICMS.vICMSUFDest = totalICMSUFDestinatario;
                    vICMS.vICMSUFRemet = totalICMSUFRemetente;
                }

                total.Icms = vICMS;
                total.Icms.vTotTrib = totalTributos;
                #region tag Impostos UF
                // The IBS/CBS totals are derived from the item list by an extension method.
                total.IbsCbs = dets.CreateTotalIbsCbsArgsFromDetArgsList();
                #endregion

                transp.ModalidadeFrente = FormaterUtils.FormatInteger(notaFiscalPropria.TransportadoraModalidadeFrete);
                // The carrier document has its invalid characters removed and the IE has its
                // symbols removed. The other carrier fields come from the note as stored.
                transp.Transportadora.CnpjCpf = StringUtils.RemoveInvalidChars(notaFiscalPropria.TransportadoraCpfCnpj);
                transp.Transportadora.Nome = notaFiscalPropria.TransportadoraNomeRazao;
                transp.Transportadora.Ie = StringUtils.RemoveSimbols(notaFiscalPropria.TransportadoraRgIe);
                transp.Transportadora.Endereco = notaFiscalPropria.TransportadoraEnderecoCompleto;
                transp.Transportadora.MunicipioNome = notaFiscalPropria.TransportadoraMunicipio;
                transp.Transportadora.Uf = notaFiscalPropria.TransportadoraUF;

                #region Volumes

                // A volume is sent only when there is a gross or net weight. It then requires a
                // non-empty numbering and a quantity greater than zero.
                if (notaFiscalPropria.TransportadoraPesoBruto > 0.00M || notaFiscalPropria.TransportadoraPesoLiquido > 0.00M)
                {
                    if (StringUtils.IsEmpty(notaFiscalPropria.TransportadoraNumeracao))
                        throw new Exception("A numeração do volume do transporte não pode estar vazia.");

                    if (notaFiscalPropria.TransportadoraQuantidade == null || notaFiscalPropria.TransportadoraQuantidade <= 0)
                        throw new Exception("A quantidade de volumes do transporte não pode estar vazia ou ser menor ou igual a zero.");

                    transp.Volumes.Add(new InfNFeTranspVolume
                    {
                        PesoBruto = notaFiscalPropria.TransportadoraPesoBruto,
                        PesoLiquido = notaFiscalPropria.TransportadoraPesoLiquido,
                        Numeracao = notaFiscalPropria.TransportadoraNumeracao,
                        Quantidade = notaFiscalPropria.TransportadoraQuantidade,
                        Marca = notaFiscalPropria.TransportadoraMarcaVolumes,
                        Especie = notaFiscalPropria.TransportadoraEspecie
                    });
                }

                #endregion

                // The note's approximate tax is updated in memory. It is saved only in the final
                // save, which runs when a key comes back.
                notaFiscalPropria.TotalImpostoAproximado = totalTributos;

                #region Credito

                // The credit text is rebuilt on each generation. Everything from the first
                // "|Documento emitido por ME ou EPP" onward is cut off, then the new text is
                // appended. Example: "Obs|Documento emitido..." becomes "Obs|Documento emitido..."
                // with the new amount. The text goes into the observation after the reference and
                // COO entries.
                if (creditoIcms > 0.00M)
                {
                    // The percentage shown in the text comes from the company's EFD preference,
                    // not from the items.
                    decimal aliquotaIcmsCreditoAproveitar = PreferenciaEmpresaEFDBusiness.AproveitamentoIcmsStPercentual(em, empresa);

                    string observacao = notaFiscalPropria.Observacao ?? string.Empty;
                    int index = observacao.IndexOf("|Documento emitido por ME ou EPP");
                    if (index >= 0)
                    {
                        observacao = observacao.Remove(index);
                    }

                    var sbCredito = new StringBuilder();
                    sbCredito.AppendFormat("Documento emitido por ME ou EPP optante pelo Simples Nacional. Permite o aproveitamento do credito de ICMS no valor de {0} ", FormaterUtils.FormatCurrency(creditoIcms, 2));
                    sbCredito.AppendFormat("corresponde a aliquota de {0}%, nos termos do art. 23 da LC 123/2006.", FormaterUtils.FormatDecimal(aliquotaIcmsCreditoAproveitar));

                    notaFiscalPropria.Observacao = observacao + string.Format("|{0}", sbCredito.ToString());
                    // The observation is saved right away, before the XML is built.
                    em.Save(notaFiscalPropria, () => notaFiscalPropria.Observacao);
                }

                #endregion

                infAdic.InformacoesComplemetares.AddMd5("0354cdca1d69c1f4f2f0f2027cbd21d9".ToUpper());
                // The uppercased constant is passed to AddMd5 ahead of the observation text. By
                // now that text holds any appended reference, COO and credit entries.
                infAdic.InformacoesComplemetares.Add(notaFiscalPropria.Observacao);

                #region Pedido de Compra

                InfNFeCompraArgs compra = null;
                // A purchase group is written only when the note has an order number.
                if (notaFiscalPropria.Pedido != null)
                {
                    compra = new InfNFeCompraArgs { xPed = FormaterUtils.FormatInteger(notaFiscalPropria.Pedido) };
                }

                #endregion

                #region Cria e valida arquivo XML

                string cIdToken = null;
                string csc = null;

                // Cria o Token e CSC de acordo com o modelo DANFE
                if (impressaoDanfe == TipoImpressaoDanfe.NFCe)
                {
                    // The token and CSC are read only for the NFCe print type, which model 65
                    // always has by this point.
                    cIdToken = PreferenciaEmpresaEFDBusiness.GetToken(em, empresa, false);
                    csc = PreferenciaEmpresaEFDBusiness.GetCSC(em, empresa, false);
                }

                // Recupera as preferencias do responsavel tecnico e setar na NFe
                bool isPreencherResponsavelTecnicoNFe = PreferenciaEmpresaEFDBusiness.IsPreencherResponsavelTecnicoNFe(em, empresa);

                // All the separately built groups are joined here. The responsible-technician flag
                // comes from the company preference.
                InfNFeArgs infNFeArgs = new InfNFeArgs();
                infNFeArgs.Ide = iDE;
                infNFeArgs.Emit = emit;
                infNFeArgs.Dest = dest;
                infNFeArgs.Compra = compra;
                infNFeArgs.Det = dets;
                infNFeArgs.Total = total;
                infNFeArgs.Transp = transp;
                infNFeArgs.InfAdic = infAdic;
                infNFeArgs.Pag = infPag;
                infNFeArgs.cIdToken = cIdToken;
                infNFeArgs.Csc = csc;
                infNFeArgs.IsValidarXml = isValidarXml;
                infNFeArgs.IsRequerResponsavelTecnico = isPreencherResponsavelTecnicoNFe;

                // The XML is generated, signed with the certificate found earlier, and validated
                // when isValidarXml asks for it.
                NFeXmlResult nfeXmlResult = NFeXmlHelper.GerarAssinarValidarNFeXml(service, infNFeArgs, certificate);

                #endregion

                #region Grava dados

                // The record is written only when an access key comes back. Without a key, nothing
                // more is saved here.
                if (nfeXmlResult.chNFe != null)
                {
                    notaFiscalPropria.Chave = nfeXmlResult.chNFe;

                    // The signed XML text and its version are stored only when isGravarXml is set.
                    // Otherwise the record keeps whatever Xml it had.
                    if (isGravarXml)
                    {
                        notaFiscalPropria.Xml = nfeXmlResult.NFeXmlAssinado.OuterXml;
                        notaFiscalPropria.VersaoXml = nfeXmlResult.Versao;
                    }

                    // Only the listed properties are saved. Among them are the key, the recipient
                    // and issuer stored values, the totals, the observation and the approximate
                    // tax set above.
                    em.Save(notaFiscalPropria, () => notaFiscalPropria.Estado, () => notaFiscalPropria.Chave, () => notaFiscalPropria.ChaveReferenciada,
                                                () => notaFiscalPropria.Pedido, () => notaFiscalPropria.NumeroProtocolo, () => notaFiscalPropria.NumeroRecibo,
                                                () => notaFiscalPropria.NumeroProtocoloCancelamento, () => notaFiscalPropria.NumeroProtocoloInutilizacao,
                                                () => notaFiscalPropria.DestinatarioPessoa, () => notaFiscalPropria.DestinatarioCpfCnpj, () => notaFiscalPropria.DestinatarioNomeRazao,
                                                () => notaFiscalPropria.DestinatarioRgIe, () => notaFiscalPropria.DestinatarioEmail, () => notaFiscalPropria.DestinatarioEndereco,
                                                () => notaFiscalPropria.DestinatarioMunicipioId, () => notaFiscalPropria.DestinatarioMunicipio, () => notaFiscalPropria.DestinatarioUF,
                                                () => notaFiscalPropria.DestinatarioCep, () => notaFiscalPropria.DestinatarioBairro, () => notaFiscalPropria.EmitenteNomeRazao,
                                                () => notaFiscalPropria.EmitenteApelidoFantasia, () => notaFiscalPropria.EmitenteRgIe,
                                                () => notaFiscalPropria.Cfop, () => notaFiscalPropria.RegimeFiscal,
                                                () => notaFiscalPropria.BaseCalculoIcmsValor, () => notaFiscalPropria.IcmsValor, () => notaFiscalPropria.BaseCalculoIcmsStValor, () => notaFiscalPropria.IcmsStValor,
                                                () => notaFiscalPropria.BaseCalculoPisValor, () => notaFiscalPropria.PisValor, () => notaFiscalPropria.BaseCalculoCofinsValor, () => notaFiscalPropria.CofinsValor,
                                                () => notaFiscalPropria.TotalProdutosValor, () => notaFiscalPropria.DescontoValor, () => notaFiscalPropria.OutrasDespesasValor, () => notaFiscalPropria.TotalNotaValor,
                                                () => notaFiscalPropria.TransportadoraModalidadeFrete,
                                                () => notaFiscalPropria.Observacao, () => notaFiscalPropria.NumeroCOO, () => notaFiscalPropria.Motivo, () => notaFiscalPropria.DataSaida, () => notaFiscalPropria.HoraSaida, () => notaFiscalPropria.DataEmissao, () => notaFiscalPropria.DataLancamento,
                                                () => notaFiscalPropria.TotalImpostoAproximado, () => notaFiscalPropria.Xml, () => notaFiscalPropria.XmlProcesso, () => notaFiscalPropria.VersaoXml);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Every failure, including the validation messages above, reaches the caller with
                // this prefix, and the original is kept as the inner exception. The quiet early
                // returns never get here.
                throw new Exception("Falha ao gerar XML:" + Environment.NewLine + ex.Message, ex);
            }
            finally
            {
                // The certificate is reset whether or not generation succeeded. It is null when
                // the failure came before the lookup.
                certificate?.Reset();
            }
        }

        /// <summary>
        /// The person's IE indicator as the NF-e's: the codes are the same (1 contributor, 2
        /// exempt, 9 not a contributor).
        /// </summary>
        private static IndicadorIeDestinatario ToConvertido(int indicadorIe)
        {
            // The cast does not check the range, so any integer becomes an enum value without an
            // exception.
            return (IndicadorIeDestinatario)indicadorIe;
        }

        /// <summary>
        /// A single-phase fuel total goes into the NF-e only when there is one; zero or none
        /// leaves it out.
        /// </summary>
        private static decimal? ToConvertido(decimal? valor)
        {
            // A null input compares as false and gives null, and so do negative values. Example: a
            // sum of 0 from items without fuel data becomes null.
            return valor > 0 ? valor : null;
        }
    }
}
