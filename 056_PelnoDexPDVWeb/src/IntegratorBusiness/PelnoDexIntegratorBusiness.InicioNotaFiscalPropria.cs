/*
 * Creates or updates own-issued NF-e invoice records for PDV sales, and clears the records that
 * hang off such an invoice. IniciarOuAtualizarNotaFiscalPropria does the core work: it validates
 * the arguments, loads the issuing company, copies the emitter's identity and address onto the
 * invoice, picks a starting number when none was given, and saves a fixed list of properties. Both
 * IniciarNotaFiscalPropria overloads fill or pass the NotaFiscalPropriaArgs and delegate to it.
 * The PDV overload also looks up an invoice already started for the same NF-e, so a resend updates
 * it instead of starting a new one. Rows are matched by company, model, series and number
 * throughout.
 */
using log4net;
using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Starts a new invoice when notaFiscalPropria is null, or rewrites an existing one whose
        /// model, series and number must equal those in args. It throws InvalidOperationException
        /// on the first failed check. For an existing invoice, the fields assigned before a later
        /// check fails stay changed on the caller's object, but nothing is saved.
        /// </summary>
        public static NotaFiscalPropriaVO IniciarOuAtualizarNotaFiscalPropria(IEntityManager em, NotaFiscalPropriaArgs args, NotaFiscalPropriaVO notaFiscalPropria)
        {
            if (args.Modelo == null)
            {
                throw new InvalidOperationException("Modelo da NF-e inválido.");
            }

            if (string.IsNullOrEmpty(args.Serie))
            {
                throw new InvalidOperationException("Série da NF-e inválida.");
            }

            if (args.Cfop == null)
            {
                throw new InvalidOperationException("CFOP da NF-e inválido.");
            }

            if (!args.DataEmissao.HasValue)
            {
                throw new InvalidOperationException("A Data de Emissão não pode ser vazia.");
            }

            // DataLancamento falls back to the emission date. The fallback is written into args
            // before the model check, so args is changed even when a later check throws.
            args.DataLancamento = args.DataLancamento ?? args.DataEmissao;

            // The model Id is compared as a string, so only the exact values "55" and "65" pass.
            if (args.Modelo.Id != "55" && args.Modelo.Id != "65")
            {
                throw new InvalidOperationException("É possível apenas iniciar NF-e modelos 55 e 65.");
            }

            // The lambdas below need a variable to point at, hence this instance. The list tells
            // GetEmpresa which company fields to load, and the code below reads only these fields.
            EmpresaVW empresaVW = new EmpresaVW();
            empresaVW = EmpresaBusiness.GetEmpresa(args.Empresa.Id.Value, em, ExpressionList.New(
                ((Expression<Func<object>>)(() => empresaVW.Id)),
                ((Expression<Func<object>>)(() => empresaVW.PessoaJuridica.Pessoa.ApelidoFantasia)),
                ((Expression<Func<object>>)(() => empresaVW.PessoaJuridica.Pessoa.NomeRazao)),
                ((Expression<Func<object>>)(() => empresaVW.PessoaJuridica.Pessoa.CpfCnpj)),
                ((Expression<Func<object>>)(() => empresaVW.PessoaJuridica.Pessoa.RgIe)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Descricao)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Complemento)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Numero)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Cep)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Bairro.Nome)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Municipio.Id)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Municipio.Nome)),
                ((Expression<Func<object>>)(() => empresaVW.Endereco.Municipio.Sigla)),
                ((Expression<Func<object>>)(() => empresaVW.Fone.Fone))
            ));

            // The null-conditional chain also covers GetEmpresa returning null. Either case, or an
            // empty CpfCnpj, rejects the emitter.
            if (empresaVW?.PessoaJuridica?.Pessoa == null || string.IsNullOrEmpty(empresaVW.PessoaJuridica.Pessoa.CpfCnpj))
            {
                throw new InvalidOperationException(string.Format("Emitente '{0}' NF-e inválido.", args.Empresa.Id));
            }

            // The two variables below are assigned only in the edit branch, where they hold the
            // stored model and number for comparison.
            string modelo;
            double? numero;

            // Editing may not move an invoice to another model, series or number. For example, a
            // stored number 120 with args.Numero 121 throws before anything is assigned.
            if (notaFiscalPropria != null)
            {
                modelo = notaFiscalPropria.Modelo.Id;

                if (modelo != args.Modelo.Id)
                {
                    throw new InvalidOperationException("NF-e (" + modelo + ") inválida para edição: Modelo '" + modelo + "' -> " + args.Modelo.Id);
                }

                if (notaFiscalPropria.Serie != args.Serie)
                {
                    throw new InvalidOperationException("NF-e (" + modelo + ") inválida para edição: Série '" + notaFiscalPropria.Serie + "' -> " + args.Serie);
                }

                numero = notaFiscalPropria.Numero;

                if (numero != args.Numero)
                {
                    throw new InvalidOperationException(string.Format("NF-e ({0}) inválida para edição: Número '{1}' -> {2}",
                        modelo, notaFiscalPropria.Numero, args.Numero));
                }
            }

            // With no existing invoice, a new VO is created and filled by the same assignments as
            // an update.
            notaFiscalPropria = notaFiscalPropria ?? new NotaFiscalPropriaVO();

            notaFiscalPropria.Empresa = empresaVW;
            notaFiscalPropria.Modelo = args.Modelo;
            notaFiscalPropria.Serie = args.Serie;
            notaFiscalPropria.Numero = args.Numero;
            notaFiscalPropria.Operacao = args.Operacao;
            notaFiscalPropria.Cfop = args.Cfop;
            notaFiscalPropria.Finalidade = args.Finalidade;
            notaFiscalPropria.PresencaComprador = args.PresencaComprador;

            // The invoice itself is passed along with the key, so the lookup can tell it apart
            // from other invoices. A key found there throws before Chave is assigned.
            if (NotaFiscalPropriaBusiness.ChaveExists(em, args.Chave, notaFiscalPropria))
            {
                throw new InvalidOperationException("Já existe uma NF-e com a chave '" + args.Chave + "' no Sistema Gestor.");
            }

            notaFiscalPropria.Chave = args.Chave;

            notaFiscalPropria.DataEmissao = args.DataEmissao.ToDateTime();
            notaFiscalPropria.DataLancamento = args.DataLancamento.ToDateTime();
            notaFiscalPropria.DataSaida = args.DataSaida.ToDateTime();
            notaFiscalPropria.HoraSaida = args.HoraSaida.ToTime();
            // Motivo is reset to empty on every call, including updates.
            notaFiscalPropria.Motivo = string.Empty;
            notaFiscalPropria.Observacao = args.Observacao;

            notaFiscalPropria.IsPDV = true;

            notaFiscalPropria.EmitentePessoa = empresaVW.PessoaJuridica.Pessoa;
            notaFiscalPropria.EmitenteApelidoFantasia = empresaVW.PessoaJuridica.Pessoa.ApelidoFantasia.StrMax(60);
            notaFiscalPropria.EmitenteNomeRazao = empresaVW.PessoaJuridica.Pessoa.NomeRazao;
            notaFiscalPropria.EmitenteCpfCnpj = empresaVW.PessoaJuridica.Pessoa.CpfCnpj;
            notaFiscalPropria.EmitenteRgIe = empresaVW.PessoaJuridica.Pessoa.RgIe;
            // The regime stored is the Id of the company's EFD fiscal regime, formatted with
            // FormatInteger.
            notaFiscalPropria.EmitenteRegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, args.Empresa, false).Id.FormatInteger();

            // The formatted CPF/CNPJ is used only in the address error messages below.
            var cnpj = empresaVW.PessoaJuridica.Pessoa.CpfCnpj.FormatCpfCnpj();

            // The address checks run after most fields are assigned but before the save. A missing
            // address, neighbourhood or municipality therefore aborts without persisting anything.
            if (empresaVW.Endereco == null)
            {
                throw new InvalidOperationException("O emitente '" + cnpj + "' não possui endereço padrão no Sistema Gestor.");
            }

            if (empresaVW.Endereco.Bairro == null)
            {
                throw new InvalidOperationException("O emitente '" + cnpj + "' não possui bairro no endereço padrão no Sistema Gestor.");
            }

            if (empresaVW.Endereco.Municipio == null)
            {
                throw new InvalidOperationException("O emitente '" + cnpj + "' não possui município no endereço padrão no Sistema Gestor.");
            }

            notaFiscalPropria.EmitenteBairro = empresaVW.Endereco.Bairro.Nome;
            notaFiscalPropria.EmitenteCep = empresaVW.Endereco.Cep;
            // The street and number are joined with a comma. For example, "Rua A" and "10" become
            // "Rua A, 10".
            notaFiscalPropria.EmitenteEndereco = empresaVW.Endereco.Descricao + ", " + empresaVW.Endereco.Numero;
            notaFiscalPropria.EmitenteMunicipioId = empresaVW.Endereco.Municipio.Id;
            notaFiscalPropria.EmitenteMunicipio = empresaVW.Endereco.Municipio.Nome;
            notaFiscalPropria.EmitenteUF = empresaVW.Endereco.Municipio.Sigla;
            // A company with no phone leaves the telephone null instead of throwing.
            notaFiscalPropria.EmitenteTelefone = empresaVW.Fone?.Fone;

            // Every invoice made here is saved with no freight, whatever args holds.
            notaFiscalPropria.TransportadoraModalidadeFrete = ModalidadeFreteEnum.SemFrete;

            // Automatic numbering applies only when no number was given and the series equals the
            // company's configured NF-e sale series. Any other series keeps the number null.
            var serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, args.Empresa, false);

            if (args.Numero == null && args.Serie == serie)
            {
                var numeroInicial = PreferenciaEmpresaEFDBusiness.GetNumeroInicialNFe(em, args.Empresa, false);
                var uiltimoNumero = GetUltimoNumeroNotaFiscalPropria(em, args.Empresa.Id.Value, args.Modelo.Id, args.Serie);

                // The configured starting number is used only when it is above the last number
                // already used. For example, a start of 1000 against a last number of 950 gives
                // 1000, while a last number of 1200 gives null. The Numero then stays null either
                // way.
                var numeroInical = numeroInicial.ToDouble() > uiltimoNumero ? numeroInicial : null;

                if (numeroInicial != null)
                {
                    notaFiscalPropria.Numero = numeroInical;
                }
            }

            // Only the properties listed here are passed to the save. A field assigned above but
            // left out of this list, such as the XML fields set by the PDV overload, is not part
            // of this call. A new field must be added here to be saved with the rest.
            em.Save(notaFiscalPropria,
                ((Expression<Func<object>>)(() => notaFiscalPropria.Empresa)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Modelo)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Serie)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Numero)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Operacao)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Cfop)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Chave)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.DataEmissao)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.DataLancamento)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.DataSaida)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.HoraSaida)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Motivo)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Observacao)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.IsPDV)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitentePessoa)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteApelidoFantasia)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteNomeRazao)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteCpfCnpj)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteRgIe)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteRegimeFiscal)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteBairro)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteCep)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteEndereco)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteMunicipioId)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteMunicipio)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteUF)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.EmitenteTelefone)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.TransportadoraModalidadeFrete)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.Finalidade)),
                ((Expression<Func<object>>)(() => notaFiscalPropria.PresencaComprador)));

            return notaFiscalPropria;
        }

        /// <summary>
        /// Always starts a new invoice, because no existing one is passed in.
        /// </summary>
        public static NotaFiscalPropriaVO IniciarNotaFiscalPropria(IEntityManager em, NotaFiscalPropriaArgs args)
        {
            return IniciarOuAtualizarNotaFiscalPropria(em, args, null);
        }

        /// <summary>
        /// The own invoice of a PDV sale, from the NF-e the PDV issued: the company of the
        /// attendance, and the model, series, number, key and date of the PDV's NF-e. A resend finds
        /// the invoice already started for that NF-e and updates it. The authorised XML and its
        /// protocol are kept only when the XML was checked valid.
        /// </summary>
        public static NotaFiscalPropriaVO IniciarNotaFiscalPropria(IEntityManager em,
            PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO vendaElretec,
            PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO atendimentoElretec,
            VendaVO vendaPdv, PelnoDex.PDV.Domain.Entities.Operacao.NFe.NfeVO nfePdv,
            NotaFiscalPropriaArgs args, bool isXmlValido)
        {
            args.Empresa = atendimentoElretec.Empresa;
            args.Modelo = EntityUtils.NewLoaded<PelnoDex.Domain.Entities.Operacao.NotaFiscal.NotaFiscalModeloVO>(nfePdv.Modelo);
            args.Serie = nfePdv.Serie;
            args.Numero = nfePdv.NumeroNf.ToDouble();
            args.Chave = nfePdv.Chave;
            args.DataEmissao = vendaPdv.DataHora;
            args.IsPdv = true;

            // An invoice already started for this PDV NF-e is passed in as the one to edit. Its
            // model, series and number must then match the PDV NF-e, or the core method throws.
            var notaFiscalPropria = GetNotaFiscalPropriaByNFePdv(em, atendimentoElretec.Empresa.Id.Value, nfePdv);
            notaFiscalPropria = IniciarOuAtualizarNotaFiscalPropria(em, args, notaFiscalPropria);

            // The XML fields are saved in a second call, after the core save, and only touch the
            // four properties listed. When the XML is not valid, whatever these fields already
            // held stays as it was.
            if (isXmlValido)
            {
                notaFiscalPropria.Xml = nfePdv.XmlNFe;
                notaFiscalPropria.XmlProcesso = nfePdv.XmlProcessoNFe;
                notaFiscalPropria.NumeroRecibo = nfePdv.NumeroRecibo;
                notaFiscalPropria.NumeroProtocolo = nfePdv.NumeroProtocolo;
                em.Save(notaFiscalPropria,
                    () => notaFiscalPropria.Xml,
                    () => notaFiscalPropria.XmlProcesso,
                    () => notaFiscalPropria.NumeroRecibo,
                    () => notaFiscalPropria.NumeroProtocolo);
            }

            return notaFiscalPropria;
        }

        /// <summary>
        /// Deletes the rows that belong to an invoice and its receivable billing, matching each row
        /// by the invoice's company, model, series and number. Item logs are deleted before items
        /// because the logs are reached through the items. The invoice row itself is not deleted
        /// here.
        /// </summary>
        private static void ExcluirNotaFiscalPropriaDependencias(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropriaElretec)
        {
            NotaFiscalPropriaItemLogVO notaFiscalPropriaItemLog = new NotaFiscalPropriaItemLogVO();

            em.Delete(notaFiscalPropriaItemLog,
                DetachedCriteria.New(
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaElretec.Empresa.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaElretec.Modelo.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaElretec.Serie)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaElretec.Numero))
                    )
                );

            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            em.Delete(notaFiscalPropriaItem,
                DetachedCriteria.New(
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaElretec.Empresa.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaElretec.Modelo.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaElretec.Serie)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaElretec.Numero))
                    )
                );

            // Attempts and invoice billing rows use the same four-part match as the items above.
            NotaFiscalPropriaTentativaVO notaFiscalPropriaTentativa = new NotaFiscalPropriaTentativaVO();

            em.Delete(notaFiscalPropriaTentativa,
                DetachedCriteria.New(
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaTentativa.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaElretec.Empresa.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaTentativa.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaElretec.Modelo.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaTentativa.NotaFiscalPropria.Serie == notaFiscalPropriaElretec.Serie)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaTentativa.NotaFiscalPropria.Numero == notaFiscalPropriaElretec.Numero))
                    )
                );

            NotaFiscalPropriaFaturaVO notaFiscalPropriaFatura = new NotaFiscalPropriaFaturaVO();

            em.Delete(notaFiscalPropriaFatura,
                DetachedCriteria.New(
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaFatura.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaElretec.Empresa.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaFatura.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaElretec.Modelo.Id)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaFatura.NotaFiscalPropria.Serie == notaFiscalPropriaElretec.Serie)),
                    ((Expression<Func<bool>>)(() => notaFiscalPropriaFatura.NotaFiscalPropria.Numero == notaFiscalPropriaElretec.Numero))
                    )
                );

            // Looks up the receivable billing of the invoice's operation and company, leaving out
            // returns. Only the fields listed are loaded, which is enough for the confirmation
            // check and the parcel criteria.
            OperacaoFaturamentoReceberVO operacaoFaturamentoReceber = new OperacaoFaturamentoReceberVO();

            operacaoFaturamentoReceber = EntityUtils.GetEntityByCriteria<OperacaoFaturamentoReceberVO>(em, operacaoFaturamentoReceber,
                ExpressionList.New(
                    ((Expression<Func<object>>)(() => operacaoFaturamentoReceber.Id)),
                    ((Expression<Func<object>>)(() => operacaoFaturamentoReceber.Operacao.Id)),
                    ((Expression<Func<object>>)(() => operacaoFaturamentoReceber.Operacao.Empresa.Id)),
                    ((Expression<Func<object>>)(() => operacaoFaturamentoReceber.IsConfirmado))
                    ),
                DetachedCriteria.New(
                    ((Expression<Func<bool>>)(() => operacaoFaturamentoReceber.Operacao.Id == notaFiscalPropriaElretec.Operacao.Id)),
                    ((Expression<Func<bool>>)(() => operacaoFaturamentoReceber.Operacao.Empresa.Id == notaFiscalPropriaElretec.Empresa.Id)),
                    ((Expression<Func<bool>>)(() => operacaoFaturamentoReceber.IsDevolucao == false))
                    )
                );

            if (operacaoFaturamentoReceber != null)
            {
                // A confirmed billing stops the deletion with a plain Exception. The item, attempt
                // and billing deletes above have already been sent through em by this point.
                if (operacaoFaturamentoReceber.IsConfirmado)
                {
                    throw new Exception("Apenas faturamento(s) não confirmado(s) pode(m) ser excluído(s).");
                }

                // The parcels are deleted before their billing header, matched by the header Id
                // plus its operation and company.
                OperacaoFaturamentoReceberParcelaVO operacaoFaturamentoReceberParcela = new OperacaoFaturamentoReceberParcelaVO();

                em.Delete(operacaoFaturamentoReceberParcela,
                    DetachedCriteria.New(
                        ((Expression<Func<bool>>)(() => operacaoFaturamentoReceberParcela.OperacaoFaturamentoReceber.Id == operacaoFaturamentoReceber.Id)),
                        ((Expression<Func<bool>>)(() => operacaoFaturamentoReceberParcela.OperacaoFaturamentoReceber.Operacao.Id == operacaoFaturamentoReceber.Operacao.Id)),
                        ((Expression<Func<bool>>)(() => operacaoFaturamentoReceberParcela.OperacaoFaturamentoReceber.Operacao.Empresa.Id == operacaoFaturamentoReceber.Operacao.Empresa.Id))
                        )
                    );

                em.Delete(operacaoFaturamentoReceber);
            }
        }

        /// <summary>
        /// Adds an invoice item from a PDV sale item with no product packaging. The cast on null
        /// selects the overload that takes a ProdutoEmbalagemVO.
        /// </summary>
        public static void IncluirNotaFiscalPropriaItem(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropriaElretec, VendaItemVW vendaItemPdv)
        {
            IncluirNotaFiscalPropriaItem(em, notaFiscalPropriaElretec, (ProdutoEmbalagemVO)null, vendaItemPdv);
        }
    }
}
