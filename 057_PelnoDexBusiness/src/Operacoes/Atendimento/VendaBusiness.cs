/*
 * Turns one or more sales into a single own-issue invoice (NotaFiscalPropriaVO) and marks each
 * sale, its service record and any pre-sale as invoiced. The single-sale overloads wrap the sale
 * in an array and delegate. The model/series/CFOP overload fills defaults from company and client
 * data and builds a NotaFiscalPropriaArgs. The consumer overload does the same with model "65".
 * Every path ends in the list-and-args overload, which creates the header, adds items per sale,
 * links ECF coupons, updates states and then totals the header. Only the overload without an
 * IEntityManager opens and commits its own transaction; the others run inside the caller's.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.ECF;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.Sistema;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Cadastros.Produto;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class VendaBusiness
    {
        #region MÉTODOS PÚBLICOS

        /// <summary>
        /// Builds args for model "65", which the rest of the code handles as NFCe, and leaves Serie
        /// empty so the worker loads the NFCe series preference. The client may be null here, since
        /// the worker only demands a client for other models. Unlike the general overload, it never
        /// compares municipalities when picking the default CFOP.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalConsumidor(IEntityManager em, UsuarioVO usuario, VendaVO venda, ClienteVO cliente, EfdCfopVO cfopVO = null)
        {
            ///////////////////////////////
            // NotaFiscalModelo
            NotaFiscalModeloVO modelo = EntityUtils.GetEntityByFirstKey<NotaFiscalModeloVO>(em, "65");
            ///////////////////////////////

            // CFOP 
            EfdCfopVO cfop;
            if (cfopVO == null)
            {
                // Only the sale's state decides the default: a sale in EmitidaECF gets 5929, any
                // other state gets 5102.
                int cfopId = venda.Estado == VendaEstadoEnum.EmitidaECF ? 5929 : 5102;
                cfop = EntityUtils.GetEntityByFirstKey<EfdCfopVO>(em, cfopId);
            }
            else
            {
                cfop = cfopVO;
            }
            ///////////////////////////////
            // Nota Fiscal
            NotaFiscalPropriaArgs notaPropriaArgs = new NotaFiscalPropriaArgs
            {
                Modelo = modelo,
                Cfop = cfop,
                DataEmissao = DateTime.Now,
                DataLancamento = DateTime.Now,
                DataSaida = DateTime.Now,
                HoraSaida = DateTime.Now.TimeOfDay,
            };

            return GerarNotaFiscalPropria(em, usuario, venda, cliente, notaPropriaArgs);
        }

        /// <summary>
        /// Owns its unit of work: it opens an entity manager and a transaction, commits on success,
        /// and on any exception rolls back and rethrows, so no partial invoice is kept. It resolves
        /// to the list overload with all defaults, so the model becomes "55" and the CFOP is chosen
        /// from the municipalities.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropria(UsuarioVO usuario, VendaVO venda, ClienteVO cliente)
        {
            NotaFiscalPropriaVO notaFiscalPropria = null;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    notaFiscalPropria = GerarNotaFiscalPropria(em, usuario, new[] { venda }.ToList(), cliente);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return notaFiscalPropria;
        }

        public static NotaFiscalPropriaVO GerarNotaFiscalPropria(IEntityManager em, UsuarioVO usuario, VendaVO venda, ClienteVO cliente, NotaFiscalModeloVO modelo = null, string serie = null, EfdCfopVO cfopVO = null, bool isIgnorarCalreLia = false)
        {
            // Wraps the single sale in an array and forwards every option unchanged.
            return GerarNotaFiscalPropria(em, usuario, new[] { venda }, cliente, modelo, serie, cfopVO, isIgnorarCalreLia);
        }

        /// <summary>
        /// Resolves model, series, client view and CFOP, then hands a filled NotaFiscalPropriaArgs
        /// to the worker. Only the first sale's state and company are looked at for these choices.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropria(IEntityManager em, UsuarioVO usuario, IList<VendaVO> venda, ClienteVO cliente, NotaFiscalModeloVO modelo = null, string serie = null, EfdCfopVO cfopVO = null, bool isIgnorarCalreLia = false)
        {
            ///////////////////////////////
            // NotaFiscalModelo
            if (modelo == null || venda.First().Estado == VendaEstadoEnum.EmitidaECF)
            {
                modelo = new NotaFiscalModeloVO();
                // A null model, or a first sale already issued on ECF, gives model "55". For an
                // ECF sale this replaces even a model the caller passed in. Only the Id is loaded.
                modelo = EntityUtils.GetEntityByCriteria<NotaFiscalModeloVO>(em, modelo, ExpressionList.New(() => modelo.Id), DetachedCriteria.New(() => modelo.Id == "55"));
            }
            ///////////////////////////////

            ///////////////////////////////
            // Empresa
            var empresa = new EmpresaVW();
            // The company is taken from the first sale and loaded with its municipality Sigla,
            // which the CFOP choice below compares with the client's.
            empresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(venda.First().Empresa.Id), em, ExpressionList.New(() => empresa.Endereco.Municipio.Sigla));
            ///////////////////////////////

            ///////////////////////////////
            // Série NFe
            if (StringUtils.IsEmpty(serie) && modelo.Id != "65")
            {
                // The NFe series is looked up here only for models other than "65". For "65" it
                // stays empty and the worker loads the NFCe series instead.
                serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, empresa);
            }
            ///////////////////////////////

            ///////////////////////////////
            // Cliente
            ClienteVW clienteVW = null;
            if (cliente != null)
            {
                clienteVW = new ClienteVW();
                // The loaded view, with Pessoa, IndicadorIe and the address municipality, is what
                // goes on to the worker in place of the caller's cliente.
                clienteVW = ClienteBusiness.GetClienteVW(em, cliente, ExpressionList.New(() => clienteVW.Pessoa, () => clienteVW.Pessoa.IndicadorIe, () => clienteVW.Endereco.Municipio.Sigla));
                // A client without an address only stops the process outside model "65".
                if (clienteVW.Endereco == null && modelo.Id != "65")
                {
                    throw new Exception("O endereço do cliente é inválido.");
                }
            }
            ///////////////////////////////

            // CFOP 
            EfdCfopVO cfop;
            if (cfopVO == null)
            {
                // Example: company Sigla differs from the client's gives 6102, or 6929 for an ECF
                // sale. Equal Siglas, no client or no client address give 5102 or 5929.
                if (clienteVW != null && clienteVW.Endereco != null && empresa.Endereco.Municipio.Sigla != clienteVW.Endereco.Municipio.Sigla)
                {
                    int cfopId = venda.First().Estado == VendaEstadoEnum.EmitidaECF ? 6929 : 6102;
                    cfop = EntityUtils.GetEntityByFirstKey<EfdCfopVO>(em, cfopId);
                }
                else
                {
                    int cfopId = venda.First().Estado == VendaEstadoEnum.EmitidaECF ? 5929 : 5102;
                    cfop = EntityUtils.GetEntityByFirstKey<EfdCfopVO>(em, cfopId);
                }
            }
            else
            {
                // A CFOP supplied by the caller is used as is, with no check against the
                // municipalities.
                cfop = cfopVO;
            }
            ///////////////////////////////
            // Nota Fiscal
            NotaFiscalPropriaArgs notaPropriaArgs = new NotaFiscalPropriaArgs
            {
                Modelo = modelo,
                Serie = serie,
                Cfop = cfop,
                DataEmissao = DateTime.Now,
                DataLancamento = DateTime.Now,
                DataSaida = DateTime.Now,
                HoraSaida = DateTime.Now.TimeOfDay,
                IsIgnorarCalreLia = isIgnorarCalreLia
            };

            // The resolved series, CFOP and client view reach the worker through args and its own
            // parameters.
            return GerarNotaFiscalPropria(em, usuario, venda, clienteVW, notaPropriaArgs);
        }

        public static NotaFiscalPropriaVO GerarNotaFiscalPropria(IEntityManager em, UsuarioVO usuario, VendaVO venda, ClienteVO cliente, NotaFiscalPropriaArgs args)
        {
            // Wraps the single sale in an array for the worker below.
            return GerarNotaFiscalPropria(em, usuario, new[] { venda }, cliente, args);
        }

        /// <summary>
        /// Creates the header, appends every sale's items, links ECF coupons and moves each sale to
        /// its invoiced state. It then works out the header totals and saves the header as
        /// Incompleta. It writes through the given entity manager, so the caller must commit or
        /// roll back.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropria(IEntityManager em, UsuarioVO usuario, IList<VendaVO> vendas, ClienteVO cliente, NotaFiscalPropriaArgs args)
        {
            if (vendas == null || vendas.Count == 0)
            {
                // An empty or null list is rejected before any lookup or write.
                throw new Exception("Impossível gerar nota fiscal se não conter nenhuma venda na seleção.");
            }
            // The first sale's company is used for the series, the messages and the whole header.
            EmpresaVO empresa = vendas.First().Empresa;

            string serie = args.Serie;
            // A series already in args wins. Otherwise model "65" reads the NFCe sales series and
            // every other model reads the NFe one, and a missing preference aborts before anything
            // is written.
            if (StringUtils.IsEmpty(serie))
            {
                if (args.Modelo.Id == "65")
                {
                    serie = PreferenciaEmpresaEFDBusiness.GetSerieNFCeVenda(em, empresa);
                    if (StringUtils.IsEmpty(serie))
                    {
                        throw new Exception("Série de NFCe de vendas não está configurada.");
                    }
                }
                else
                {
                    serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, empresa);
                    if (StringUtils.IsEmpty(serie))
                    {
                        throw new Exception("Série de NFe de vendas não está configurada.");
                    }
                }
            }

            // Outside model "65" a client with a loaded Pessoa is mandatory. A model "65" note may
            // go without a recipient.
            if (cliente == null && args.Modelo.Id != "65")
            {
                throw new Exception("Dados do cliente da venda não carregados completamente.");
            }

            if (cliente != null && cliente.Pessoa == null && args.Modelo.Id != "65")
            {
                throw new Exception("Dados da pessoa(cliente) da venda não carregados completamente.");
            }

            if (cliente != null)
            {
                // DestinatarioPessoa is only set when there is a client, so a clientless NFCe
                // keeps whatever args already held.
                args.DestinatarioPessoa = cliente.Pessoa;
            }
            args.Empresa = empresa;
            args.Usuario = usuario;
            args.Serie = serie;
            // Empresa, Usuario and Serie must be in args before the header is created from them.
            var cabecalho = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, args);

            if (vendas.Count == 1)
            {
                // A fatura is generated from the service record only when exactly one sale is
                // invoiced; a multi-sale note gets none here.
                NotaFiscalPropriaBusiness.GerarFaturaFromAtendimento(em, vendas.First().Atendimento, cabecalho);
            }

            string observacao = string.Empty;


            MensagemNFeVO notificacaoNFe = PreferenciaEmpresaEFDBusiness.GetMensagemNFe(em, empresa);
            if (notificacaoNFe != null)
            {
                // The observation is built in order: configured NFe message, client history, the
                // caller's text, then the ECF prefix. Example: message "A", caller text "B", no
                // history, not ECF gives "A\n\n" then "A\n\nB\n", trimmed to "A\n\nB".
                observacao = notificacaoNFe.Observacao + "\n" + observacao + "\n";
            }

            //Observação Ref. Préconfiguração
            bool notificarHistoricoClienteDanfe = PreferenciaEmpresaEFDBusiness.IsImprimirHistoricoClienteDANFE(em, empresa);
            // When this preference is on, the first record returned by GetAllList is appended to
            // the observation.
            if (notificarHistoricoClienteDanfe)
            {
                PessoaHistoricoVO pessoaHistorico = new PessoaHistoricoVO();
                pessoaHistorico = em.GetAllList<PessoaHistoricoVO>(pessoaHistorico, ExpressionList.New(() => pessoaHistorico.Observacao)).FirstOrDefault();
                if (pessoaHistorico != null)
                {
                    observacao += pessoaHistorico + "\n";
                }
            }

            observacao += args.Observacao + "\n";

            if (vendas.First().Estado == VendaEstadoEnum.EmitidaECF)
            {
                // Added when the first sale was issued on ECF. The COO numbers are appended inside
                // the loop, after the Trim below.
                observacao += "NF referente cupom fiscal COO ";
            }
            //fim

            observacao = observacao.Trim();

            // Each sale adds its own items to the same header and is updated on its own. Since
            // every write goes through em, an exception midway leaves the rollback to the
            // transaction owner.
            foreach (VendaVO venda in vendas)
            {
                if (venda.Estado == VendaEstadoEnum.EmitidaECF)
                {
                    VendaEcfVO vendaEcf = new VendaEcfVO();
                    // The ECF record is matched by both sale and company. Its serial number then
                    // finds the ECF identification whose Sequencia goes into the header and the
                    // coupon row.
                    vendaEcf = EntityUtils.GetEntityByCriteria<VendaEcfVO>(em, vendaEcf, ExpressionList.New(() => vendaEcf.NumeroCOO, () => vendaEcf.NumeroSerie), DetachedCriteria.New(() => vendaEcf.Venda.Id == venda.Id, () => vendaEcf.Empresa.Id == venda.Empresa.Id));
                    if (vendaEcf == null)
                    {
                        throw new Exception("Venda por ECF não encontrada.");
                    }

                    EcfIdentificacaoVO ecfIdentificacao = new EcfIdentificacaoVO();
                    ecfIdentificacao = EntityUtils.GetEntityByCriteria<EcfIdentificacaoVO>(em, ecfIdentificacao, ExpressionList.New(() => ecfIdentificacao.Sequencia), DetachedCriteria.New(() => ecfIdentificacao.NumeroSerie == vendaEcf.NumeroSerie));
                    if (ecfIdentificacao == null)
                    {
                        throw new Exception(FormaterUtils.FormatString("ECF com número de série ({0}) não identificao."
                                                                      , new object[] { vendaEcf.NumeroSerie }));
                    }

                    // Example: ECF sales with COO 10, 11 and 12 append "10, 11, 12". Only the sale
                    // whose Id equals the last sale's copies its COO, serial number and Sequencia
                    // onto the header.
                    if (vendas.Last().Id == venda.Id)
                    {
                        observacao += FormaterUtils.FormatString("{0}", new object[] { vendaEcf.NumeroCOO });
                        cabecalho.NumeroCOO = vendaEcf.NumeroCOO;
                        cabecalho.NumeroSerie = vendaEcf.NumeroSerie;
                        cabecalho.Sequencial = ecfIdentificacao.Sequencia;
                    }
                    else
                    {
                        observacao += FormaterUtils.FormatString("{0}, ", new object[] { vendaEcf.NumeroCOO });
                    }

                    NotaFiscalPropriaCupomReferenciadoVO notaFiscalCupom = new NotaFiscalPropriaCupomReferenciadoVO();
                    notaFiscalCupom.NotaFiscalPropria = cabecalho;
                    notaFiscalCupom.NumeroCOO = vendaEcf.NumeroCOO;
                    notaFiscalCupom.NumeroSerie = vendaEcf.NumeroSerie;
                    notaFiscalCupom.Sequencial = ecfIdentificacao.Sequencia;
                    // One referenced-coupon row is inserted per ECF sale, tied to the header.
                    em.Insert(notaFiscalCupom);
                }

                IList<AtendimentoItemVO> atendimentoItems = AtendimentoBusiness.GetAtendimentoItems(em, venda.Atendimento);
                // The sale itself is not passed (null); the items come from the sale's service
                // record.
                GerarNotaFiscalPropriaItems(em, cabecalho, atendimentoItems, empresa, usuario, null, args.IsIgnorarCalreLia);

                ///////////////////////////////
                // Venda
                venda.NotaFiscalPropria = cabecalho;

                // Model "55" gives EmitidaNFe, EncerradoVenda and ConcluidoVenda; "65" gives
                // EmitidaNFCe, EncerradoVendaECF and ConcluidoVendaECF. For any other model the
                // states stay as they were, but the link to the note is still saved.
                if (args.Modelo.Id == "55")
                {
                    venda.Estado = VendaEstadoEnum.EmitidaNFe;
                }
                else if (args.Modelo.Id == "65")
                {
                    venda.Estado = VendaEstadoEnum.EmitidaNFCe;
                }

                // Only Estado and NotaFiscalPropria are written, so other unsaved changes to the
                // sale are not persisted here.
                em.Save(venda, () => venda.Estado, () => venda.NotaFiscalPropria);
                ///////////////////////////////

                ///////////////////////////////
                // Atendimento
                if (args.Modelo.Id == "55")
                {
                    venda.Atendimento.Estado = AtendimentoEstadoEnum.EncerradoVenda;
                }
                else if (args.Modelo.Id == "65")
                {
                    venda.Atendimento.Estado = AtendimentoEstadoEnum.EncerradoVendaECF;
                }

                em.Save(venda.Atendimento, () => venda.Atendimento.Estado);
                ///////////////////////////////

                ///////////////////////////////
                // PreVenda
                if (venda.PreVendaOrigem != null)
                {
                    if (args.Modelo.Id == "55")
                    {
                        venda.PreVendaOrigem.Estado = PreVendaEstadoEnum.ConcluidoVenda;
                    }
                    else if (args.Modelo.Id == "65")
                    {
                        venda.PreVendaOrigem.Estado = PreVendaEstadoEnum.ConcluidoVendaECF;
                    }

                    // Only the pre-sale's Estado is written, and only when the sale came from a
                    // pre-sale.
                    em.Save(venda.PreVendaOrigem, () => venda.PreVendaOrigem.Estado);
                }
                ///////////////////////////////

            }

            // The totals are taken only after the loop, once every sale's items have been saved,
            // so each figure covers all sales on the note.
            cabecalho.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(cabecalho, em);
            cabecalho.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(cabecalho, em);
            cabecalho.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(cabecalho, em);
            cabecalho.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(cabecalho, em);
            cabecalho.BaseCalculoIpiValor = NotaFiscalPropriaBusiness.GetTotalBaseIpi(cabecalho, em);
            cabecalho.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(cabecalho, em);
            cabecalho.BaseCalculoPisValor = NotaFiscalPropriaBusiness.GetTotalBasePis(cabecalho, em);
            cabecalho.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(cabecalho, em);
            cabecalho.BaseCalculoCofinsValor = NotaFiscalPropriaBusiness.GetTotalBaseCofins(cabecalho, em);
            cabecalho.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(cabecalho, em);
            cabecalho.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(cabecalho, em);
            cabecalho.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(cabecalho, em);
            cabecalho.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(cabecalho, em);
            cabecalho.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(cabecalho, em);
            cabecalho.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, cabecalho);
            cabecalho.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, cabecalho);
            cabecalho.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, cabecalho);

            decimal pesoTotal = NotaFiscalPropriaBusiness.GetPesoTotal(cabecalho, em);
            // Gross and net weight both take the summed weight. When it is positive the note gets
            // one volume numbered "1"; a zero weight leaves both volume fields untouched.
            cabecalho.TransportadoraPesoBruto = pesoTotal;
            cabecalho.TransportadoraPesoLiquido = pesoTotal;
            if (pesoTotal > 0)
            {
                cabecalho.TransportadoraNumeracao = "1";
                cabecalho.TransportadoraQuantidade = 1;
            }

            // The note total depends on the header values set just above, so it has to come after
            // them.
            cabecalho.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(cabecalho);

            cabecalho.Estado = NotaFiscalPropriaEstado.Incompleta;
            cabecalho.Observacao = observacao;

            // The header is saved once, as Incompleta, with the trimmed observation.
            em.Save(cabecalho);

            return cabecalho;
        }

        /// <summary>
        /// Adds one invoice item per sold item: the packaging's data, the quantity and the sold
        /// values (discount, surcharge and freight included), with the taxes worked out from the
        /// packaging's tax rule on the item's net value, as the pickup invoice does. The header
        /// totals are left to the caller.
        /// </summary>
        public static void GerarNotaFiscalPropriaItems(IEntityManager em, NotaFiscalPropriaVO notaFiscal, IList<AtendimentoItemVO> atendimentoItems, EmpresaVO empresa, UsuarioVO usuario, VendaVO venda, bool isIgnorarCalreLia)
        {
            // Serves only as the target of the field-list lambdas, so one instance is reused for
            // every item.
            var produtoEmbalagemVO = new ProdutoEmbalagemVO();

            foreach (AtendimentoItemVO atendimentoItem in atendimentoItems)
            {
                // Loads just the packaging fields the item needs: codes, description, unit, NCM,
                // both CEST links and the tax rule.
                var produtoEmbalagem = atendimentoItem.ProdutoEmbalagem.FillEntity(em, ExpressionList.New(
                    () => produtoEmbalagemVO.Id,
                    () => produtoEmbalagemVO.Ean,
                    () => produtoEmbalagemVO.Descricao,
                    () => produtoEmbalagemVO.ProdutoUnidade.Sigla,
                    () => produtoEmbalagemVO.Produto.Id,
                    () => produtoEmbalagemVO.Produto.NCM.Id,
                    () => produtoEmbalagemVO.Produto.NCM.Cest.Id,
                    () => produtoEmbalagemVO.Produto.Cest.Id,
                    () => produtoEmbalagemVO.RegraTributaria.Id));

                var regraTributaria = produtoEmbalagem.RegraTributaria?.FillEntity(em, TributacaoBusiness.RegraTributariaExpressionList);

                // An item whose packaging has no tax rule aborts the note. The message shows the
                // product Id with no decimal places, e.g. "Produto 42.".
                if (regraTributaria == null)
                {
                    throw new Exception(string.Format("Produto sem regra tributária. Produto {0:0}.", produtoEmbalagem.Produto.Id));
                }

                var notaFiscalItem = new NotaFiscalPropriaItemVO();
                notaFiscalItem.NotaFiscalPropria = notaFiscal;
                notaFiscalItem.ProdutoEmbalagem = produtoEmbalagem;
                notaFiscalItem.Cfop = notaFiscal.Cfop;
                notaFiscalItem.Descricao = produtoEmbalagem.Descricao;
                notaFiscalItem.CodigoProduto = FormaterUtils.FormatString(produtoEmbalagem.Id);
                notaFiscalItem.Unidade = produtoEmbalagem.ProdutoUnidade.Sigla;
                notaFiscalItem.Ean = produtoEmbalagem.Ean;
                notaFiscalItem.Ncm = produtoEmbalagem.Produto.NCM;
                // The product's own CEST wins; otherwise the CEST of its NCM is used, or null when
                // neither exists.
                notaFiscalItem.Cest = produtoEmbalagem.Produto.Cest ?? produtoEmbalagem.Produto.NCM?.Cest;

                notaFiscalItem.Quantidade = atendimentoItem.Quantidade;
                notaFiscalItem.ValorUnitarioBruto = atendimentoItem.ValorUnitarioBruto;
                notaFiscalItem.ValorTotalBruto = atendimentoItem.ValorTotalBruto;
                notaFiscalItem.DescontoValor = atendimentoItem.DescontoValor;
                notaFiscalItem.ValorTotalLiquido = atendimentoItem.ValorTotalLiquido;
                // Example: net total 10 over quantity 3 gives 3.3333333333, rounded to 10 places.
                notaFiscalItem.ValorUnitarioLiquido = MathUtils.Round(notaFiscalItem.ValorTotalLiquido / notaFiscalItem.Quantidade, 10);
                notaFiscalItem.FreteValor = atendimentoItem.FreteValor;
                notaFiscalItem.SeguroValor = 0;
                // The surcharge is folded into other expenses: other expenses 2 plus surcharge 1.5
                // gives 3.5.
                notaFiscalItem.OutrasDespesas = atendimentoItem.OutrasDespesasValor + atendimentoItem.AcrescimoValor;

                var args = new TributacaoArgs();
                args.PrecoInicial = 0;
                // The tax engine starts from the item's net total, which has the discount already
                // taken off, so no further discount is passed.
                args.PrecoVendaSugerido = notaFiscalItem.ValorTotalLiquido;
                args.Quantidade = notaFiscalItem.Quantidade;
                args.PrecoFreteValor = notaFiscalItem.FreteValor;
                args.PrecoOutrasDespesasValor = notaFiscalItem.OutrasDespesas;
                args.PrecoDescontosValor = 0;
                args.PrecoCstIcms = regraTributaria.CstIcmsSaida.Id;
                args.PrecoIcmsPercentual = regraTributaria.AliquotaIcmsSaida;
                args.PrecoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                args.PrecoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                args.PrecoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoSaida;
                args.PrecoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                args.PrecoMvaStPercentual = regraTributaria.MvaSaida;
                args.PrecoPautaValor = regraTributaria.PautaSaida;
                args.PrecoIpiPercentual = regraTributaria.AliquotaIpiSaida;
                args.PrecoPisPercentual = regraTributaria.AliquotaPisSaida;
                args.PrecoCofinsPercentual = regraTributaria.AliquotaCofinsSaida;
                // The PIS/COFINS base option is read for the header's company, while the tax
                // regime is read for the empresa parameter.
                args.IsExcluirIcmsDaBaseCalculoPisCofins = PreferenciaEmpresaEFDBusiness.IsExcluirIcmsDaBaseCalculoPisCofins(em, notaFiscal.Empresa);
                args.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresa, false).Id;

                // Rates and CSTs are copied from the tax rule; only the bases and the amounts come
                // from this calculation.
                var resultTributacao = TributacaoBusiness.CalcularValores(args);

                notaFiscalItem.RegraTributaria = regraTributaria;
                notaFiscalItem.CstIcms = regraTributaria.CstIcmsSaida;
                notaFiscalItem.IcmsPercentual = regraTributaria.AliquotaIcmsSaida;
                notaFiscalItem.ReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                notaFiscalItem.BaseCalculoIcms = resultTributacao.PrecoBaseCalculoIcms;
                notaFiscalItem.IcmsValor = resultTributacao.PrecoIcmsValor;
                notaFiscalItem.ModalidadeSt = regraTributaria.ModalidadeStSaida;
                notaFiscalItem.MvaPercentual = regraTributaria.MvaSaida;
                notaFiscalItem.PautaValor = regraTributaria.PautaSaida;
                notaFiscalItem.IcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                notaFiscalItem.ReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                notaFiscalItem.BaseCalculoIcmsSt = resultTributacao.PrecoBaseCalculoIcmsSt;
                notaFiscalItem.IcmsStValor = resultTributacao.PrecoCreditoIcmsStValor;
                notaFiscalItem.BaseCalculoIpi = resultTributacao.PrecoBaseCalculoIpi;
                notaFiscalItem.CstIpi = regraTributaria.CstIpiSaida;
                notaFiscalItem.IpiPercentual = regraTributaria.AliquotaIpiSaida;
                notaFiscalItem.IpiValor = resultTributacao.PrecoIpiValor;
                notaFiscalItem.BaseCalculoPis = resultTributacao.PrecoBaseCalculoPis;
                notaFiscalItem.CstPis = regraTributaria.CstPisSaida;
                notaFiscalItem.PisPercentual = regraTributaria.AliquotaPisSaida;
                notaFiscalItem.PisValor = resultTributacao.PrecoPisValor;
                notaFiscalItem.BaseCalculoCofins = resultTributacao.PrecoBaseCalculoCofins;
                notaFiscalItem.CstCofins = regraTributaria.CstCofinsSaida;
                notaFiscalItem.CofinsPercentual = regraTributaria.AliquotaCofinsSaida;
                notaFiscalItem.CofinsValor = resultTributacao.PrecoCofinsValor;
                // The accounting account is resolved from the company and the header CFOP the item
                // inherited.
                notaFiscalItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, empresa, notaFiscalItem.Cfop);

                notaFiscalItem.Persisted = true;
                em.Save(notaFiscalItem);
            }
        }
        #endregion MÉTODOS PÚBLICOS
    }
}
