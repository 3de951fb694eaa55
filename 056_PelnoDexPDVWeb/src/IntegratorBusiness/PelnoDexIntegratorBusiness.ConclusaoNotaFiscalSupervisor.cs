/*
 * Turns a closed point-of-sale sale into an own invoice in the management system, and also holds
 * helpers for supervisor release requests, image resizing and stock recalculation.
 * GerarNotaFiscalPropriaByAtendimento checks the attendance, keeps only non-cancelled sale items
 * and takes the CFOP from the first of them. It then gets the invoice header from
 * IniciarNotaFiscalPropria, adds one invoice item per kept sale item, and finishes with
 * ConcluirNotaFiscalPropria. That last step writes the header totals, the invoice, and the new
 * attendance and sale states. Every write goes through the caller's IEntityManager, except the
 * stock recalculation, which opens its own manager on a delayed background task.
 */
using VendaItemVW = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaItemVW;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Business.Enums.Operacao.Liberacao;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Enums.Estoque;
using Veltatec.Data;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Web.Config;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using NotaFiscalPropriaVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaVO;
using VendaVO = PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Copies one sale item's values into a new invoice item and saves it. If no package is
        /// passed, it loads one together with the NCM, CEST and tax-rule paths that the item needs.
        /// </summary>
        public static void IncluirNotaFiscalPropriaItem(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropriaElretec, ProdutoEmbalagemVO produtoEmbalagem, VendaItemVW vendaItemPdv)
        {
            #region Produto Embalagem

            if (produtoEmbalagem == null)
            {
                // The fresh instance is what the path lambdas in the next call refer to. The same
                // template pattern appears in GetSupervisorOperacaoLiberacao. The variable is then
                // overwritten with the loaded package.
                produtoEmbalagem = new ProdutoEmbalagemVO();

                produtoEmbalagem = GetProdutoEmbalagem(em, vendaItemPdv.ProdutoId, Veltatec.Data.Framework.Criteria.ExpressionList.New<object>(() => produtoEmbalagem.Produto.NCM.Id, () => produtoEmbalagem.Produto.NCM.Cest.Id, () => produtoEmbalagem.Produto.Cest.Id, () => produtoEmbalagem.RegraTributaria.Id, () => produtoEmbalagem.RegraTributaria.RegraTributariaNaoContribuinte.Id));
            }

            // Reached when the lookup found nothing. The message identifies the item by product
            // id, description and EAN.
            if (produtoEmbalagem == null)
            {
                throw new InvalidOperationException(string.Format("Produto '{0}' ({1} - EAN: {2}) sem informações suficientes (tributos, preços ou estoque) para venda.", vendaItemPdv.ProdutoId, vendaItemPdv.Descricao, vendaItemPdv.Ean));
            }

            // A tax rule is required, because the line that picks the non-contributor rule
            // dereferences it.
            if (produtoEmbalagem.RegraTributaria == null)
            {
                throw new InvalidOperationException(string.Format("Embalagem '{0}' ({1} - EAN: {2}) com regra tributária inválida.", vendaItemPdv.ProdutoId, vendaItemPdv.Descricao, vendaItemPdv.Ean));
            }

            // The null-conditional operators let a package without a product or NCM yield a null
            // NCM and CEST instead of throwing.
            EfdNcmVO ncm = produtoEmbalagem?.Produto?.NCM;
            // The product's own CEST wins. The NCM's CEST is used only when the product has none.
            EfdCestVO cest = produtoEmbalagem?.Produto?.Cest ?? ncm?.Cest;

            // When a non-contributor rule is set on the package's rule, it is stored on the item
            // instead of the base rule.
            RegraTributariaVO regraTributaria = produtoEmbalagem.RegraTributaria.RegraTributariaNaoContribuinte ?? produtoEmbalagem.RegraTributaria;

            #endregion

            #region Preparar variaveis para serem populadas na Nota Fiscal Propria Item

            // The IPI CST is a fixed code, and the IPI percentage and value are set to zero on the
            // item below.
            EfdCstIpiVO efdCstIpiVO = EntityUtils.NewLoaded<EfdCstIpiVO>("99");

            // The CFOP entity is built from the sale item's own CFOP string. It also selects the
            // accounting account further down.
            EfdCfopVO efdItemCfopVO = NewCfoploLoaded(vendaItemPdv.Cfop);

            // Only the ICMS CST passes through StringUtils.PadLeftZero with width 3 before lookup.
            // The PIS and COFINS CSTs are used exactly as the sale item carries them.
            EfdCstIcmsVO efdCstIcmsVO = EntityUtils.NewLoaded<EfdCstIcmsVO>(StringUtils.PadLeftZero(vendaItemPdv.IcmsCst, 3));
            EfdCstPisVO efdCstPisVO = EntityUtils.NewLoaded<EfdCstPisVO>(vendaItemPdv.PisCst);
            EfdCstCofinsVO efdCstCofinsVO = EntityUtils.NewLoaded<EfdCstCofinsVO>(vendaItemPdv.CofinsCst);

            // The accounting account is resolved from the invoice's company and this item's CFOP.
            PelnoDex.Domain.Entities.Cadastro.Financeiro.ContaContabilVO contaContabil = TributacaoBusiness.GetContaContabil(em, notaFiscalPropriaElretec.Empresa, efdItemCfopVO);
            #endregion

            #region Gravar

            // ICMS, PIS and COFINS figures come straight from the sale item, while ST, IPI,
            // insurance and other expenses are stored as zero. The unit net value reuses the
            // 2-place rounded total. For example, a net total of 10.00 over quantity 3 gives
            // 3.3333333333, so the total field stays consistent with what the unit value was
            // derived from.
            NotaFiscalPropriaItemVO notaFiscalPropriaItemElretec = new NotaFiscalPropriaItemVO
            {
                NotaFiscalPropria = notaFiscalPropriaElretec,
                ProdutoEmbalagem = produtoEmbalagem,
                Cfop = efdItemCfopVO,

                Descricao = vendaItemPdv.Descricao,
                CodigoProduto = Convert.ToString(vendaItemPdv.ProdutoId),
                Unidade = vendaItemPdv.Unidade,
                Ean = vendaItemPdv.Ean,
                Ncm = ncm,
                Cest = cest,
                RegraTributaria = regraTributaria,
                ContaContabil = contaContabil,

                Quantidade = vendaItemPdv.Quantidade,
                ValorUnitarioBruto = vendaItemPdv.ValorUnitarioComercialNF,
                DescontoValor = vendaItemPdv.DescontoValorTotal,
                ValorTotalBruto = vendaItemPdv.ValorBrutoProdutoNF,

                ValorTotalLiquido = MathUtils.RoundD(vendaItemPdv.ValorLiquidoProdutoNF, 2),
                ValorUnitarioLiquido = MathUtils.RoundD(MathUtils.RoundD(vendaItemPdv.ValorLiquidoProdutoNF, 2) / vendaItemPdv.Quantidade, 10),  // Forçar 10 casas decimais para manter precisão

                FreteValor = vendaItemPdv.FreteValor,
                SeguroValor = decimal.Zero,
                OutrasDespesas = decimal.Zero,

                CstIcms = efdCstIcmsVO,
                IcmsPercentual = vendaItemPdv.IcmsAliquota,
                ReducaoIcmsPercentual = vendaItemPdv.IcmsReducaoBaseCalculo,
                BaseCalculoIcms = vendaItemPdv.IcmsValorBaseCalculo,
                IcmsValor = vendaItemPdv.IcmsValor,

                ModalidadeSt = 0,
                MvaPercentual = decimal.Zero,
                PautaValor = decimal.Zero,
                IcmsStPercentual = decimal.Zero,
                ReducaoIcmsStPercentual = decimal.Zero,
                BaseCalculoIcmsSt = decimal.Zero,
                IcmsStValor = decimal.Zero,

                CstIpi = efdCstIpiVO,
                IpiPercentual = decimal.Zero,
                IpiValor = decimal.Zero,

                CstPis = efdCstPisVO,
                PisPercentual = vendaItemPdv.PisAliquota,
                BaseCalculoPis = vendaItemPdv.PisValorBaseCalculo,
                PisValor = vendaItemPdv.PisValor,

                CstCofins = efdCstCofinsVO,
                CofinsPercentual = vendaItemPdv.CofinsAliquota,
                BaseCalculoCofins = vendaItemPdv.CofinsValorBaseCalculo,
                CofinsValor = vendaItemPdv.CofinsValor,
            };

            // The item is flagged before a full save. Unlike the header save in
            // ConcluirNotaFiscalPropria, no property list is given here.
            notaFiscalPropriaItemElretec.Persisted = true;
            em.Save(notaFiscalPropriaItemElretec);

            #endregion
        }

        /// <summary>
        /// Fills the invoice header totals from the sale items and saves only those fields. It then
        /// generates the invoice's bill from the attendance and moves the attendance and the sale
        /// to their issued states.
        /// </summary>
        public static void ConcluirNotaFiscalPropria(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropriaElretec, VendaVO vendaElretec, IList<VendaItemVW> vendaItemPdvCollection)
        {
            // The checks stop with a message naming the sale when the sale, its attendance or the
            // attendance's company is missing.
            if (vendaElretec == null)
            {
                throw new InvalidOperationException("Venda inválida.");
            }

            if (vendaElretec.Atendimento == null)
            {
                throw new InvalidOperationException(string.Format("Venda '{0}' com atendimento inválido.", vendaElretec.Id));
            }

            if (vendaElretec.Atendimento.Empresa == null)
            {
                throw new InvalidOperationException(string.Format("Venda '{0}' com empresa inválida.", vendaElretec.Id));
            }

            // The totals are summed from the collection passed in, not from saved invoice items.
            // An empty collection gives zero for every total.
            decimal icmsValorBaseCalculoTotal = vendaItemPdvCollection.Sum(x => x.IcmsValorBaseCalculo);
            decimal icmsValorTotal = vendaItemPdvCollection.Sum(x => x.IcmsValor);
            decimal pisValorTotal = vendaItemPdvCollection.Sum(x => x.PisValor);
            decimal cofinsValorTotal = vendaItemPdvCollection.Sum(x => x.CofinsValor);
            decimal impostoAprovimadoTotal = vendaItemPdvCollection.Sum(x => x.ImpostoAproximadoValor);
            // Each item adds its price total plus its surcharge, so surcharges land in the
            // products total rather than in other expenses.
            decimal totalProdutosValor = vendaItemPdvCollection.Sum(x => x.PrecoTotal + x.AcrescimoValorTotal);
            //Consolido somente devido a regra que não permite descontos superiores ao valor total.
            decimal descontoValor = vendaItemPdvCollection.Sum(x => x.DescontoValorTotal);
            // ICMS ST, insurance and other expenses are not summed. They are written as zero on
            // the header below.
            decimal freteValor = vendaItemPdvCollection.Sum(x => x.FreteValor);

            // Gravar

            notaFiscalPropriaElretec.BaseCalculoIcmsValor = icmsValorBaseCalculoTotal;
            // The header ICMS ST fields are zeroed to match the items, which also carry no ST.
            notaFiscalPropriaElretec.IcmsValor = icmsValorTotal;
            notaFiscalPropriaElretec.BaseCalculoIcmsStValor = decimal.Zero;
            notaFiscalPropriaElretec.IcmsStValor = decimal.Zero;
            notaFiscalPropriaElretec.PisValor = pisValorTotal;
            notaFiscalPropriaElretec.CofinsValor = cofinsValorTotal;
            notaFiscalPropriaElretec.TotalProdutosValor = totalProdutosValor;
            notaFiscalPropriaElretec.FreteValor = freteValor;
            notaFiscalPropriaElretec.SeguroValor = decimal.Zero;
            notaFiscalPropriaElretec.OutrasDespesasValor = decimal.Zero;
            notaFiscalPropriaElretec.DescontoValor = descontoValor;
            // Products plus freight plus insurance plus other expenses, minus discount. For
            // example, products 100, freight 10 and discount 5 give 105, since the two middle
            // terms are zero.
            notaFiscalPropriaElretec.TotalNotaValor = notaFiscalPropriaElretec.TotalProdutosValor + notaFiscalPropriaElretec.FreteValor + notaFiscalPropriaElretec.SeguroValor + notaFiscalPropriaElretec.OutrasDespesasValor - notaFiscalPropriaElretec.DescontoValor;
            notaFiscalPropriaElretec.TotalImpostoAproximado = impostoAprovimadoTotal;

            // Only the listed properties are written, so the other header fields keep whatever
            // IniciarNotaFiscalPropria saved.
            em.Save(notaFiscalPropriaElretec,
                () => notaFiscalPropriaElretec.BaseCalculoIcmsValor,
                () => notaFiscalPropriaElretec.IcmsValor,
                () => notaFiscalPropriaElretec.BaseCalculoIcmsStValor,
                () => notaFiscalPropriaElretec.IcmsStValor,
                () => notaFiscalPropriaElretec.PisValor,
                () => notaFiscalPropriaElretec.CofinsValor,
                () => notaFiscalPropriaElretec.TotalProdutosValor,
                () => notaFiscalPropriaElretec.FreteValor,
                () => notaFiscalPropriaElretec.SeguroValor,
                () => notaFiscalPropriaElretec.OutrasDespesasValor,
                () => notaFiscalPropriaElretec.DescontoValor,
                () => notaFiscalPropriaElretec.TotalNotaValor,
                () => notaFiscalPropriaElretec.TotalImpostoAproximado);

            // Gravar Fatura de Entradas e Saídas
            NotaFiscalPropriaBusiness.GerarFaturaFromAtendimento(em, vendaElretec.Atendimento, notaFiscalPropriaElretec);

            // A model id of "55" selects the NFe states, and any other model id selects the NFCe
            // states. The same test drives both enums, so the attendance and the sale always
            // agree.
            AtendimentoEstadoEnum estadoAtendimento = notaFiscalPropriaElretec.Modelo.Id == "55" ? AtendimentoEstadoEnum.EncerradoVendaNFe : AtendimentoEstadoEnum.EncerradoVendaNFCe;
            VendaEstadoEnum estadoVenda = notaFiscalPropriaElretec.Modelo.Id == "55" ? VendaEstadoEnum.EmitidaNFe : VendaEstadoEnum.EmitidaNFCe;

            // The attendance is saved before the sale, and each save writes only the changed
            // properties.
            vendaElretec.Atendimento.Estado = estadoAtendimento;
            em.Save(vendaElretec.Atendimento, () => vendaElretec.Atendimento.Estado);

            vendaElretec.Estado = estadoVenda;
            // Linking the invoice to the sale is saved in the same call as the new sale state.
            vendaElretec.NotaFiscalPropria = notaFiscalPropriaElretec;
            em.Save(vendaElretec,
                () => vendaElretec.Estado,
                () => vendaElretec.NotaFiscalPropria);
        }

        /// <summary>
        /// Entry point that builds the full invoice for an attendance. It runs validation, header
        /// creation, one item per non-cancelled sale item, then totals and state changes, all
        /// through the same entity manager.
        /// </summary>
        public static void GerarNotaFiscalPropriaByAtendimento(IEntityManager em, AtendimentoVO atendimentoElretec, VendaVO vendaElretec, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv, NfeVO nfePdv, IList<VendaItemVW> vendaItemPdvCollection, bool isXmlValido)
        {
            // The checks require the attendance, the sale, the operation, the operation's user and
            // the client's person, since each is read when the header arguments are built.
            if (atendimentoElretec == null)
            {
                throw new InvalidOperationException("Atendimento inválido no Sistema Gestor.");
            }

            if (vendaElretec == null)
            {
                throw new InvalidOperationException(string.Format("Atendimento '{0}' não contém venda válida no Sistema Gestor.", atendimentoElretec.Id));
            }

            if (atendimentoElretec.Operacao == null)
            {
                throw new InvalidOperationException(string.Format("Atendimento '{0}' com operação inválida no Sistema Gestor.", atendimentoElretec.Id));
            }

            if (atendimentoElretec.Operacao.Usuario == null)
            {
                throw new InvalidOperationException(string.Format("Atendimento '{0}' com usuário inválido no Sistema Gestor.", atendimentoElretec.Id));
            }

            if (atendimentoElretec.Cliente?.Pessoa == null)
            {
                throw new InvalidOperationException(string.Format("Atendimento '{0}' com cliente inválido no Sistema Gestor.", atendimentoElretec.Id));
            }

            // Verificar se exite algum item válido antes de criar Nota Fiscal
            VendaItemVW[] vendaItemPdvCollectionArray = vendaItemPdvCollection.Where(x => !x.Cancelado).ToArray();
            // If every item is cancelled, no invoice is started at all.
            if (vendaItemPdvCollectionArray.Length == 0)
            {
                throw new InvalidOperationException(string.Format("Atendimento '{0}' não contém itens válidos no Sistema Gestor.", atendimentoElretec.Id));
            }

            // Verificar CFOP Venda (Imp)

            string cfop = vendaItemPdvCollectionArray.FirstOrDefault()?.Cfop;

            // The header CFOP comes only from the first non-cancelled item. Each invoice item
            // still gets its own CFOP from its sale item.
            EfdCfopVO efdCfopVO = GetCfop(em, cfop);

            // Montar Argumentos

            NotaFiscalPropriaArgs notaFiscalPropriaArgs = new NotaFiscalPropriaArgs
            {
                Cfop = efdCfopVO,
                Usuario = atendimentoElretec.Operacao.Usuario,
                DestinatarioPessoa = atendimentoElretec.Cliente.Pessoa,
                Operacao = atendimentoElretec.Operacao,
                UsarPreferenciaBancoDados = true
            };

            // Returns the header that the item loop and the conclusion fill in. The arguments ask
            // for database preferences to be used.
            NotaFiscalPropriaVO notaFiscalPropriaElretec = IniciarNotaFiscalPropria(em, vendaElretec, atendimentoElretec, vendaPdv, nfePdv, notaFiscalPropriaArgs, isXmlValido);

            // Items are added before the conclusion, which then sets the header totals and the
            // sale link.
            foreach (var itemPdv in vendaItemPdvCollectionArray)
            {
                IncluirNotaFiscalPropriaItem(em, notaFiscalPropriaElretec, itemPdv);
            }

            // Passing the filtered array keeps cancelled items out of every header total.
            ConcluirNotaFiscalPropria(em, notaFiscalPropriaElretec, vendaElretec, vendaItemPdvCollectionArray);
        }

        /// <summary>
        /// Scales an image to the requested height and keeps the aspect ratio, using integer
        /// division. For example, an 800-wide, 600-high image at height 300 gives width 300*800/600
        /// = 400. The returned image is a new object that outlives the disposed stream and source,
        /// so the caller owns it.
        /// </summary>
        private static Image ResizeImage(byte[] buffer, int resizeHeight)
        {
            Image image;

            using (var memoryStream = new MemoryStream(buffer))
            using (Image requestImage = Image.FromStream(memoryStream))
            {
                int imageHeight = requestImage.Height;
                int imageWidth = requestImage.Width;

                int height = resizeHeight;
                int width = (height * imageWidth) / imageHeight;

                image = requestImage.GetThumbnailImage(width, height, null, IntPtr.Zero);
            }

            return image;
        }

        /// <summary>
        /// Permite executar a procedure Calcular das Estoque (CALCULAR_ESTOQUE) depois do fechamento de venda fora do procedimento.
        /// </summary>
        public static void ExecuteProcedureCalcularEstoque(VendaVO venda, NotaFiscalPropriaVO notaFiscalPropria = null)
        {
            // Without a sale, attendance or company there is nothing to recalculate, and the call
            // returns without error.
            if (venda?.Atendimento?.Empresa == null)
            {
                return;
            }

            // The work runs on a background task after a 3-second wait. The caller does not wait
            // for it, and it uses its own entity manager rather than any open in the caller.
            TaskUtils.StartNew(async () =>
            {
                await Task.Delay(3000);

                // The packages the sale's items moved are recalculated as sales, or as an own
                // invoice's exit when one was issued.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    // Collects the distinct package ids of the attendance's items. An item without
                    // a package contributes a null id.
                    var atendimentoItem = new AtendimentoItemVO();
                    var embalagens = em.GetAllList<AtendimentoItemVO>(atendimentoItem,
                            ExpressionList.New(() => atendimentoItem.ProdutoEmbalagem.Id),
                            DetachedCriteria.New(() => atendimentoItem.Atendimento.Id == venda.Atendimento.Id))
                        .Select(x => x.ProdutoEmbalagem?.Id).Distinct().ToList();
                    var tipo = notaFiscalPropria != null ? TipoOperacaoEstoqueEnum.SaidaPropriaNFe : TipoOperacaoEstoqueEnum.Vendas;
                    // Recalculation is limited to this company, this attendance, the collected
                    // packages and the single operation type, using the sale date.
                    EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, venda.Atendimento.Empresa, venda.Atendimento.Id, embalagens, new[] { tipo }, null, venda.Data);
                }
            });
        }

        /// <summary>
        /// Loads a release request by id, restricted to the given company, so an id from another
        /// company does not match. The default paths load the answered and released flags plus the
        /// id and name of the answering user and of the supervisor's user.
        /// </summary>
        public static SupervisorOperacaoLiberacaoVO GetSupervisorOperacaoLiberacao(IEntityManager em, double empresaId, double solicitacaoLiberacaoRemotaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacao = new SupervisorOperacaoLiberacaoVO();

            expressions = expressions ?? Veltatec.Data.Framework.Criteria.ExpressionList.New<object>(() => supervisorOperacaoLiberacao.Respondida, () => supervisorOperacaoLiberacao.Liberada, () => supervisorOperacaoLiberacao.UsuarioResposta.Id, () => supervisorOperacaoLiberacao.UsuarioResposta.Nome, () => supervisorOperacaoLiberacao.SupervisorResposta.Usuario.Id, () => supervisorOperacaoLiberacao.SupervisorResposta.Usuario.Nome);

            supervisorOperacaoLiberacao = EntityUtils.GetEntityByCriteria(em, supervisorOperacaoLiberacao, expressions, Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => supervisorOperacaoLiberacao.Id == solicitacaoLiberacaoRemotaId, () => supervisorOperacaoLiberacao.Empresa.Id == empresaId));

            return supervisorOperacaoLiberacao;
        }

        /// <summary>
        /// Creates and saves a request that is neither answered nor released, stamped with the
        /// local current time. Its items are added afterwards with
        /// GerarSupervisorOperacaoLiberacaoItem.
        /// </summary>
        public static SupervisorOperacaoLiberacaoVO GetNewSupervisorOperacaoLiberacao(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, string observacao)
        {
            SupervisorOperacaoLiberacaoVO liberacao = new SupervisorOperacaoLiberacaoVO
            {
                UsuarioRequisitou = usuario,
                Respondida = false,
                Liberada = false,
                Data = DateTime.Now,
                Observacao = observacao,
                Empresa = empresa
            };

            em.Save(liberacao);

            return liberacao;
        }

        public static void GerarSupervisorOperacaoLiberacaoItem(IEntityManager em, SupervisorOperacaoLiberacaoVO operacaoLiberacao, SupervisorTipoOperacaoLiberacao tipoOperacaoLiberacao, string value, string descricao)
        {
            // The stored item type is looked up from the release type enum before the item is
            // built.
            var supervisorTipoOperacaoLiberacaoElretec = SupervisorOperacaoLiberacaoBusiness.GetSupervisorTipoLiberacaoItem(em, tipoOperacaoLiberacao);

            SupervisorOperacaoLiberacaoItemVO item = new SupervisorOperacaoLiberacaoItemVO
            {
                SupervisorTipoLiberacaoItem = supervisorTipoOperacaoLiberacaoElretec,
                Value = value,
                Descricao = descricao,
                SupervisorOperacaoLiberacao = operacaoLiberacao
            };

            // Saves one item linked to the given request, carrying the caller's value and
            // description.
            em.Save(item);
        }
    }
}
