/*
 * Builds, signs and validates the XML of an NF-e (model 55) or NFC-e (model 65) from a stored
 * sale, and returns the result of that step. It loads the sale items and the customer, then fills
 * the identification, issuer, recipient, item, total, additional-information and payment argument
 * objects in turn. These are passed to NFeXmlHelper together with the certificate. Some item
 * fields, such as CFOP and tax codes, are corrected and saved during the build. The whole run
 * shares one entity manager transaction, which is committed only after the XML step returns and is
 * rolled back on any exception.
 */
using Dapper;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Shared.Constants;
using Dom = Veltatec.NFe.Model.InfNFe;
using InfNFeDetImposto = Veltatec.NFe.Business.BusinessArgs;

using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Business;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms;
using Veltatec.NFe.Business.Utils;
using Veltatec.NFe.Client;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace PelnoDex.PDV.Helpers
{
    public static partial class NFeHelper
    {
        /// <summary>
        /// Runs the whole build inside one transaction on a fresh entity manager. Any
        /// InvalidOperationException raised by the checks below rolls back the item corrections
        /// already saved, so a sale that fails validation leaves no partial CFOP or tax changes
        /// behind.
        /// </summary>
        private static NFeXmlResult GerarAssinarValidarNFeXml(X509Certificate2 certificado, GerarNfeBusinessArgs args)
        {
            // A null sale stops the build before any database work starts, so no transaction is
            // opened for it.
            var venda = args.Venda ?? throw new InvalidOperationException("Venda inválida ou não iniciada.");
            // The configured series is used only for the model 65 check below. The series written
            // into the document comes from args.NFe.Serie.
            var serie = AppConfig.Nfce.Serie;
            var cIdToken = AppConfig.Nfce.Token;
            var csc = AppConfig.Nfce.Csc;
            // The requested model decides most branches below. Model 55 tends to throw where model
            // 65 quietly drops the customer and carries on.
            var modelo = GetModeloDocumento(args.NFe.Modelo);

            // For model 65, the configured series must parse as a positive integer. "0", "-1" and
            // "A1" all fail here, while model 55 skips the check entirely.
            if (IsModelo65(modelo) && (!int.TryParse(serie, out var serieInt) || serieInt <= 0))
            {
                throw new InvalidOperationException($"Série '{serie}' da {modelo.Description()} inválida.");
            }

            // Created before the try block, so the catch and finally clauses can always reach it.
            // It is disposed in finally, whatever the outcome.
            var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), (DbConnectionInfo)null);
            try
            {
                // Every item.Save call and every lookup below runs in this transaction. That is
                // why the CFOP and tax corrections become permanent only when the commit after XML
                // generation succeeds.
                em.BeginTransaction();

                // Serves as the template for the expression list in the item query. The lambdas
                // name the product fields to load, covering both the regular tax set and the
                // "Contribuinte" set that is used when the recipient is an ICMS contributor.
                var nfeItem = new VendaItemVW();

                /* Itens da venda */
                var vendaItens = VendaBusiness.GetVendaItemCollection(em, venda,
                    ExpressionList.New<object>(
                        () => nfeItem,
                        () => nfeItem.Produto.IsCombustivel,
                        () => nfeItem.Produto.CodigoBeneficioFiscal,
                        () => nfeItem.Produto.MensagemNF,
                        () => nfeItem.Produto.Cfop,
                        () => nfeItem.Produto.IcmsCst,
                        () => nfeItem.Produto.IcmsAliquota,
                        () => nfeItem.Produto.IcmsReducaoBaseCalculo,
                        () => nfeItem.Produto.PisCst,
                        () => nfeItem.Produto.PisAliquota,
                        () => nfeItem.Produto.CofinsCst,
                        () => nfeItem.Produto.CofinsAliquota,
                        () => nfeItem.Produto.CstIbsCbs,
                        () => nfeItem.Produto.ClassTribIbsCbs,
                        () => nfeItem.Produto.AliquotaIbsUf,
                        () => nfeItem.Produto.AliquotaIbsMun,
                        () => nfeItem.Produto.ReducaoIbs,
                        () => nfeItem.Produto.ReducaoBaseCalculoIbs,
                        () => nfeItem.Produto.AliquotaCbs,
                        () => nfeItem.Produto.ReducaoCbs,
                        () => nfeItem.Produto.ReducaoBaseCalculoCbs,
                        () => nfeItem.Produto.CfopContribuinte,
                        () => nfeItem.Produto.IcmsCstContribuinte,
                        () => nfeItem.Produto.IcmsAliquotaContribuinte,
                        () => nfeItem.Produto.IcmsReducaoBaseCalculoContribuinte,
                        () => nfeItem.Produto.PisCstContribuinte,
                        () => nfeItem.Produto.PisAliquotaContribuinte,
                        () => nfeItem.Produto.CofinsCstContribuinte,
                        () => nfeItem.Produto.CofinsAliquotaContribuinte,
                        () => nfeItem.Produto.CstIbsCbsContribuinte,
                        () => nfeItem.Produto.ClassTribIbsCbsContribuinte,
                        () => nfeItem.Produto.AliquotaIbsUfContribuinte,
                        () => nfeItem.Produto.AliquotaIbsMunContribuinte,
                        () => nfeItem.Produto.ReducaoIbsContribuinte,
                        () => nfeItem.Produto.ReducaoBaseCalculoIbsContribuinte,
                        () => nfeItem.Produto.AliquotaCbsContribuinte,
                        () => nfeItem.Produto.ReducaoCbsContribuinte,
                        () => nfeItem.Produto.ReducaoBaseCalculoCbsContribuinte
                    )
                );

                // A counter-pickup sale changes two later steps: service items are left out of the
                // document, and the payment block is built from payment confirmations rather than
                // from the stored payment records.
                var vendaRetiradaBalcao = venda.Tipo == Domain.Enums.VendaTipoEnum.RetiradaBalcao;
                if (vendaRetiradaBalcao)
                {
                    // Filtering here also removes services from the totals, because every sum
                    // below reads this same filtered collection.
                    vendaItens = vendaItens.Where(x => !x.IsServico).ToArray();
                }

                // This also catches a counter-pickup sale made only of services, since the filter
                // above may empty the list.
                if (vendaItens.Count == 0)
                {
                    throw new InvalidOperationException($"Venda '{venda.Id}' não contém item(s).");
                }

                /* Cliente */
                var clienteIdentifcadoNaVenda = false;
                // The out flag tells a customer identified at the sale apart from the sale's
                // registered customer. The two cases are validated differently below.
                var cliente = ClienteBusiness.GetClienteIdentificadoNaVenda(em, venda, out clienteIdentifcadoNaVenda);
                if (clienteIdentifcadoNaVenda)
                {
                    // An identified customer with an invalid CPF/CNPJ is fatal for model 55. For
                    // any other model the document goes out without a recipient.
                    if (cliente != null && !ValidatorHelper.ValidarCnpjCpf(cliente.CpfCnpj))
                    {
                        if (IsModelo55(modelo))
                        {
                            // The label depends only on length: 14 characters is shown as CNPJ and
                            // anything else as CPF. For example, "1234567890" is reported as an
                            // invalid CPF.
                            throw new InvalidOperationException($"{(cliente.CpfCnpj.Length == 14 ? "CNPJ" : "CPF")} '{cliente.CpfCnpj}' inválido.");
                        }

                        cliente = null;
                    }
                }
                else
                {
                    if (cliente == null)
                    {
                        // For the registered customer, a missing record is always an error,
                        // whatever the model.
                        throw new InvalidOperationException($"Cliente '{venda.Cliente.Id}' inválido.");
                    }
                    else if (AppConfig.Ambiente.ClienteConsumidorId == cliente.Id)
                    {
                        // The default consumer customer from configuration cannot receive a model
                        // 55 document. For model 65 the recipient is simply left empty.
                        if (IsModelo55(modelo))
                        {
                            throw new InvalidOperationException("Não é possível efetuar NF-e modelo 55 para cliente consumidor.");
                        }

                        cliente = null;
                    }
                    else if (!ValidatorHelper.ValidarCnpjCpf(cliente.CpfCnpj))
                    {
                        // The same rule as for identified customers: an invalid document throws
                        // for model 55 and drops the recipient otherwise.
                        if (IsModelo55(modelo))
                        {
                            throw new InvalidOperationException($"{(cliente.CpfCnpj.Length == 14 ? "CNPJ" : "CPF")} '{cliente.CpfCnpj}' inválido.");
                        }

                        cliente = null;
                    }
                }

                // The document is re-checked because the identified-customer branch lets a
                // non-null customer through only when its CPF/CNPJ passed validation. Only
                // customers with a valid document reach the issuer and permission checks.
                if (cliente != null && ValidatorHelper.ValidarCnpjCpf(cliente.CpfCnpj))
                {
                    // For model 65, a sale to the issuer's own CNPJ is refused. The comparison is
                    // an exact string match against the configured company CNPJ.
                    if (IsModelo65(modelo) && cliente.CpfCnpj == AppConfig.Empresa.Cnpj)
                    {
                        throw new InvalidOperationException($"Não é permitido emissão de {modelo.Description()} para o próprio emissor '{FormaterUtils.FormatCnpj(AppConfig.Empresa.Cnpj)}' ({AppConfig.Empresa.Razao}).");
                    }

                    ClienteVW clienteMsgInvalida = null;
                    // The business rule receives the model as its integer value. When it refuses,
                    // the out parameter carries the customer record used in the message and may be
                    // null, hence the null-conditional accesses.
                    if (!ClienteBusiness.IsPodeEmitirDocumentoFiscal(cliente.CpfCnpj, (int)modelo, out clienteMsgInvalida))
                    {
                        throw new InvalidOperationException($"Não é permitido emissão de {modelo.Description()} para o cliente '{clienteMsgInvalida?.Id}' ({clienteMsgInvalida?.DefaultText}).");
                    }
                }

                // Model 55 gets a portrait DANFE; every other model gets the NFC-e DANFE layout.
                var destDANFE = IsModelo55(modelo) ? Dom.Identificacao.TipoImpressao.DANFE_Retrato : Dom.Identificacao.TipoImpressao.DANFE_NFCe;
                var destIndPres = Dom.Identificacao.IndicadorPresencaComprador.OperacaoPresencial;
                // Home delivery is reported only when three conditions hold at once: the model is
                // 65, the configuration enables it, and the sale has delivery control. Otherwise
                // the purchase is always marked as in-person.
                if (IsModelo65(modelo) && AppConfig.Nfce.IsGerarOperacaoEntregaDomicilio && VendaBusiness.ContemControleEntrega(em, venda))
                {
                    destIndPres = Dom.Identificacao.IndicadorPresencaComprador.EntregaDomicilio;
                }

                /* IDE */
                var ideArgs = new InfNFeIdeArgs();
                // Most identification fields come from configuration. Number, series, model,
                // emission type and timestamp come from the caller's NFe record and args.
                ideArgs.Uf = GetUf();
                ideArgs.Cnpj = AppConfig.Empresa.Cnpj;
                // The operation nature is a fixed text for every document built here.
                ideArgs.NaturezaOperacao = "VENDA DE MERCADORIA ADQUIRIDA OU RECEBIDA";
                ideArgs.Modelo = args.NFe.Modelo;
                ideArgs.Serie = args.NFe.Serie;
                ideArgs.NumeroNF = args.NFe.NumeroNf;
                ideArgs.DataHoraEmissao = args.DataHoraEmissao;
                ideArgs.Municipio = Convert.ToString(AppConfig.Empresa.MunicipioId);
                ideArgs.TipoEmissao = args.NFe.TipoEmissao;
                ideArgs.TipoImpressaoDanfe = destDANFE.GetValueAsString();
                // The final-consumer flag and the internal-destination indicator are set
                // unconditionally, whatever the customer is.
                ideArgs.IndicaOperacaoConsumidorFinal = Dom.Identificacao.IndicaConsumidorFinal.SimConsumidorFinal.GetValueAsString();
                ideArgs.IndicaPresencaComprador = destIndPres.GetValueAsString();
                ideArgs.IndicadorLocalDestinatario = Dom.Identificacao.IdentificadorDestinoOperacao.OperacaoInterna.GetValueAsString();

                /* Emitente */
                var emitArgs = new InfNFeEmitArgs();
                emitArgs.CnpjCpf = AppConfig.Empresa.Cnpj;
                emitArgs.Nome = AppConfig.Empresa.Razao;
                emitArgs.Fantasia = AppConfig.Empresa.Fantasia;
                emitArgs.Endereco.Logradouro = AppConfig.Empresa.Endereco;
                emitArgs.Endereco.Numero = AppConfig.Empresa.Numero;
                emitArgs.Endereco.Bairro = AppConfig.Empresa.Bairro;
                emitArgs.Endereco.Complemento = AppConfig.Empresa.Complemento;
                emitArgs.Endereco.Municipio = Convert.ToString(AppConfig.Empresa.MunicipioId);
                emitArgs.Endereco.MunicipioNome = AppConfig.Empresa.MunicipioNome;
                emitArgs.Endereco.Uf = AppConfig.Empresa.Uf;
                emitArgs.Endereco.Cep = AppConfig.Empresa.Cep;
                emitArgs.Endereco.Fone = AppConfig.Empresa.Fone;
                emitArgs.Ie = AppConfig.Empresa.Ie;
                // The CRT number is stored as text here. It is parsed back into the enum further
                // down to decide the Simples Nacional rules.
                emitArgs.Crt = Convert.ToString(AppConfig.Empresa.Crt);

                /* Destinatario */
                var destArgs = new InfNFeDestArgs();
                // When the customer was dropped above, destArgs keeps its defaults and the
                // document carries no identified recipient.
                if (cliente != null)
                {
                    // Starts every recipient as a non-contributor. Only the model 55 CNPJ branch
                    // below can upgrade it to Contribuinte or ContribuinteIsento.
                    destArgs.IndIeDestinatario = Dom.Destinatario.IndicadorIeDestinatario.NaoContribuinte;
                    destArgs.CpfCnpj = cliente.CpfCnpj;
                    destArgs.Nome = cliente.NomeRazao;
                    // Each customer field goes through FormatString before being uppercased or
                    // copied, so the chained calls below work on its output.
                    destArgs.Email = cliente.Email.FormatString();
                    // The address block is filled only when a street is present. A customer with a
                    // blank street but other address data gets no address at all.
                    if (!string.IsNullOrEmpty(cliente.Endereco))
                    {
                        destArgs.Endereco.Logradouro = cliente.Endereco.FormatString().ToUpper();
                        destArgs.Endereco.Numero = cliente.Numero.FormatString();
                        destArgs.Endereco.Complemento = cliente.Complemento.FormatString().ToUpper();
                        destArgs.Endereco.Bairro = cliente.Bairro.FormatString().Trim().ToUpper();
                        destArgs.Endereco.Municipio = cliente.MunicipioId.FormatString();
                        destArgs.Endereco.MunicipioNome = cliente.Municipio.FormatString().ToUpper();
                        destArgs.Endereco.Uf = cliente.Uf.FormatString().ToUpper();
                        destArgs.Endereco.Cep = cliente.Cep.FormatString();
                        // The country code and name are fixed as a pair for every recipient
                        // address.
                        destArgs.Endereco.Pais = "1058";
                        destArgs.Endereco.PaisNome = "BRASIL";
                        destArgs.Endereco.Fone = cliente.Fone.FormatString();
                    }

                    // State registration and the contributor indicator are set only for model 55.
                    // Model 65 recipients never carry an IE from this method.
                    if (IsModelo55(modelo) && !string.IsNullOrEmpty(cliente.CpfCnpj))
                    {
                        if (cliente.CpfCnpj.Length == 11) // CPF
                        {
                            // For a CPF, a producer IE is sent with non-digits stripped, and the
                            // indicator stays NaoContribuinte. For example, "12.345-6" becomes
                            // "123456".
                            var ieProdutor = cliente.IeProdutor.FormatString().OnlyNumericChars();
                            if (!string.IsNullOrEmpty(ieProdutor))
                            {
                                destArgs.Ie = ieProdutor;
                            }
                        }
                        else if (cliente.CpfCnpj.Length == 14) // CNPJ
                        {
                            var rgIe = cliente.RgIe.FormatString();
                            // The text "ISENTO" in any letter case, or exactly "0", marks the CNPJ
                            // customer as exempt. No IE number is sent in that case.
                            if (rgIe.Equals("ISENTO", StringComparison.OrdinalIgnoreCase) || rgIe == "0")
                            {
                                destArgs.IndIeDestinatario = Dom.Destinatario.IndicadorIeDestinatario.ContribuinteIsento;
                            }
                            else
                            {
                                // Any other value is reduced to digits. If nothing is left, the
                                // indicator stays NaoContribuinte and no IE is set; this matters
                                // because the item loop keys the contributor tax set off this
                                // indicator.
                                rgIe = rgIe.OnlyNumericChars();
                                if (!string.IsNullOrEmpty(rgIe))
                                {
                                    destArgs.Ie = rgIe;
                                    destArgs.IndIeDestinatario = Dom.Destinatario.IndicadorIeDestinatario.Contribuinte;
                                }
                            }
                        }
                    }
                }

                /* Itens */
                var regime = EnumUtils.GetEnumByValue<Dom.Emitente.CRT>(AppConfig.Empresa.Crt);
                // Both the Simples Nacional and the MEI regime count as simples here. This flag
                // rejects three-digit CSTs when false and switches off IBS/CBS blocks when true.
                var simplesNacional = regime == Dom.Emitente.CRT.SimplesNacional || regime == Dom.Emitente.CRT.MicroempreendedorIndividual;

                // These collect item blocks and running totals across the loop. The three
                // accumulated values feed the additional-information messages near the end.
                var vendaItensDetArgs = new List<InfNFeDetArgs>();
                var vendaTributosIcmsValor = 0m;
                var vendaTributosIssValor = 0m;
                var vendaTributosValor = 0m;
                // The same formatted sale id is written as the order reference on every item.
                var pedido = FormaterUtils.FormatDoubleOrLong(venda.Id);
                // Item numbers start at 1 and follow the order of the filtered collection, so
                // removed service items leave no gaps.
                var itemSequencia = 0;
                // Declared outside the loop only as the out target of the monophasic check. That
                // call assigns it fresh for every fuel item that reaches it.
                decimal? adRemICMSRet = null;
                foreach (var item in vendaItens)
                {
                    // Incremented before any check, so an exception message raised later in the
                    // iteration matches the item's position.
                    itemSequencia++;
                    if (item.Produto == null)
                    {
                        throw new InvalidOperationException($"Produto {item.ProdutoId} inválido.");
                    }

                    /* Corrige CFOPs de combustíveis saídas para consumidor ou usuario final de outra unidade da federação */
                    string cfopCombustivelAterado = null;
                    // When the customer is outside the issuer's state, fuel items are switched to
                    // a single out-of-state fuel CFOP. The saved item then carries that CFOP into
                    // the document and into later checks.
                    if (IsForaDaUf(cliente))
                    {
                        // An item counts as fuel either by its product flag or by its current CFOP
                        // already being a fuel CFOP.
                        var isItemCombustivel = item.Produto.IsCombustivel || CombustivelUtils.IsCfopDeCombustivel(item.Cfop);
                        if (isItemCombustivel)
                        {
                            cfopCombustivelAterado = CombustivelUtils.GetCfopDeCombustivelComsumidorOuUsuarioFinalOutraUf();
                            // Saves only when the CFOP actually changes, so re-running the build
                            // on an already corrected item writes nothing.
                            if (cfopCombustivelAterado != item.Cfop)
                            {
                                item.Cfop = cfopCombustivelAterado;
                                item.Save(em);
                            }
                        }
                    }

                    /* Corrige alíquota, cst dos tributos informado pela aplicação conforme destinatário contribuinte */
                    var usaCstAliqEspecificoDestinatarioContribuinte = IsModelo55(modelo) && destArgs.IndIeDestinatario == Dom.Destinatario.IndicadorIeDestinatario.Contribuinte;
                    // Applies only to model 55 with a recipient whose indicator was set to
                    // Contribuinte above, so the recipient block must be built before this loop.
                    if (usaCstAliqEspecificoDestinatarioContribuinte)
                    {
                        var produtoContribuinte = item.Produto;
                        // A fuel CFOP set in this same iteration takes precedence; the contributor
                        // CFOP replaces the item CFOP only when no fuel correction happened.
                        if (string.IsNullOrEmpty(cfopCombustivelAterado) && produtoContribuinte.CfopContribuinte != item.Cfop)
                        {
                            item.Cfop = produtoContribuinte.CfopContribuinte;
                            item.Save(em);
                        }

                        // The else-if chain only detects whether any of the seven CST or rate
                        // fields differs. When one does, all seven are copied together, so the
                        // item never mixes regular and contributor values.
                        var corrigeImposto = false;

                        if (produtoContribuinte.IcmsCstContribuinte != item.IcmsCst)
                            corrigeImposto = true;
                        else if (produtoContribuinte.IcmsAliquotaContribuinte != item.IcmsAliquota)
                            corrigeImposto = true;
                        else if (produtoContribuinte.IcmsReducaoBaseCalculoContribuinte != item.IcmsReducaoBaseCalculo)
                            corrigeImposto = true;
                        else if (produtoContribuinte.PisCstContribuinte != item.PisCst)
                            corrigeImposto = true;
                        else if (produtoContribuinte.PisAliquotaContribuinte != item.PisAliquota)
                            corrigeImposto = true;
                        else if (produtoContribuinte.CofinsCstContribuinte != item.CofinsCst)
                            corrigeImposto = true;
                        else if (produtoContribuinte.CofinsAliquotaContribuinte != item.CofinsAliquota)
                            corrigeImposto = true;

                        if (corrigeImposto)
                        {
                            item.IcmsCst = item.Produto.IcmsCstContribuinte;
                            item.IcmsAliquota = item.Produto.IcmsAliquotaContribuinte;
                            item.IcmsReducaoBaseCalculo = item.Produto.IcmsReducaoBaseCalculoContribuinte;
                            item.PisCst = item.Produto.PisCstContribuinte;
                            item.PisAliquota = item.Produto.PisAliquotaContribuinte;
                            item.CofinsCst = item.Produto.CofinsCstContribuinte;
                            item.CofinsAliquota = item.Produto.CofinsAliquotaContribuinte;
                            // This save passes an exceptions callback with an empty body, unlike
                            // the CFOP saves above.
                            item.Save(em, exceptions: a => { });
                        }
                    }

                    /* Produto */
                    var productId = (double)item.ProdutoId;
                    // A product id specific to the fiscal document overrides the item's own
                    // product id. Either way the id is converted to double and then to string.
                    if (item.ProdutoNotaFiscalId != null)
                    {
                        productId = (double)item.ProdutoNotaFiscalId;
                    }

                    var vendaItemDetArgs = new InfNFeDetArgs();
                    // FormatInteger turns the running sequence into the item number, so the first
                    // item is numbered from 1.
                    vendaItemDetArgs.NumeroItem = FormaterUtils.FormatInteger(itemSequencia);
                    vendaItemDetArgs.Produto.Produto = Convert.ToString(productId);
                    vendaItemDetArgs.Produto.Ean = item.Ean;
                    vendaItemDetArgs.Produto.Descricao = item.Descricao;
                    vendaItemDetArgs.Produto.Ncm = item.Ncm;
                    vendaItemDetArgs.Produto.Cest = item.Cest;
                    vendaItemDetArgs.Produto.Cfop = item.Cfop;
                    vendaItemDetArgs.Produto.UnidadeComercial = item.Unidade;
                    vendaItemDetArgs.Produto.QuantidadeComercial = item.Quantidade;
                    // The unit value and gross product value use the NF-specific item properties
                    // rather than the sale price fields.
                    vendaItemDetArgs.Produto.ValorUnitarioComercial = item.ValorUnitarioComercialNF;
                    vendaItemDetArgs.Produto.ValorProduto = item.ValorBrutoProdutoNF;
                    // Discount and freight are rounded to two decimals per item here. The totals
                    // below sum the item values without this rounding.
                    vendaItemDetArgs.Produto.ValorDesconto = item.DescontoValorTotal.Round(2);
                    // Other expenses are always zero. Item surcharges reach the totals through
                    // vProd instead.
                    vendaItemDetArgs.Produto.ValorOutrasDespesas = 0;
                    vendaItemDetArgs.Produto.ValorFrete = item.FreteValor.Round(2);

                    /* Code e unidade trabalhada na nota eletrônica */
                    string itemEanTributavel, itemUnidadeTributavel;
                    decimal itemQuantidadeTributavel, itemValorUnitarioTributavel;
                    // A tributable EAN on the item switches all four tributable fields to the
                    // item's tributable set. Without it they mirror the commercial EAN, unit,
                    // quantity and unit value.
                    if (!string.IsNullOrEmpty(item.EanTributavel))
                    {
                        itemEanTributavel = item.EanTributavel;
                        itemUnidadeTributavel = item.UnidadeTributavel;
                        // Only this quantity goes through ConvertibleUtils.ToDecimal; the
                        // commercial quantity in the other branch is used as-is.
                        itemQuantidadeTributavel = ConvertibleUtils.ToDecimal(item.QuantidadeTributavel);
                        itemValorUnitarioTributavel = item.ValorUnitarioTributavelNF;
                    }
                    else
                    {
                        itemEanTributavel = item.Ean;
                        itemUnidadeTributavel = item.Unidade;
                        itemQuantidadeTributavel = item.Quantidade;
                        itemValorUnitarioTributavel = item.ValorUnitarioComercialNF;
                    }

                    vendaItemDetArgs.Produto.EanTributavel = itemEanTributavel;
                    vendaItemDetArgs.Produto.UnidadeTributavel = itemUnidadeTributavel.FormatString();
                    vendaItemDetArgs.Produto.QuantidadeTributavel = itemQuantidadeTributavel;
                    vendaItemDetArgs.Produto.ValorUnitarioTributavel = itemValorUnitarioTributavel;
                    // Every item is flagged to count towards the document total.
                    vendaItemDetArgs.Produto.IndicaTotal = "1";
                    vendaItemDetArgs.Produto.Pedido = pedido;
                    vendaItemDetArgs.Produto.NumeroItemPedido = item.Id;
                    vendaItemDetArgs.Produto.cProdANP = item.ProdutoANP;
                    vendaItemDetArgs.Produto.descANP = item.DescProdutoANP;
                    // The product is already known to be non-null at this point because of the
                    // check at the top of the loop.
                    vendaItemDetArgs.Produto.cBenef = item.Produto?.CodigoBeneficioFiscal;
                    // An ANP product code triggers a lookup of the fuelling record linked to this
                    // sale item, matched by both the sale id and the item id. The pump nozzle id
                    // and the closing meter reading are copied when it exists.
                    if (!string.IsNullOrEmpty(item.ProdutoANP))
                    {
                        var vendaItemAbastecimento = new VendaItemAbastecimentoVO();
                        // The query loads only the nozzle id and the meter reading; other fields
                        // of the returned record are not requested.
                        vendaItemAbastecimento = EntityUtils.GetEntityByCriteria<VendaItemAbastecimentoVO>(em, vendaItemAbastecimento,
                            ExpressionList.New<object>(
                                () => vendaItemAbastecimento.Abastecimento.Bico.Id,
                                () => vendaItemAbastecimento.Abastecimento.Encerrante
                            ),
                            DetachedCriteria.New(
                                () => vendaItemAbastecimento.VendaItem.Venda.Id == item.Venda.Id,
                                () => vendaItemAbastecimento.VendaItem.Id == item.Id
                            )
                        );
                        // Without a linked fuelling record, both meter fields stay unset and the
                        // item is still emitted.
                        if (vendaItemAbastecimento != null)
                        {
                            vendaItemDetArgs.Produto.EncerranteNumBico = (int)vendaItemAbastecimento.Abastecimento.Bico.Id;
                            vendaItemDetArgs.Produto.EncerranteValorEncFinal = vendaItemAbastecimento.Abastecimento.Encerrante;
                        }
                    }

                    // The NCM checks run after the fuel CFOP and contributor corrections, so a
                    // failure here still rolls those saves back through the catch block.
                    if (string.IsNullOrEmpty(item.Ncm))
                    {
                        throw new InvalidOperationException($"NCM não informado (Produto: {item.ProdutoId}).");
                    }

                    // Only the length is checked. "2203000" (7 characters) throws, while any
                    // 8-character value passes.
                    if (item.Ncm.Length != 8)
                    {
                        throw new InvalidOperationException($"NCM '{item.Ncm}' inválido (Produto: {item.ProdutoId}).");
                    }

                    // For example, with a normal regime a CSOSN such as "102" is rejected. The
                    // null-conditional lets a null CST fall through to the next, more specific
                    // message.
                    if (!simplesNacional && item.IcmsCst?.Length == 3)
                    {
                        throw new InvalidOperationException($"CST ICMS '{item.IcmsCst}' inválida para o regime {regime.Description()} (Produto: {item.ProdutoId}).");
                    }

                    if (string.IsNullOrEmpty(item.IcmsCst))
                    {
                        throw new InvalidOperationException($"CST ICMS não informada (Produto: {item.ProdutoId}).");
                    }

                    if (string.IsNullOrEmpty(item.PisCst))
                    {
                        throw new InvalidOperationException($"CST PIS não informada (Produto: {item.ProdutoId}).");
                    }

                    if (string.IsNullOrEmpty(item.CofinsCst))
                    {
                        throw new InvalidOperationException($"CST COFINS não informada (Produto: {item.ProdutoId})");
                    }

                    /* Caso csosn 41,60 adiciona bloco de repasse */
                    if ((item.IcmsCst == "41" || item.IcmsCst == "60") && IsModelo55(modelo))
                    {
                        // CST 41 or 60 on model 55 produces only the repasse block. The regular
                        // ICMS block in the else branch is skipped for these items.
                        vendaItemDetArgs.Impostos.AddIcmsRepasse(item.Origem, item.IcmsCst);
                    }

                    /* Caso csosn 101 soma valor para adicionar bloco de crédito */
                    else
                    {
                        // CSOSN 101 is refused for model 65. On other models a positive credit
                        // value is added to the total that feeds the ICMS credit message.
                        if (item.IcmsCst == "101")
                        {
                            if (IsModelo65(modelo))
                            {
                                throw new InvalidOperationException($"Item com CSOSN '{item.IcmsCst}' indevido (Produto: {item.ProdutoId}).");
                            }

                            if (item.IcmsCreditoValor > 0)
                                vendaTributosIssValor += item.IcmsCreditoValor;
                        }

                        // The ICMS block copies the item's stored values unchanged; no tax is
                        // recalculated here.
                        var icmsArgs = new InfNFeDetImposto.IcmsArgs
                        {
                            orig = item.Origem,
                            cst = item.IcmsCst,
                            vBC = item.IcmsValorBaseCalculo,
                            pRedBC = item.IcmsReducaoBaseCalculo,
                            pICMS = item.IcmsAliquota,
                            vICMS = item.IcmsValor,
                            pCredSN = item.IcmsCreditoPercentual,
                            vCredICMSSN = item.IcmsCreditoValor
                        };

                        // For a monophasic fuel CST, the per-unit rate is taken from the product
                        // args when the check succeeds. The taxed quantity is always the item
                        // quantity.
                        if (CombustivelUtils.IsCstCombustivelSujeitoTributacaoMonofasica(item.IcmsCst))
                        {
                            if (CombustivelUtils.IsCombustivelSujeitoTributacaoMonofasica(vendaItemDetArgs.Produto, out adRemICMSRet))
                            {
                                icmsArgs.adRemICMSRet = adRemICMSRet;
                            }

                            // Example: 40 litres at a rate of 1.22 gives vICMSMonoRet 48.80.
                            icmsArgs.qBCMonoRet = item.Quantidade;
                            // The retained ICMS is set only when the rate has a value.
                            if (icmsArgs.adRemICMSRet.HasValue)
                                icmsArgs.vICMSMonoRet = icmsArgs.qBCMonoRet.Value * icmsArgs.adRemICMSRet.Value;
                        }

                        // Reached for every item that did not take the model 55 repasse path
                        // above.
                        vendaItemDetArgs.Impostos.AddIcms(icmsArgs);
                    }

                    /* PIS e COFINS */
                    vendaItemDetArgs.Impostos.AddPis(item.PisCst, item.PisValorBaseCalculo, item.PisAliquota, item.PisValor);
                    // PIS and COFINS blocks are added for every item, with the item's stored base,
                    // rate and value.
                    vendaItemDetArgs.Impostos.AddCofins(item.CofinsCst, item.CofinsValorBaseCalculo, item.CofinsAliquota, item.CofinsValor);

                    /* IBS e CBS */
                    var temIbsCbs = !simplesNacional && !string.IsNullOrEmpty(item.Produto.ClassTribIbsCbs);
                    // IBS/CBS is sent only outside the Simples regimes and only when the product
                    // has a regular classification code. The contributor classification is not
                    // considered in this check.
                    if (temIbsCbs)
                    {
                        var produto = item.Produto;
                        // Each field switches to its contributor variant under the same condition
                        // used for the ICMS/PIS/COFINS correction above.
                        var cst = usaCstAliqEspecificoDestinatarioContribuinte ? produto.CstIbsCbsContribuinte : produto.CstIbsCbs;
                        var cClassTrib = usaCstAliqEspecificoDestinatarioContribuinte ? produto.ClassTribIbsCbsContribuinte : produto.ClassTribIbsCbs;
                        var pIBSUF = usaCstAliqEspecificoDestinatarioContribuinte ? produto.AliquotaIbsUfContribuinte : produto.AliquotaIbsUf;
                        var pIBSMun = usaCstAliqEspecificoDestinatarioContribuinte ? produto.AliquotaIbsMunContribuinte : produto.AliquotaIbsMun;
                        var pRedAliqIBS = usaCstAliqEspecificoDestinatarioContribuinte ? produto.ReducaoIbsContribuinte : produto.ReducaoIbs;
                        var pCBS = usaCstAliqEspecificoDestinatarioContribuinte ? produto.AliquotaCbsContribuinte : produto.AliquotaCbs;
                        var pRedAliqCBS = usaCstAliqEspecificoDestinatarioContribuinte ? produto.ReducaoCbsContribuinte : produto.ReducaoCbs;
                        // The base is price plus surcharge minus discount. Example: 50.00 + 2.00 −
                        // 4.00 = 48.00; freight is not included.
                        var vBC = item.PrecoTotal + item.AcrescimoValorTotal - item.DescontoValorTotal;
                        var ibsCbsArgs = new InfNFeDetImposto.IbsCbsArgs
                        {
                            cst = cst,
                            cClassTrib = cClassTrib,
                            vBC = vBC,
                            pIBSUF = pIBSUF,
                            pIBSMun = pIBSMun,
                            pRedAliqIBS = pRedAliqIBS,
                            pCBS = pCBS,
                            pRedAliqCBS = pRedAliqCBS
                        };

                        // Totals for these blocks are rebuilt from the item list later, not
                        // accumulated in this loop.
                        vendaItemDetArgs.Impostos.AddIbsCbs(ibsCbsArgs);
                    }

                    /* Calculo de impostos */
                    vendaTributosValor += item.ImpostoAproximadoFederalValor;
                    // Federal and state approximate taxes are kept apart for the consumer tax
                    // message. The combined approximate value goes on the item itself.
                    vendaTributosIcmsValor += item.ImpostoAproximadoEstadualValor;
                    vendaItemDetArgs.ValorTotalTributos = item.ImpostoAproximadoValor;

                    /* Observações do item */
                    var infAdic = new StringBuilder();
                    // Item remarks are joined with " | " and every piece ends with that separator,
                    // so the last one is trimmed below.
                    if (!string.IsNullOrEmpty(item.Produto?.MensagemNF))
                    {
                        infAdic.AppendFormat("{0} | ", item.Produto.MensagemNF);
                    }

                    // For gourmet service, each add-on becomes "quantity description (currency
                    // value)". A missing description falls back to "Adicional".
                    if (VendaBusiness.IsAtendimentoGourmet(venda))
                    {
                        var vendaItenAdiconais = VendaBusiness.GetVendaItemAdicionais(em, item);
                        foreach (var vendaItenAdicional in vendaItenAdiconais)
                        {
                            infAdic.AppendFormat("{0} {1} ({2}) | ", vendaItenAdicional.Quantidade, (vendaItenAdicional.ProdutoAdicionalDescricao ?? "Adicional").Trim(), FormaterUtils.FormatCurrency(vendaItenAdicional.ValorTotal));
                        }
                    }

                    if (infAdic.Length > 0)
                    {
                        // Removes the final three-character separator. For example, "Msg | 2 Bacon
                        // (R$ 3,00) | " becomes "Msg | 2 Bacon (R$ 3,00)".
                        infAdic.Remove(infAdic.Length - 3, 3);
                        vendaItemDetArgs.InformacaoAdicional = infAdic.ToString();
                    }

                    // Item blocks are added in loop order, matching their numbering.
                    vendaItensDetArgs.Add(vendaItemDetArgs);
                }

                /* Totais */
                var vendaTotalProdutosValor = vendaItens.Sum(x => x.PrecoTotal + x.AcrescimoValorTotal);
                // Totals are summed from the filtered item list, so removed services are excluded
                // here as well.
                var vendaTributosFreteValor = vendaItens.Sum(x => x.FreteValor);
                var vendaTotalDescontoVenda = vendaItens.Sum(x => x.DescontoValorTotal);
                // For example, products 100.00 + freight 10.00 − discount 5.00 gives a document
                // total of 105.00. This value is later compared with the payments.
                var vendaTotalVenda = vendaTotalProdutosValor + vendaTributosFreteValor - vendaTotalDescontoVenda;
                var vendaBcIcmsValor = vendaItens.Sum(x => x.IcmsValorBaseCalculo);
                var vendaIcmsValor = vendaItens.Sum(x => x.IcmsValor);
                var vendaPisValor = vendaItens.Sum(x => x.PisValor);
                var vendaCofinsValor = vendaItens.Sum(x => x.CofinsValor);
                // Approximate taxes and monophasic totals come from the item argument objects
                // built in the loop, not from the stored items.
                var vendaTotalTributos = vendaItensDetArgs.Sum(x => x.ValorTotalTributos);
                var totalqBCMonoRet = vendaItensDetArgs.Sum(x => x.qBCMonoRet);
                var totalvICMSMonoRet = vendaItensDetArgs.Sum(x => x.vICMSMonoRet);
                // FCP, FCP-ST, retained FCP-ST and returned IPI are always zero in this total.
                var totalArgs = new Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms.InfNFeTotalIcmsArgs
                {
                    vBC = vendaBcIcmsValor,
                    vICMS = vendaIcmsValor,
                    vPIS = vendaPisValor,
                    vCOFINS = vendaCofinsValor,
                    vProd = vendaTotalProdutosValor,
                    vFrete = vendaTributosFreteValor,
                    vDesc = vendaTotalDescontoVenda,
                    vNF = vendaTotalVenda,
                    vFCP = 0,
                    vFCPST = 0,
                    vFCPSTRet = 0,
                    vIPIDevol = 0,
                    qBCMonoRet = totalqBCMonoRet,
                    vICMSMonoRet = totalvICMSMonoRet
                };

                var totalInfNFeArgs = new InfNFeTotalArgs();
                // vTotTrib is set after assignment because it is a member of the same ICMS totals
                // object.
                totalInfNFeArgs.Icms = totalArgs;
                totalInfNFeArgs.Icms.vTotTrib = vendaTotalTributos;
                // IBS/CBS totals come from an extension on the item argument list, so they reflect
                // only items that received an IBS/CBS block.
                totalInfNFeArgs.IbsCbs = vendaItensDetArgs.CreateTotalIbsCbsArgsFromDetArgsList();

                /* Adicionais */
                var infAdicArgs = new InfNFeInfAdicArgs();

                // The standard fiscal message is included only for model 55. For other models an
                // empty string is passed to Add.
                var destaque = string.Empty;
                if (IsModelo55(modelo))
                {
                    destaque = AppConfig.DocumentoFiscal.MensagemPadrao;
                }

                var infFisco = AppConfig.DocumentoFiscal.MensagemProcon;
                var infCus = AppConfig.DocumentoFiscal.MensagemPromocional;
                // The vehicle identification text is fetched with the flag true; its contents come
                // from the sale business layer.
                var identificacaoVeiculoObs = VendaBusiness.GetIdentificacaoVeiculoObs(em, venda, true);
                var operador = venda.Operador.Nome;
                // The operator name is loaded from the database only when the sale record does not
                // already carry it.
                if (string.IsNullOrEmpty(operador))
                {
                    var operadorVO = new OperadorVO();
                    operador = VendedorBusiness.GetOperadorById(em, venda.Operador.Id, ExpressionList.New<object>(() => operadorVO.Nome)).DefaultText;
                }

                string vendedor = null;
                // A seller is named only when it differs from the seller linked to the operator,
                // so the same person is not listed twice.
                if (venda.Vendedor != null && venda.Vendedor.Id != venda.Operador.Vendedor.Id)
                {
                    var vendedorVO = new VendedorVO();
                    vendedor = VendedorBusiness.GetVendedorById(em, venda.Vendedor.Id, ExpressionList.New<object>(() => vendedorVO.Descricao)).DefaultText;
                }

                // The entries are handed to the builder in this call order. Values that may be
                // null, such as the customer note, are passed through as they are.
                infAdicArgs.InformacoesComplemetares.AddMd5(venda.Md5ArquivoListaAutenticados);
                infAdicArgs.InformacoesComplemetares.AddDav(venda.DavId);
                infAdicArgs.InformacoesComplemetares.AddPreVenda(venda.PreVendaId);
                infAdicArgs.InformacoesComplemetares.AddVendaPdv(venda.Id);
                infAdicArgs.InformacoesComplemetares.AddPedidoZeDelivery(venda.DeliveryPedidoId);
                infAdicArgs.InformacoesComplemetares.Add(identificacaoVeiculoObs);
                infAdicArgs.InformacoesComplemetares.Add(venda.InformacoesComplementares);
                infAdicArgs.InformacoesComplemetares.Add(infFisco);
                infAdicArgs.InformacoesComplemetares.Add(destaque);
                infAdicArgs.InformacoesComplemetares.Add(venda.PreVendaObservacoes);
                infAdicArgs.InformacoesComplemetares.Add(cliente?.ObservacaoNF);
                infAdicArgs.InformacoesComplemetares.AddOperador(operador);
                infAdicArgs.InformacoesComplemetares.AddVendedor(vendedor);
                infAdicArgs.InformacoesComplemetares.AddComprador(venda.Comprador);
                // The terminal is identified by the local machine's host name, as returned by
                // Dns.GetHostName.
                infAdicArgs.InformacoesComplemetares.AddTerminal(Dns.GetHostName());
                infAdicArgs.InformacoesComplemetares.Add(infCus);
                infAdicArgs.InformacoesComplemetares.AddChamadaSenhaAtendimento(venda.ChamadaSenhaAtendimento);
                infAdicArgs.InformacoesComplemetares.AddTributosAproximados(vendaTributosValor, vendaTributosIcmsValor);
                // The second argument is the sum of the CSOSN 101 credit values accumulated in the
                // item loop.
                infAdicArgs.InformacoesComplemetares.AddPermiteAproveitamentoCreditoIcms(AppConfig.Venda.AproveitamentoIcmsStPercentual, vendaTributosIssValor);

                /* Pagamentos */
                var vendaPagamentoVO = new VendaPagamentoVO();
                // Payment records are loaded for both sale types, but for counter pickup they are
                // used only by the block below it and skipped by the checks that follow.
                var vendaPagamentoVO_Collection = VendaBusiness.GetVendaPagamentoCollection(em, venda, ExpressionList.New<object>(
                    () => vendaPagamentoVO.Id,
                    () => vendaPagamentoVO.Venda.Id,
                    () => vendaPagamentoVO.Sequencia,
                    () => vendaPagamentoVO.FormaPagamento.Id,
                    () => vendaPagamentoVO.FormaPagamento.Descricao,
                    () => vendaPagamentoVO.FormaPagamento.MeioPagamento,
                    () => vendaPagamentoVO.FormaPagamento.DiasEntreParcelas,
                    () => vendaPagamentoVO.FormaPagamento.Mensal,
                    () => vendaPagamentoVO.FormaPagamento.IsCartaoCredito,
                    () => vendaPagamentoVO.FormaPagamento.IsCartaoDebito,
                    () => vendaPagamentoVO.Valor,
                    () => vendaPagamentoVO.ValorIntegral,
                    () => vendaPagamentoVO.IsPix,
                    () => vendaPagamentoVO.EndToEndIdPix
                ));

                var nfePagamentos = new Dom.Pagamento.pag();
                // A counter-pickup sale gets exactly one payment entry for the full document
                // total. Its type is taken from whichever confirmation is found first: Pix, then
                // credit card, then debit card, otherwise cash.
                if (vendaRetiradaBalcao)
                {
                    var nfePag_vPag = vendaTotalVenda;
                    var nfePag_tPag = Dom.Pagamento.FormaPagamento.Dinheiro;
                    string nfePag_cAut = null;
                    string nfePag_CNPJ = null;
                    var nfePag_Integrado = false;
                    // A confirmed Pix with an authorization code counts as instant payment;
                    // without one it is recorded as static Pix.
                    if (venda.IsPixConfirmado(out nfePag_cAut))
                    {
                        if (!string.IsNullOrEmpty(nfePag_cAut))
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.PagamentoInstantaneoPix;
                        }
                        else
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.PixEstatico;
                        }
                    }
                    else if (venda.IsCartaoCreditoConfirmado(out nfePag_cAut, out nfePag_CNPJ, out nfePag_Integrado, ref em))
                    {
                        nfePag_tPag = Dom.Pagamento.FormaPagamento.CartaoCredito;
                    }
                    else if (venda.IsCartaoDebitoConfirmado(out nfePag_cAut, out nfePag_CNPJ, out nfePag_Integrado, ref em))
                    {
                        nfePag_tPag = Dom.Pagamento.FormaPagamento.CartaoDebito;
                    }

                    var detPag = new Dom.Pagamento.detPag
                    {
                        tPag = nfePag_tPag,
                        vPag = nfePag_vPag
                    };

                    if (detPag.tPag.In(Dom.Pagamento.FormaPagamento.CartaoCredito, Dom.Pagamento.FormaPagamento.CartaoDebito))
                    {
                        string nfePag_card_tBand = null;
                        var nfePag_card_tpIntegra = Dom.Pagamento.TipoIntegracaoPagamento.NaoIntegrado;
                        // The card is marked integrated only when the confirmation says so and an
                        // authorization code is present.
                        if (nfePag_Integrado && !string.IsNullOrEmpty(nfePag_cAut))
                            nfePag_card_tpIntegra = Dom.Pagamento.TipoIntegracaoPagamento.Integrado;

                        // For an integrated card, a missing or invalid acquirer CNPJ is replaced
                        // by the issuer's CNPJ.
                        if (nfePag_Integrado && !CnpjValidator.IsValid(nfePag_CNPJ))
                            nfePag_CNPJ = AppConfig.Empresa.Cnpj;

                        // The card brand is always left null in this block.
                        detPag.card = new Dom.Pagamento.card
                        {
                            tBand = nfePag_card_tBand,
                            tpIntegra = nfePag_card_tpIntegra,
                            cAut = nfePag_cAut,
                            CNPJ = nfePag_CNPJ
                        };
                    }
                    else if (detPag.tPag == Dom.Pagamento.FormaPagamento.PagamentoInstantaneoPix)
                    {
                        // Instant Pix reuses the card group to carry the authorization code,
                        // marked as not integrated.
                        detPag.card = new Dom.Pagamento.card
                        {
                            tpIntegra = Dom.Pagamento.TipoIntegracaoPagamento.NaoIntegrado,
                            cAut = nfePag_cAut
                        };
                    }

                    nfePagamentos.detPag.Add(detPag);
                }
                else
                {
                    // Each stored payment becomes its own entry. Model 55 uses Valor, while other
                    // models use ValorIntegral, which the change calculation below also relies on.
                    foreach (var vendaPagamento in vendaPagamentoVO_Collection)
                    {
                        var formaPagamento = vendaPagamento.FormaPagamento;
                        var meioPagamento = vendaPagamento.FormaPagamento.MeioPagamento;
                        var nfePag_vPag = IsModelo55(modelo) ? vendaPagamento.Valor : vendaPagamento.ValorIntegral;
                        // CreditoLoja is the fallback for a payment method that matches no branch.
                        // The order of the chain decides the type when several flags are set, with
                        // cash checked first.
                        var nfePag_tPag = Dom.Pagamento.FormaPagamento.CreditoLoja;
                        // A card payment counts either by the card flag or by the TEF flag, but it
                        // still needs the credit or debit flag on the payment form to be typed as
                        // a card.
                        var isCartao = meioPagamento.Cartao || meioPagamento.TEF;
                        if (meioPagamento.Dinheiro)
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.Dinheiro;
                        }
                        else if (meioPagamento.Cheque)
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.Cheque;
                        }
                        else if (isCartao && formaPagamento.IsCartaoCredito)
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.CartaoCredito;
                        }
                        else if (isCartao && formaPagamento.IsCartaoDebito)
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.CartaoDebito;
                        }
                        else if (meioPagamento.Prazo)
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.CreditoLoja;
                        }
                        else if (meioPagamento.Boleto)
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.BoletoBancario;
                        }
                        else if (meioPagamento.Pix)
                        {
                            // As in the pickup branch, a Pix with an end-to-end id counts as
                            // instant payment and one without counts as static.
                            if (!string.IsNullOrEmpty(vendaPagamento.EndToEndIdPix))
                            {
                                nfePag_tPag = Dom.Pagamento.FormaPagamento.PagamentoInstantaneoPix;
                            }
                            else
                            {
                                nfePag_tPag = Dom.Pagamento.FormaPagamento.PixEstatico;
                            }
                        }
                        else if (meioPagamento.Deposito)
                        {
                            nfePag_tPag = Dom.Pagamento.FormaPagamento.DepositoBancario;
                        }

                        var detPag = new Dom.Pagamento.detPag
                        {
                            tPag = nfePag_tPag,
                            vPag = nfePag_vPag
                        };

                        if (detPag.tPag.In(Dom.Pagamento.FormaPagamento.CartaoCredito, Dom.Pagamento.FormaPagamento.CartaoDebito))
                        {
                            string nfePag_card_tBand = null;
                            var nfePag_card_tpIntegra = Dom.Pagamento.TipoIntegracaoPagamento.NaoIntegrado;
                            string nfePag_card_cAut;
                            string nfePag_card_CNPJ;
                            // Integration is marked only when the card lookup succeeds and reports
                            // TEF. The authorization code and CNPJ from the lookup are used either
                            // way.
                            if (VendaBusiness.ContemVendaPagamentoCartao(em, new VendaPagamentoVO[] { vendaPagamento }, out nfePag_card_cAut, out nfePag_card_CNPJ, out var isTef) && isTef)
                                nfePag_card_tpIntegra = Dom.Pagamento.TipoIntegracaoPagamento.Integrado;

                            // For a TEF payment, an invalid acquirer CNPJ falls back to the
                            // issuer's CNPJ.
                            if (isTef && !CnpjValidator.IsValid(nfePag_card_CNPJ))
                                nfePag_card_CNPJ = AppConfig.Empresa.Cnpj;

                            detPag.card = new Dom.Pagamento.card
                            {
                                tBand = nfePag_card_tBand,
                                tpIntegra = nfePag_card_tpIntegra,
                                cAut = nfePag_card_cAut,
                                CNPJ = nfePag_card_CNPJ
                            };
                        }
                        else if (nfePag_tPag == Dom.Pagamento.FormaPagamento.PagamentoInstantaneoPix)
                        {
                            // The Pix end-to-end id is sent as the authorization code.
                            var nfePag_card_cAut = vendaPagamento.EndToEndIdPix;
                            detPag.card = new Dom.Pagamento.card
                            {
                                tpIntegra = Dom.Pagamento.TipoIntegracaoPagamento.NaoIntegrado,
                                cAut = nfePag_card_cAut
                            };
                        }

                        nfePagamentos.detPag.Add(detPag);
                    }
                }

                /* InfNFePagArgs */
                var nfePagamentosArgs = new Veltatec.NFe.Business.BusinessArgs.InfNFePagArgs
                {
                    pag = nfePagamentos
                };

                // Stored payments are checked against the document only for sales that are not
                // counter pickup.
                if (!vendaRetiradaBalcao)
                {
                    var somaTotalPagamentos = vendaPagamentoVO_Collection.Sum(p => p.Valor);
                    // The match is exact decimal equality. For example, payments of 60.00 and
                    // 45.00 match a total of 105.00, but 104.99 throws.
                    if (somaTotalPagamentos != vendaTotalVenda)
                    {
                        throw new InvalidOperationException($"Total da {modelo.Description()} ({FormaterUtils.FormatDecimal(vendaTotalVenda)}) difere da soma dos pagamentos ({FormaterUtils.FormatDecimal(somaTotalPagamentos)}).");
                    }

                    var informarFormaIndividualPagamento = true;
                    // A sale paid by a single cash payment gets no payment breakdown in the
                    // taxpayer notes.
                    if (vendaPagamentoVO_Collection.Count == 1 && vendaPagamentoVO_Collection[0].FormaPagamento.MeioPagamento.Dinheiro)
                    {
                        informarFormaIndividualPagamento = false;
                    }

                    if (informarFormaIndividualPagamento)
                    {
                        var parcelaIndex = 1;
                        foreach (var vpVO in vendaPagamentoVO_Collection)
                        {
                            var parcelas = VendaBusiness.GetQuantidadeParcelasVendaPagamento(em, vpVO);
                            var vpVO_valor = vpVO.Valor;
                            var mp = vpVO.FormaPagamento.MeioPagamento;
                            // Term, bank slip, voucher and cheque payments show ValorIntegral in
                            // the notes; the other methods show Valor.
                            if (mp.Prazo || mp.Boleto || mp.Vale || mp.Cheque)
                            {
                                vpVO_valor = vpVO.ValorIntegral;
                            }

                            // Entries are numbered from 1 in payment order, each with its number
                            // of instalments.
                            infAdicArgs.ObservacoesContribuinte.AddFormaPagamento(parcelaIndex++, vpVO.FormaPagamento.DefaultText, parcelas, vpVO_valor);
                        }
                    }

                    if (IsModelo65(modelo)) // Valor do troco apenas na NFCe
                    {
                        decimal? trocoValor = null;
                        var vendaPagamentoValorIntegral = vendaPagamentoVO_Collection.Sum(p => p.ValorIntegral);
                        // Change is the excess of the summed ValorIntegral over the sale's
                        // ValorTotal. Example: 50.00 paid against 42.30 gives 7.70; with no
                        // excess, vTroco stays null.
                        if (vendaPagamentoValorIntegral > venda.ValorTotal)
                        {
                            trocoValor = vendaPagamentoValorIntegral - venda.ValorTotal;
                        }

                        nfePagamentosArgs.pag.vTroco = trocoValor;
                    }
                }

                /* InfNFeArgs */
                var infNFeArgs = new InfNFeArgs
                {
                    Ide = ideArgs,
                    Emit = emitArgs,
                    Dest = destArgs,
                    Det = vendaItensDetArgs,
                    Total = totalInfNFeArgs,
                    Transp = new InfNFeTranspArgs(9),
                    InfAdic = infAdicArgs,
                    Pag = nfePagamentosArgs,
                    cIdToken = cIdToken,
                    Csc = csc,
                    IsValidarXml = args.IsValidarXml,
                    IsRequerResponsavelTecnico = AppConfig.Nfce.IsRequerResponsavelTecnico
                };

                // The XML is generated, signed and validated with the web-service settings and the
                // certificate. The transaction commits only after this returns, so a failure here
                // also undoes the item corrections.
                var retorno = NFeXmlHelper.GerarAssinarValidarNFeXml(GetWsService(), infNFeArgs, certificado);
                em.CommitTransaction();

                return retorno;
            }
            catch
            {
                // Any exception, including the validation errors thrown above, rolls back the item
                // corrections and is then rethrown unchanged.
                em.RollbackTransaction();
                throw;
            }
            finally
            {
                // Disposes whichever entity manager em holds at this point, including one replaced
                // through the ref calls above.
                em?.Dispose();
            }
        }
    }
}
