/*
 * Turns a supplier invoice into pairs of the company's own NFe notes according to fiscal
 * reclassification rules. For each reclassified supplier item it issues an outbound note addressed
 * to the company itself, then an inbound note that references the outbound one.
 * ReclassificarNotaFiscal is the single entry point. It checks the supplier note, loads the
 * matching reclassification view rows, builds and saves each note's items with taxes from
 * TributacaoBusiness.CalcularValores, and then gathers the note totals. Every note it creates
 * stores the supplier note's PrimaryKey in ReclassificacaoPrimaryKey, and the supplier note is
 * stamped with the same value, which is what blocks a second run.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Business;
using Veltatec.NFe.Client;
using Veltatec.NFe.Model;
using Veltatec.NFe.Util;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Collections.Generic;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalFornecedorBusiness
    {
        /// <summary>
        /// Needs an open entity manager and a supplier note with Empresa, Pessoa and Modelo loaded,
        /// because the query below reads their Ids. Each item is persisted through em.Save as soon
        /// as it is built. A failure in a later iteration throws after earlier notes were already
        /// passed to em.Save, so whether they survive depends on how the caller handles the
        /// exception around em.
        /// </summary>
        public static void ReclassificarNotaFiscal(IEntityManager em, UsuarioVO usuario, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // ReclassificacaoPrimaryKey acts as the "already done" flag. It is written with the
            // note's own PrimaryKey at the end of each loop pass, so any non-empty value stops the
            // run here.
            if (!StringUtils.IsEmpty(notaFiscalFornecedor.ReclassificacaoPrimaryKey))
                throw new Exception("Esta nota fiscal já foi reclassificada.");

            // The supplier note's access key becomes the reference on every outbound note, so the
            // run stops before any note is created if the key is missing.
            if (StringUtils.IsEmpty(notaFiscalFornecedor.Chave))
                throw new Exception("A chave da nota fiscal de fornecedor não foi carregada.");

            // The view instance serves only as the alias for the property paths in the eager-load
            // list and in the criteria. The query itself returns new instances.
            NotaFiscalFornecedorItemReclassificacaoFiscalVW notaFiscalFornecedorItemReclassificacaoFiscal = new NotaFiscalFornecedorItemReclassificacaoFiscalVW();
            // Selects reclassification rows whose supplier item belongs to a note with the same
            // Empresa, Pessoa, Modelo, Serie and Numero as the given note, so the match is by
            // these five fields, not by PrimaryKey. The path list loads the product, packaging,
            // unit, NCM/CEST and both tax rules with their CFOPs and CSTs, which the loop reads
            // without further queries.
            IList<NotaFiscalFornecedorItemReclassificacaoFiscalVW> itensReclassificacaoFiscal = em.GetAllList<NotaFiscalFornecedorItemReclassificacaoFiscalVW>(notaFiscalFornecedorItemReclassificacaoFiscal, ExpressionList.New(() => notaFiscalFornecedorItemReclassificacaoFiscal,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.ProdutoEmbalagem,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.NCM.Id,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.NCM.Cest.Id,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.Cest.Id,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.ProdutoEmbalagem.ProdutoUnidade,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.IsUnitario,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaEntrada,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaEntrada.CfopEntrada,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaEntrada.CstIcmsEntrada,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaEntrada.CstPisEntrada,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaEntrada.CstCofinsEntrada,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaSaida,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaSaida.CfopSaida,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaSaida.CstIcmsSaida,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaSaida.CstPisSaida,
                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.ReclassificacaoFiscal.RegraTributariaSaida.CstCofinsSaida),
                                                                                                                                                                EntityUtils.GetCriteria(() => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                                                                                                                                                                                () => notaFiscalFornecedorItemReclassificacaoFiscal.NotaFiscalPropriaItem.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

            // With no matching rows nothing would be created and the supplier note would never be
            // flagged, so the call fails instead.
            if (itensReclassificacaoFiscal.Count == 0)
                throw new Exception("Não há itens a serem reclassificados nesta nota fiscal.");

            // The model entity fetched by its first key "55" is shared by every outbound and
            // inbound note created below.
            NotaFiscalModeloVO notaFiscalModeloNFe = em.GetEntityByFirstKey<NotaFiscalModeloVO>("55");
            // The series comes from the company's EFD preferences and is used for both note
            // directions. An empty value stops the run before any note exists.
            String serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, notaFiscalFornecedor.Empresa);

            if (StringUtils.IsEmpty(serie))
                throw new Exception("Série de NFe de vendas não está configurada.");

            // The timestamps are captured once, before the loop, so every note in the run shares
            // the same emission, posting and exit date and time.
            DateTime dataEmissao = DateTime.Now;
            DateTime dataLancamento = DateTime.Now;
            DateTime dataSaida = DateTime.Now;
            TimeSpan horaSaida = DateTime.Now.TimeOfDay;

            // Each view row yields exactly one outbound note with one item, plus one inbound note
            // with zero or more items. A supplier note with three reclassified items therefore
            // produces six notes.
            foreach (var itemReclassificacao in itensReclassificacaoFiscal)
            {
                // reclassificacao holds the rule pair (RegraTributariaSaida and
                // RegraTributariaEntrada) and the IsUnitario flag. itemNFF is the supplier's item
                // whose quantity and value are carried over.
                ReclassificacaoFiscalVO reclassificacao = itemReclassificacao.ReclassificacaoFiscal;
                NotaFiscalFornecedorItemVO itemNFF = itemReclassificacao.NotaFiscalPropriaItem;
                // The outbound CFOP is taken from the outbound rule. It is copied into the note
                // args and then into the item.
                EfdCfopVO cfopSaida = itemReclassificacao.ReclassificacaoFiscal.RegraTributariaSaida.CfopSaida;

                // The destination is the company's own legal-entity Pessoa, so the outbound note
                // is issued from the company to itself. Observacao records the supplier note's
                // series and number for traceability.
                NotaFiscalPropriaArgs args = new NotaFiscalPropriaArgs()
                {
                    Empresa = notaFiscalFornecedor.Empresa,
                    Usuario = usuario,
                    DestinatarioPessoa = notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa,
                    Modelo = notaFiscalModeloNFe,
                    Serie = serie,
                    Cfop = cfopSaida,
                    DataEmissao = dataEmissao,
                    DataLancamento = dataLancamento,
                    DataSaida = dataSaida,
                    HoraSaida = horaSaida,
                    Observacao = String.Format("Nota Fiscal de Sáida Reclassificada da NF Fornecedor Série: {0} Número: {1}", notaFiscalFornecedor.Serie, notaFiscalFornecedor.Numero)
                };

                // IniciarNotaPropria receives the args and returns the note header that the items
                // and totals below attach to.
                NotaFiscalPropriaVO notaNFe = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, args);

                // Runs before the reference and items are saved. Its Chave is read later as the
                // reference of the matching inbound note.
                NotaFiscalPropriaBusiness.GerarChaveAcessoNFe(notaNFe, 1);

                // Links the outbound note to the supplier invoice through the supplier's access
                // key.
                NotaFiscalPropriaReferenciadaVO nfpReferenciada = new NotaFiscalPropriaReferenciadaVO();
                nfpReferenciada.NotaFiscalPropria = notaNFe;
                nfpReferenciada.Chave = notaFiscalFornecedor.Chave;
                em.Save(nfpReferenciada);

                // Builds the single outbound item from the supplier item's packaging, keeping
                // product, unit, EAN, NCM and CEST of that packaging.
                NotaFiscalPropriaItemVO notaNFeItem = new NotaFiscalPropriaItemVO();
                notaNFeItem.NotaFiscalPropria = notaNFe;
                notaNFeItem.ProdutoEmbalagem = itemNFF.ProdutoEmbalagem;
                notaNFeItem.Cfop = args.Cfop;
                notaNFeItem.Descricao = notaNFeItem.ProdutoEmbalagem.Produto.Descricao;
                // The product code printed on the note is the packaging Id formatted as a string,
                // not the product Id.
                notaNFeItem.CodigoProduto = FormaterUtils.FormatString(notaNFeItem.ProdutoEmbalagem.Id);
                notaNFeItem.Unidade = notaNFeItem.ProdutoEmbalagem.ProdutoUnidade.Sigla;
                notaNFeItem.Ean = notaNFeItem.ProdutoEmbalagem.Ean;
                notaNFeItem.Ncm = itemNFF.ProdutoEmbalagem.Produto.NCM;
                // Uses the product's own CEST when set and otherwise falls back to the CEST tied
                // to its NCM.
                notaNFeItem.Cest = itemNFF.ProdutoEmbalagem.Produto.Cest ?? itemNFF.ProdutoEmbalagem.Produto.NCM.Cest;
                notaNFeItem.Quantidade = itemNFF.Quantidade;
                // The unit price is the supplier item's net total over its quantity, rounded to 10
                // places. For example, 100.00 over 3 gives 33.3333333333. A zero quantity makes
                // this decimal division throw DivideByZeroException.
                decimal precoUnitarioBruto = MathUtils.Round(itemNFF.ValorTotalLiquido / itemNFF.Quantidade, 10);
                notaNFeItem.ValorUnitarioBruto = precoUnitarioBruto;
                notaNFeItem.DescontoValor = decimal.Zero;
                notaNFeItem.FreteValor = decimal.Zero;
                notaNFeItem.SeguroValor = decimal.Zero;
                notaNFeItem.OutrasDespesas = decimal.Zero;
                // Gross and net totals are both the supplier item's net total, because discount,
                // freight, insurance and other expenses are zeroed above. The value passes through
                // unchanged rather than being recomputed from the rounded unit price.
                notaNFeItem.ValorTotalBruto = itemNFF.ValorTotalLiquido;
                notaNFeItem.ValorTotalLiquido = itemNFF.ValorTotalLiquido;
                // The net unit price is recomputed from the carried total and quantity with the
                // same 10-place rounding, so it equals the gross unit price.
                notaNFeItem.ValorUnitarioLiquido = MathUtils.Round(notaNFeItem.ValorTotalLiquido / notaNFeItem.Quantidade, 10);
                RegraTributariaVO rt = reclassificacao.RegraTributariaSaida;

                if (rt == null)
                    throw new Exception(String.Format("Produto sem regra tributária. Produto {0:0}.", itemNFF.ProdutoEmbalagem.Produto.Id));

                notaNFeItem.RegraTributaria = rt;

                // Tax inputs use the item's net total as the suggested sale price, with every
                // freight, insurance, other-expense and discount input set to zero. Only the
                // outbound rule's rates shape the result.
                TributacaoArgs taxArgs = new TributacaoArgs();
                taxArgs.PrecoInicial = decimal.Zero;
                // PrecoVendaSugerido receives the line total, not a unit price, while Quantidade
                // is passed separately.
                taxArgs.PrecoVendaSugerido = notaNFeItem.ValorTotalLiquido;
                taxArgs.Quantidade = notaNFeItem.Quantidade;
                taxArgs.PrecoFreteValor = decimal.Zero;
                taxArgs.PrecoFretePercentual = decimal.Zero;
                taxArgs.PrecoOutrasDespesasValor = decimal.Zero;
                taxArgs.PrecoOutrasDespesasPercentual = decimal.Zero;
                taxArgs.PrecoSeguroValor = decimal.Zero;
                taxArgs.PrecoSeguroPercentual = decimal.Zero;
                taxArgs.PrecoDescontosValor = decimal.Zero;
                taxArgs.PrecoDescontosPercentual = decimal.Zero;
                // Each rate, reduction, MVA and pauta value comes from the outbound side of the
                // rule. The CST is passed as its Id.
                taxArgs.PrecoCstIcms = rt.CstIcmsSaida.Id;
                taxArgs.PrecoIcmsPercentual = rt.AliquotaIcmsSaida;
                taxArgs.PrecoReducaoIcmsPercentual = rt.AliquotaReducaoIcmsSaida;
                taxArgs.PrecoReducaoIcmsStPercentual = rt.AliquotaReducaoIcmsStSaida;
                taxArgs.PrecoIcmsCreditoStPercentual = rt.AliquotaIcmsStCreditoSaida;
                taxArgs.PrecoIcmsStPercentual = rt.AliquotaIcmsStSaida;
                taxArgs.PrecoMvaStPercentual = rt.MvaSaida;
                taxArgs.PrecoPautaValor = rt.PautaSaida;
                taxArgs.PrecoIpiPercentual = rt.AliquotaIpiSaida;
                taxArgs.PrecoPisPercentual = rt.AliquotaPisSaida;
                taxArgs.PrecoCofinsPercentual = rt.AliquotaCofinsSaida;
                // The company's fiscal regime is looked up again for every item and is passed to
                // the calculator as its Id.
                taxArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, notaFiscalFornecedor.Empresa).Id;
                TributacaoResult tax = TributacaoBusiness.CalcularValores(taxArgs);

                // The item stores the rule's CSTs and percentages directly, and the computed bases
                // and values from the calculator result.
                notaNFeItem.CstIcms = rt.CstIcmsSaida;
                notaNFeItem.IcmsPercentual = rt.AliquotaIcmsSaida;
                notaNFeItem.ReducaoIcmsPercentual = rt.AliquotaReducaoIcmsSaida;
                notaNFeItem.BaseCalculoIcms = tax.PrecoBaseCalculoIcms;
                notaNFeItem.IcmsValor = tax.PrecoIcmsValor;
                notaNFeItem.ModalidadeSt = rt.ModalidadeStSaida;
                notaNFeItem.MvaPercentual = rt.MvaSaida;
                notaNFeItem.PautaValor = rt.PautaSaida;
                notaNFeItem.IcmsStPercentual = rt.AliquotaIcmsStSaida;
                notaNFeItem.ReducaoIcmsStPercentual = rt.AliquotaReducaoIcmsStSaida;
                notaNFeItem.BaseCalculoIcmsSt = tax.PrecoBaseCalculoIcmsSt;
                // The ICMS-ST amount stored on the item is the calculator's
                // PrecoCreditoIcmsStValor.
                notaNFeItem.IcmsStValor = tax.PrecoCreditoIcmsStValor;
                notaNFeItem.CstIpi = rt.CstIpiSaida;
                notaNFeItem.IpiPercentual = rt.AliquotaIpiSaida;
                notaNFeItem.IpiValor = tax.PrecoIpiValor;
                notaNFeItem.CstPis = rt.CstPisSaida;
                notaNFeItem.PisPercentual = rt.AliquotaPisSaida;
                notaNFeItem.PisValor = tax.PrecoPisValor;
                notaNFeItem.CstCofins = rt.CstCofinsSaida;
                notaNFeItem.CofinsPercentual = rt.AliquotaCofinsSaida;
                notaNFeItem.CofinsValor = tax.PrecoCofinsValor;
                notaNFeItem.Persisted = true;
                // The accounting account is resolved from the company and the item's CFOP, which
                // is the outbound CFOP here.
                notaNFeItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, notaFiscalFornecedor.Empresa, notaNFeItem.Cfop);
                em.Save(notaNFeItem);

                // The totals are gathered only after the item has been saved, and each helper
                // receives em together with the note. Base, tax, product, freight, insurance,
                // discount, other-expense and FCP totals are all refreshed on the header.
                notaNFe.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(notaNFe, em);
                notaNFe.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(notaNFe, em);
                notaNFe.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(notaNFe, em);
                notaNFe.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(notaNFe, em);
                notaNFe.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(notaNFe, em);
                notaNFe.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(notaNFe, em);
                notaNFe.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(notaNFe, em);
                notaNFe.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(notaNFe, em);
                notaNFe.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(notaNFe, em);
                notaNFe.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(notaNFe, em);
                notaNFe.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(notaNFe, em);
                notaNFe.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, notaNFe);
                notaNFe.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, notaNFe);
                notaNFe.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, notaNFe);
                // GetTotalNotaValor receives only the note, so it must run after the component
                // totals above have been assigned.
                notaNFe.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(notaNFe);
                // The note is marked Autorizada and linked to the supplier note before its header
                // is saved.
                notaNFe.Estado = NotaFiscalPropriaEstado.Autorizada;
                notaNFe.ReclassificacaoPrimaryKey = notaFiscalFornecedor.PrimaryKey;
                em.Save(notaNFe);

                // The inbound CFOP comes from the inbound rule of the same reclassification row.
                EfdCfopVO cfopEntrada = itemReclassificacao.ReclassificacaoFiscal.RegraTributariaEntrada.CfopEntrada;

                // The inbound note uses the same company, destination, model, series and
                // timestamps as the outbound one. Only the CFOP and Observacao differ.
                NotaFiscalPropriaArgs argsentrada = new NotaFiscalPropriaArgs()
                {
                    Empresa = notaFiscalFornecedor.Empresa,
                    Usuario = usuario,
                    DestinatarioPessoa = notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa,
                    Modelo = notaFiscalModeloNFe,
                    Serie = serie,
                    Cfop = cfopEntrada,
                    DataEmissao = dataEmissao,
                    DataLancamento = dataLancamento,
                    DataSaida = dataSaida,
                    HoraSaida = horaSaida,
                    Observacao = String.Format("Nota Fiscal de Entrada Reclassificada da NF Fornecedor Série: {0} Número: {1}", notaFiscalFornecedor.Serie, notaFiscalFornecedor.Numero)
                };

                // A separate header is started for the inbound side. Its items come from the
                // product list below, not from the supplier item.
                NotaFiscalPropriaVO notaEntrada = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, argsentrada);

                // The inbound note gets its own access key through the same call used for the
                // outbound note.
                NotaFiscalPropriaBusiness.GerarChaveAcessoNFe(notaEntrada, 1);

                // The inbound note references the outbound note by the Chave read from notaNFe
                // after its key was generated above. The supplier note is not referenced on this
                // side.
                NotaFiscalPropriaReferenciadaVO nfpEntradaReferenciada = new NotaFiscalPropriaReferenciadaVO();
                nfpEntradaReferenciada.NotaFiscalPropria = notaEntrada;
                nfpEntradaReferenciada.Chave = notaNFe.Chave;
                em.Save(nfpEntradaReferenciada);

                // The instance serves only as the alias for the eager-load paths and the
                // criterion.
                ReclassificacaoFiscalProdutoVO reclassificacaoProdutoVO = new ReclassificacaoFiscalProdutoVO();
                // Loads the target products of the reclassification, matched by the packaging Id
                // on the ReclassificacaoFiscal of each product row against this row's
                // reclassification packaging. The paths preload packaging, product, NCM/CEST and
                // unit for the item fields read below.
                var itensReclassificacao = em.GetAllList<ReclassificacaoFiscalProdutoVO>(reclassificacaoProdutoVO, ExpressionList.New(() => reclassificacaoProdutoVO,
                                                        () => reclassificacaoProdutoVO.ProdutoEmbalagem,
                                                        () => reclassificacaoProdutoVO.ProdutoEmbalagem.Produto,
                                                        () => reclassificacaoProdutoVO.ProdutoEmbalagem.Produto.NCM.Id,
                                                        () => reclassificacaoProdutoVO.ProdutoEmbalagem.Produto.NCM.Cest.Id,
                                                        () => reclassificacaoProdutoVO.ProdutoEmbalagem.Produto.Cest.Id,
                                                        () => reclassificacaoProdutoVO.ProdutoEmbalagem.ProdutoUnidade),
                                                         DetachedCriteria.New(() => reclassificacaoProdutoVO.ReclassificacaoFiscal.ProdutoEmbalagem.Id == itemReclassificacao.ReclassificacaoFiscal.ProdutoEmbalagem.Id));

                // One inbound item is created per target product. If the query returns none, the
                // inbound note is still saved with totals gathered over no items.
                foreach (var itemReclassificacaoProduto in itensReclassificacao)
                {
                    NotaFiscalPropriaItemVO notaEntradaItem = new NotaFiscalPropriaItemVO();
                    notaEntradaItem.NotaFiscalPropria = notaEntrada;
                    notaEntradaItem.ProdutoEmbalagem = itemReclassificacaoProduto.ProdutoEmbalagem;
                    notaEntradaItem.Cfop = argsentrada.Cfop;
                    notaEntradaItem.Descricao = notaEntradaItem.ProdutoEmbalagem.Produto.Descricao;
                    notaEntradaItem.CodigoProduto = FormaterUtils.FormatString(notaEntradaItem.ProdutoEmbalagem.Id);
                    notaEntradaItem.Unidade = notaEntradaItem.ProdutoEmbalagem.ProdutoUnidade.Sigla;
                    notaEntradaItem.Ean = notaEntradaItem.ProdutoEmbalagem.Ean;
                    notaEntradaItem.Ncm = itemReclassificacaoProduto.ProdutoEmbalagem.Produto.NCM;
                    notaEntradaItem.Cest = itemReclassificacaoProduto.ProdutoEmbalagem.Produto.Cest ?? itemReclassificacaoProduto.ProdutoEmbalagem.Produto.NCM.Cest;
                    // IsUnitario decides how Proporcao scales the supplier quantity, rounded to 4
                    // places. With 10 units and Proporcao 2.5, the unit mode gives 25. Otherwise
                    // Proporcao is a percentage, so Proporcao 40 gives 10 × 0.40 = 4.
                    if (reclassificacao.IsUnitario)
                        notaEntradaItem.Quantidade = MathUtils.Round((itemNFF.Quantidade * itemReclassificacaoProduto.Proporcao), 4);
                    else
                        notaEntradaItem.Quantidade = MathUtils.Round((itemNFF.Quantidade * (itemReclassificacaoProduto.Proporcao / 100)), 4);

                    // Each target product is priced at the supplier item's unit price. For
                    // example, a net total of 100 over 10 units gives 10 per unit, whichever
                    // product it is.
                    decimal precoUnitarioBrutoEntrada = MathUtils.Round(itemNFF.ValorTotalLiquido / itemNFF.Quantidade, 10);
                    notaEntradaItem.ValorUnitarioBruto = precoUnitarioBrutoEntrada;
                    notaEntradaItem.DescontoValor = decimal.Zero;
                    notaEntradaItem.FreteValor = decimal.Zero;
                    notaEntradaItem.SeguroValor = decimal.Zero;
                    notaEntradaItem.OutrasDespesas = decimal.Zero;
                    // The line total is that unit price times the scaled quantity, rounded to 2
                    // places. Continuing the example, 10 × 4 = 40.00. Totals across target
                    // products therefore follow the proportions and need not add up to the
                    // supplier item's total.
                    notaEntradaItem.ValorTotalBruto = MathUtils.Round(notaEntradaItem.ValorUnitarioBruto * notaEntradaItem.Quantidade, 2);
                    notaEntradaItem.ValorTotalLiquido = notaEntradaItem.ValorTotalBruto;
                    // The net unit price is derived back from the rounded total. A scaled quantity
                    // of zero makes this division throw DivideByZeroException.
                    notaEntradaItem.ValorUnitarioLiquido = MathUtils.Round(notaEntradaItem.ValorTotalLiquido / notaEntradaItem.Quantidade, 10);
                    // Every target product uses the inbound rule of the same reclassification row.
                    RegraTributariaVO rte = reclassificacao.RegraTributariaEntrada;

                    if (rte == null)
                        throw new Exception(String.Format("Produto sem regra tributária. Produto {0:0}.", itemReclassificacaoProduto.ProdutoEmbalagem.Produto.Id));

                    notaEntradaItem.RegraTributaria = rte;
                    // The accounting account is resolved from the company and the inbound CFOP.
                    // The same value is used for every inbound item of this note.
                    notaEntradaItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, notaFiscalFornecedor.Empresa, argsentrada.Cfop);
                    TributacaoArgs tax2Args = new TributacaoArgs();
                    tax2Args.PrecoInicial = decimal.Zero;
                    // As on the outbound side, the line total is the suggested price and every
                    // additional charge is zero, so the inbound rates alone drive the tax values.
                    tax2Args.PrecoVendaSugerido = notaEntradaItem.ValorTotalLiquido;
                    tax2Args.Quantidade = notaEntradaItem.Quantidade;
                    tax2Args.PrecoFreteValor = decimal.Zero;
                    tax2Args.PrecoFretePercentual = decimal.Zero;
                    tax2Args.PrecoOutrasDespesasValor = decimal.Zero;
                    tax2Args.PrecoOutrasDespesasPercentual = decimal.Zero;
                    tax2Args.PrecoSeguroValor = decimal.Zero;
                    tax2Args.PrecoSeguroPercentual = decimal.Zero;
                    tax2Args.PrecoDescontosValor = decimal.Zero;
                    tax2Args.PrecoDescontosPercentual = decimal.Zero;
                    // CST, rates, MVA and pauta are read from the inbound side of the rule,
                    // mirroring the outbound mapping field by field.
                    tax2Args.PrecoCstIcms = rte.CstIcmsEntrada.Id;
                    tax2Args.PrecoIcmsPercentual = rte.AliquotaIcmsEntrada;
                    tax2Args.PrecoReducaoIcmsPercentual = rte.AliquotaReducaoIcmsEntrada;
                    tax2Args.PrecoReducaoIcmsStPercentual = rte.AliquotaReducaoIcmsStEntrada;
                    tax2Args.PrecoIcmsCreditoStPercentual = rte.AliquotaIcmsStCreditoEntrada;
                    tax2Args.PrecoIcmsStPercentual = rte.AliquotaIcmsStEntrada;
                    tax2Args.PrecoMvaStPercentual = rte.MvaEntrada;
                    tax2Args.PrecoPautaValor = rte.PautaEntrada;
                    tax2Args.PrecoIpiPercentual = rte.AliquotaIpiEntrada;
                    tax2Args.PrecoPisPercentual = rte.AliquotaPisEntrada;
                    tax2Args.PrecoCofinsPercentual = rte.AliquotaCofinsEntrada;
                    tax2Args.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, notaFiscalFornecedor.Empresa).Id;
                    TributacaoResult tax2 = TributacaoBusiness.CalcularValores(tax2Args);

                    // Stores the inbound CSTs and percentages directly on the item, along with the
                    // bases and values from tax2.
                    notaEntradaItem.CstIcms = rte.CstIcmsEntrada;
                    notaEntradaItem.IcmsPercentual = rte.AliquotaIcmsEntrada;
                    notaEntradaItem.ReducaoIcmsPercentual = rte.AliquotaReducaoIcmsEntrada;
                    notaEntradaItem.BaseCalculoIcms = tax2.PrecoBaseCalculoIcms;
                    notaEntradaItem.IcmsValor = tax2.PrecoIcmsValor;
                    notaEntradaItem.ModalidadeSt = rte.ModalidadeStEntrada;
                    notaEntradaItem.MvaPercentual = rte.MvaEntrada;
                    notaEntradaItem.PautaValor = rte.PautaEntrada;
                    notaEntradaItem.IcmsStPercentual = rte.AliquotaIcmsStEntrada;
                    notaEntradaItem.ReducaoIcmsStPercentual = rte.AliquotaReducaoIcmsStEntrada;
                    notaEntradaItem.BaseCalculoIcmsSt = tax2.PrecoBaseCalculoIcmsSt;
                    // As on the outbound item, the stored ICMS-ST amount is the calculator's
                    // PrecoCreditoIcmsStValor.
                    notaEntradaItem.IcmsStValor = tax2.PrecoCreditoIcmsStValor;
                    notaEntradaItem.CstIpi = rte.CstIpiEntrada;
                    notaEntradaItem.IpiPercentual = rte.AliquotaIpiEntrada;
                    notaEntradaItem.IpiValor = tax2.PrecoIpiValor;
                    notaEntradaItem.CstPis = rte.CstPisEntrada;
                    notaEntradaItem.PisPercentual = rte.AliquotaPisEntrada;
                    notaEntradaItem.PisValor = tax2.PrecoPisValor;
                    notaEntradaItem.CstCofins = rte.CstCofinsEntrada;
                    notaEntradaItem.CofinsPercentual = rte.AliquotaCofinsEntrada;
                    notaEntradaItem.CofinsValor = tax2.PrecoCofinsValor;
                    notaEntradaItem.Persisted = true;
                    // Each inbound item is saved inside the loop, before the header totals are
                    // gathered below.
                    em.Save(notaEntradaItem);
                }

                // The totals run after all inbound items are saved and use the same helpers,
                // argument orders and sequence as the outbound header.
                notaEntrada.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(notaEntrada, em);
                notaEntrada.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(notaEntrada, em);
                notaEntrada.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(notaEntrada, em);
                notaEntrada.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(notaEntrada, em);
                notaEntrada.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(notaEntrada, em);
                notaEntrada.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(notaEntrada, em);
                notaEntrada.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(notaEntrada, em);
                notaEntrada.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(notaEntrada, em);
                notaEntrada.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(notaEntrada, em);
                notaEntrada.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(notaEntrada, em);
                notaEntrada.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(notaEntrada, em);
                notaEntrada.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, notaEntrada);
                notaEntrada.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, notaEntrada);
                notaEntrada.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, notaEntrada);
                notaEntrada.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(notaEntrada);
                // The inbound note is also marked Autorizada and tied to the supplier note through
                // ReclassificacaoPrimaryKey.
                notaEntrada.Estado = NotaFiscalPropriaEstado.Autorizada;
                notaEntrada.ReclassificacaoPrimaryKey = notaFiscalFornecedor.PrimaryKey;
                em.Save(notaEntrada);


                // The supplier note is flagged with its own PrimaryKey. This repeats on every pass
                // with the same value, and it is what the guard at the top detects on a later
                // call.
                notaFiscalFornecedor.ReclassificacaoPrimaryKey = notaFiscalFornecedor.PrimaryKey;
                // Only the ReclassificacaoPrimaryKey property is passed to this save, so no other
                // field of the supplier note is written here.
                em.Save(notaFiscalFornecedor,
                    () => notaFiscalFornecedor.ReclassificacaoPrimaryKey
                );
            }
        }
    }
}
