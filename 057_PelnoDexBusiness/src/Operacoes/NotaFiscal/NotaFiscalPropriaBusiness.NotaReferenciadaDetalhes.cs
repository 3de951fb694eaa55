/*
 * Builds a new own NF-e that points to a set of existing notes. It copies their items, recomputes
 * each item's tax rule and taxes, then fills the header totals. The file also lists note details
 * for a sale and for notes that reference a given access key, writes notes' XML to disk in a
 * batch, reads a per-user editing flag, and moves a note to ProntaParaEnvio. Each overload without
 * an entity manager opens its own and disposes it on return. Only the scheduling wrapper also
 * wraps its call in a transaction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Serialization;
using Newtonsoft.Json;
using Veltatec.Base.Utils;
using Veltatec.NFe.Client;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Cadastros.Produto;
using Veltatec.NFe.Business;
using Veltatec.NFe.Url;
using System.Web;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Preferencias.Usuario;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Business.Cadastros.Financeiro;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Checks the input, then puts company, user, recipient and series into args and starts the
        /// new note with IniciarNotaPropria. For each source note it inserts one reference row
        /// holding that note's access key, then saves a copy of each of its items with taxes
        /// recalculated for args.Cfop. Header totals are filled only after all items are saved, the
        /// state is set to Incompleta, and the note is saved and returned. The caller's args object
        /// keeps the values written into it.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalReferenciada(IEntityManager em, UsuarioVO usuario, IList<NotaFiscalPropriaVO> notaFiscalPropriaList, PessoaVO pessoa, NotaFiscalPropriaArgs args)
        {
            // The empty list is rejected first, because First() below would throw
            // InvalidOperationException on an empty list before any clearer message could be
            // given.
            if (notaFiscalPropriaList.Count == 0)
            {
                throw new Exception("Impossível gerar nota fiscal se não conter nenhuma venda na seleção.");
            }
            // The first selected note's company drives the series, tax rule, ledger account and
            // tax regime for the whole new note. Each source note's own Empresa is still used to
            // find its items and to read the PIS/COFINS preference below.
            EmpresaVO empresa = notaFiscalPropriaList.First().Empresa;
            // The sales NF-e series configured for that company becomes the new note's series. An
            // empty value stops generation before the recipient is even checked, so with both
            // missing the series message is the one raised.
            string serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, empresa);
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Série de NFe de vendas não está configurada.");
            }
            // The recipient is checked only after the series lookup has already hit the database.
            if (pessoa == null)
            {
                throw new Exception("Dados do destinatário da nota fiscal não carregados corretamente.");
            }
            // These assignments overwrite whatever the caller placed in these four properties of
            // args; the other fields of args, such as Cfop and Observacao, are used as given.
            args.Empresa = empresa;
            args.Usuario = usuario;
            args.DestinatarioPessoa = pessoa;
            args.Serie = serie;
            // The new header is created from args, and its Cfop and DestinatarioPessoa are read
            // for every item's tax-rule lookup below, so it must exist before the loop.
            NotaFiscalPropriaVO notaFiscalPropria = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, args);
            // The caller's observation is kept aside and written back just before the final save,
            // replacing whatever the header holds in Observacao at that point.
            string observacao = args.Observacao;

            // Each selected note yields one reference row and a copy of all its items. A note
            // listed twice gets two reference rows and its items copied twice, since nothing here
            // removes duplicates.
            foreach (NotaFiscalPropriaVO notaFiscalPropri in notaFiscalPropriaList)
            {
                // The reference row links the new note to the source only through its access key;
                // GetNotaFiscalPropriaDevolucaoDetalhes later finds the new note by matching this
                // key.
                NotaFiscalPropriaReferenciadaVO notaFiscalPropriaReferenciada = new NotaFiscalPropriaReferenciadaVO();
                notaFiscalPropriaReferenciada.NotaFiscalPropria = notaFiscalPropria;
                notaFiscalPropriaReferenciada.Chave = notaFiscalPropri.Chave;
                em.Insert(notaFiscalPropriaReferenciada);

                // The item instance serves as a query template. The expression list picks the
                // columns to load, and the criteria match items by the source note's company,
                // model, series and number rather than by its key or id.
                NotaFiscalPropriaItemVO nota = new NotaFiscalPropriaItemVO();
                IList<NotaFiscalPropriaItemVO> listaNotaFiscalPropria = em.GetAllList(nota, ExpressionList.New(() => nota.ProdutoEmbalagem.Id,
                                                                                     () => nota.ProdutoEmbalagem.Produto.Descricao,
                                                                                     () => nota.ProdutoEmbalagem.Produto.NCM.Id,
                                                                                     () => nota.ProdutoEmbalagem.Produto.NCM.Cest.Id,
                                                                                     () => nota.ProdutoEmbalagem.Produto.Cest.Id,
                                                                                     () => nota.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                                                     () => nota.ProdutoEmbalagem.Ean,
                                                                                     () => nota.ProdutoEmbalagem.RegraTributaria.Id,
                                                                                     () => nota.ProdutoEmbalagem.RegraTributaria.RegraTributariaNaoContribuinte.Id,
                                                                                     () => nota.ProdutoEmbalagem.RegraTributaria.RegraTributariaSimplesNacional.Id,
                                                                                     () => nota.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao,
                                                                                     () => nota.Quantidade,
                                                                                     () => nota.ValorUnitarioBruto,
                                                                                     () => nota.DescontoValor,
                                                                                     () => nota.ValorTotalBruto,
                                                                                     () => nota.ValorTotalLiquido),
                                                          DetachedCriteria.New(() => nota.NotaFiscalPropria.Empresa.Id == notaFiscalPropri.Empresa.Id,
                                                                               () => nota.NotaFiscalPropria.Modelo.Id == notaFiscalPropri.Modelo.Id,
                                                                               () => nota.NotaFiscalPropria.Serie == notaFiscalPropri.Serie,
                                                                               () => nota.NotaFiscalPropria.Numero == notaFiscalPropri.Numero));
                // Every loaded item becomes a new item on the new note. Source items are only
                // read, never changed.
                foreach (NotaFiscalPropriaItemVO item in listaNotaFiscalPropria)
                {
                    NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
                    notaFiscalPropriaItem.NotaFiscalPropria = notaFiscalPropria;

                    // The tax rule is resolved again for this product against the new note's CFOP
                    // and recipient, not copied from the source item. Its exit CSTs and rates feed
                    // both the tax arguments and the stored item fields below.
                    RegraTributariaVO regraTributariaCorreta = TributacaoBusiness.GetRegraTributariaCorreta(em, empresa, item.ProdutoEmbalagem, notaFiscalPropria.Cfop, notaFiscalPropria.DestinatarioPessoa, false);
                    notaFiscalPropriaItem.RegraTributaria = regraTributariaCorreta;
                    // The ledger account uses args.Cfop and the new note's company, and it is
                    // looked up once per item with the same inputs each time.
                    notaFiscalPropriaItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, notaFiscalPropria.Empresa, args.Cfop);

                    notaFiscalPropriaItem.ProdutoEmbalagem = item.ProdutoEmbalagem;
                    notaFiscalPropriaItem.Cfop = args.Cfop;
                    notaFiscalPropriaItem.Descricao = item.ProdutoEmbalagem.Produto.Descricao;
                    // The product code stored on the item is the package id formatted as text, not
                    // a code from the product itself.
                    notaFiscalPropriaItem.CodigoProduto = item.ProdutoEmbalagem.Id.FormatString();
                    notaFiscalPropriaItem.Unidade = item.ProdutoEmbalagem.ProdutoUnidade.Sigla;
                    notaFiscalPropriaItem.Ean = item.ProdutoEmbalagem.Ean;
                    notaFiscalPropriaItem.Ncm = item.ProdutoEmbalagem.Produto.NCM;
                    // The product's own CEST wins. The CEST of its NCM is used only when the
                    // product has none.
                    notaFiscalPropriaItem.Cest = item.ProdutoEmbalagem.Produto.Cest ?? item.ProdutoEmbalagem.Produto.NCM.Cest;
                    notaFiscalPropriaItem.Quantidade = item.Quantidade;
                    notaFiscalPropriaItem.ValorUnitarioBruto = item.ValorUnitarioBruto;
                    notaFiscalPropriaItem.DescontoValor = item.DescontoValor;
                    notaFiscalPropriaItem.ValorTotalBruto = item.ValorTotalBruto;
                    // Quantity, unit price, discount and totals are copied as they stand. The net
                    // unit price below is derived as net total divided by quantity through
                    // Round(10): a net total of 10 over a quantity of 3 gives 3.333…, so unit
                    // times quantity may differ slightly from the copied total.
                    notaFiscalPropriaItem.ValorTotalLiquido = item.ValorTotalLiquido;
                    //Corrigindo divergência de valor unitário dev pajé x dev remessa terceiros
                    notaFiscalPropriaItem.ValorUnitarioLiquido = (item.ValorTotalLiquido / item.Quantidade).Round(10);

                    // Freight, insurance and other expenses are zero on every copied item, and the
                    // tax arguments below also zero them, so none of them enter any tax base.
                    notaFiscalPropriaItem.FreteValor = 0m;
                    notaFiscalPropriaItem.SeguroValor = 0m;
                    notaFiscalPropriaItem.OutrasDespesas = 0m;

                    // The tax input uses the item's net total as PrecoInicial together with the
                    // quantity. The model comes from the source note, the CFOP from the new item,
                    // and every CST and rate from the exit side of the resolved rule.
                    TributacaoArgs impostoArgs = new TributacaoArgs();
                    impostoArgs.PrecoInicial = item.ValorTotalLiquido;
                    impostoArgs.Quantidade = item.Quantidade;
                    impostoArgs.NotaFiscalModelo = notaFiscalPropri.Modelo.Id;
                    impostoArgs.Cfop = notaFiscalPropriaItem.Cfop.Id;
                    impostoArgs.CstIcms = regraTributariaCorreta.CstIcmsSaida.Id;
                    impostoArgs.CstIpi = regraTributariaCorreta.CstIpiSaida.Id;
                    impostoArgs.CstPis = regraTributariaCorreta.CstPisSaida.Id;
                    impostoArgs.CstCofins = regraTributariaCorreta.CstCofinsSaida.Id;
                    impostoArgs.ImpostoFreteValor = 0;
                    impostoArgs.ImpostoFretePercentual = 0;
                    impostoArgs.ImpostoOutrasDespesasValor = 0;
                    impostoArgs.ImpostoOutrasDespesasPercentual = 0;
                    // The discount value and percentage come from the source item and feed the tax
                    // calculation together with the net total above.
                    impostoArgs.ImpostoDescontosValor = item.DescontoValor;
                    impostoArgs.ImpostoDescontosPercentual = item.DescontoPercentual;
                    impostoArgs.ImpostoIcmsPercentual = regraTributariaCorreta.AliquotaIcmsSaida;
                    impostoArgs.ImpostoReducaoIcmsPercentual = regraTributariaCorreta.AliquotaReducaoIcmsSaida;
                    impostoArgs.ImpostoReducaoIcmsStPercentual = regraTributariaCorreta.AliquotaReducaoIcmsStSaida;
                    impostoArgs.ImpostoIcmsCreditoStPercentual = regraTributariaCorreta.AliquotaIcmsStCreditoSaida;
                    impostoArgs.ImpostoIcmsStPercentual = regraTributariaCorreta.AliquotaIcmsStSaida;
                    impostoArgs.ImpostoMvaStPercentual = regraTributariaCorreta.MvaSaida;
                    impostoArgs.ImpostoPautaValor = regraTributariaCorreta.PautaSaida;
                    impostoArgs.ImpostoIpiPercentual = regraTributariaCorreta.AliquotaIpiSaida;
                    impostoArgs.ImpostoPisPercentual = regraTributariaCorreta.AliquotaPisSaida;
                    impostoArgs.ImpostoCofinsPercentual = regraTributariaCorreta.AliquotaCofinsSaida;
                    impostoArgs.IsSomaOutrasDespesasBaseCalculoEntrada = regraTributariaCorreta.IsSomaOutrasDespesasBaseCalculoEntrada;
                    impostoArgs.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida = regraTributariaCorreta.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida;
                    // The PIS/COFINS preference is read for the source note's company on each
                    // item, while the tax regime below comes from the first note's company. With a
                    // single company both refer to the same one.
                    impostoArgs.IsExcluirIcmsDaBaseCalculoPisCofins = PreferenciaEmpresaEFDBusiness.IsExcluirIcmsDaBaseCalculoPisCofins(em, notaFiscalPropri.Empresa);
                    impostoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresa).Id;
                    // CalcularValores turns these inputs into bases and values. On the item, only
                    // the ICMS percentage is taken from its result; the other percentages, MVA and
                    // pauta are copied straight from the rule.
                    var impostoValores = TributacaoBusiness.CalcularValores(impostoArgs);
                    notaFiscalPropriaItem.CstIcms = regraTributariaCorreta.CstIcmsSaida;
                    notaFiscalPropriaItem.IcmsPercentual = impostoValores.ImpostoIcmsPercentual;
                    notaFiscalPropriaItem.ReducaoIcmsPercentual = regraTributariaCorreta.AliquotaReducaoIcmsSaida;
                    notaFiscalPropriaItem.BaseCalculoIcms = impostoValores.ImpostoBaseCalculoIcms;
                    notaFiscalPropriaItem.IcmsValor = impostoValores.ImpostoIcmsValor;
                    notaFiscalPropriaItem.ModalidadeSt = regraTributariaCorreta.ModalidadeStSaida;
                    notaFiscalPropriaItem.MvaPercentual = regraTributariaCorreta.MvaSaida;
                    notaFiscalPropriaItem.PautaValor = regraTributariaCorreta.PautaSaida;
                    notaFiscalPropriaItem.IcmsStPercentual = regraTributariaCorreta.AliquotaIcmsStSaida;
                    notaFiscalPropriaItem.ReducaoIcmsStPercentual = regraTributariaCorreta.AliquotaReducaoIcmsStSaida;
                    notaFiscalPropriaItem.BaseCalculoIcmsSt = impostoValores.ImpostoBaseCalculoIcmsSt;
                    notaFiscalPropriaItem.IcmsStValor = impostoValores.ImpostoIcmsStValor;
                    notaFiscalPropriaItem.BaseCalculoIpi = impostoValores.ImpostoBaseCalculoIpi;
                    notaFiscalPropriaItem.CstIpi = regraTributariaCorreta.CstIpiSaida;
                    notaFiscalPropriaItem.IpiPercentual = regraTributariaCorreta.AliquotaIpiSaida;
                    notaFiscalPropriaItem.IpiValor = impostoValores.ImpostoIpiValor;
                    notaFiscalPropriaItem.BaseCalculoPis = impostoValores.ImpostoBaseCalculoPis;
                    notaFiscalPropriaItem.CstPis = regraTributariaCorreta.CstPisSaida;
                    notaFiscalPropriaItem.PisPercentual = regraTributariaCorreta.AliquotaPisSaida;
                    notaFiscalPropriaItem.PisValor = impostoValores.ImpostoPisValor;
                    notaFiscalPropriaItem.BaseCalculoCofins = impostoValores.ImpostoBaseCalculoCofins;
                    notaFiscalPropriaItem.CstCofins = regraTributariaCorreta.CstCofinsSaida;
                    notaFiscalPropriaItem.CofinsPercentual = regraTributariaCorreta.AliquotaCofinsSaida;
                    notaFiscalPropriaItem.CofinsValor = impostoValores.ImpostoCofinsValor;
                    notaFiscalPropriaItem.Persisted = true;
                    // Each item is saved as soon as it is built, so every item exists before the
                    // totals below are computed.
                    em.Save(notaFiscalPropriaItem);
                }
            }

            // Header totals are filled only after every item of every source note has been saved.
            // Most of these helpers receive the entity manager along with the note.
            notaFiscalPropria.BaseCalculoIcmsValor = GetTotalBaseIcms(notaFiscalPropria, em);
            notaFiscalPropria.IcmsValor = GetTotalIcms(notaFiscalPropria, em);
            notaFiscalPropria.BaseCalculoIcmsStValor = GetTotalBaseIcmsSt(notaFiscalPropria, em);
            notaFiscalPropria.IcmsStValor = GetTotalIcmsSt(notaFiscalPropria, em);
            notaFiscalPropria.BaseCalculoIpiValor = GetTotalBaseIpi(notaFiscalPropria, em);
            notaFiscalPropria.IpiValor = GetTotalIpi(notaFiscalPropria, em);
            notaFiscalPropria.BaseCalculoPisValor = GetTotalBasePis(notaFiscalPropria, em);
            notaFiscalPropria.PisValor = GetTotalPis(notaFiscalPropria, em);
            notaFiscalPropria.BaseCalculoCofinsValor = GetTotalBaseCofins(notaFiscalPropria, em);
            notaFiscalPropria.CofinsValor = GetTotalCofins(notaFiscalPropria, em);
            notaFiscalPropria.TotalProdutosValor = GetTotalProdutos(notaFiscalPropria, em);
            notaFiscalPropria.FreteValor = GetTotalFrete(notaFiscalPropria, em);
            notaFiscalPropria.SeguroValor = GetTotalSeguro(notaFiscalPropria, em);
            notaFiscalPropria.DescontoValor = GetTotalDesconto(notaFiscalPropria, em);
            notaFiscalPropria.OutrasDespesasValor = GetTotalOutrasDespesas(em, notaFiscalPropria);
            notaFiscalPropria.FcpValor = GetTotalFcp(em, notaFiscalPropria);
            notaFiscalPropria.FcpStValor = GetTotalFcpSt(em, notaFiscalPropria);
            // The note total is computed last and is given only the note, after the tax, product,
            // freight, insurance, discount, other-expense and FCP totals above have been set on
            // it.
            notaFiscalPropria.TotalNotaValor = GetTotalNotaValor(notaFiscalPropria);
            // The note is left Incompleta, so it is not yet ready to send; AgendarNoMonitor is
            // what later moves a note to ProntaParaEnvio.
            notaFiscalPropria.Estado = NotaFiscalPropriaEstado.Incompleta;
            notaFiscalPropria.Observacao = observacao;
            em.Save(notaFiscalPropria);
            return notaFiscalPropria;
        }
        /// <summary>
        /// Writes each note's XML under serverPath through GravarDiscoXML with the flags false and
        /// true, passing the list built so far. Null results are skipped, so the returned list
        /// holds, in input order, one entry for each note that produced a result.
        /// </summary>
        public static List<GravarDiscoXMLResult> GravarDiscoPacoteMensalXml(string serverPath, IList<NotaFiscalPropriaVO> notaFiscalPropriaList)
        {
            List<GravarDiscoXMLResult> list = new List<GravarDiscoXMLResult>();
            foreach (NotaFiscalPropriaVO notaFiscalPropria in notaFiscalPropriaList)
            {
                GravarDiscoXMLResult result = GravarDiscoXML(serverPath, notaFiscalPropria, false, true, list);
                if (result != null)
                {
                    list.Add(result);
                }
            }
            return list;
        }

        /// <summary>
        /// Runs the state change in its own entity manager and transaction. Any exception rolls
        /// back and is rethrown, so the caller sees either the committed state or the original
        /// error.
        /// </summary>
        public static void AgendarNoMonitor(NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    NotaFiscalPropriaBusiness.AgendarNoMonitor(em, notaFiscalPropria);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Opens a short-lived entity manager only for this single parameter read and disposes it
        /// on return.
        /// </summary>
        public static bool EditaNotaAutorizada(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return EditaNotaAutorizada(em, empresa, usuario);
            }
        }

        /// <summary>
        /// Reads the user preference coded EditaNotaAutorizada for this company and user, and
        /// returns its text converted by ToBoolean.
        /// </summary>
        public static bool EditaNotaAutorizada(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            string codigoParametro = "EditaNotaAutorizada";
            string parametroConfig = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, codigoParametro, em);
            return parametroConfig.ToBoolean();
        }

        /// <summary>
        /// Opens its own entity manager for the lookup and disposes it when the dictionary is
        /// returned.
        /// </summary>
        public static Dictionary<string, List<DetalheNotaFiscalPropria>> GetNotaFiscalPropriaDetalhes(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetNotaFiscalPropriaDetalhes(em, venda);
            }
        }
        /// <summary>
        /// Finds the notes that match the sale's note by model, number, series and company, then
        /// builds display rows for them. The dictionary always holds exactly one key, Nota Fiscal
        /// Própria, even when no note matches and its list is empty.
        /// </summary>
        public static Dictionary<string, List<DetalheNotaFiscalPropria>> GetNotaFiscalPropriaDetalhes(IEntityManager em, VendaVO venda)
        {
            Dictionary<string, List<DetalheNotaFiscalPropria>> detalhes = new Dictionary<string, List<DetalheNotaFiscalPropria>>();

            NotaFiscalPropriaVO notaFiscalPropriaVO = new NotaFiscalPropriaVO();
            IList<NotaFiscalPropriaVO> listaNotaFiscalPropria = em.GetAllList(notaFiscalPropriaVO, ExpressionList.New(() => notaFiscalPropriaVO.Modelo.Id,
                                                                                                                      () => notaFiscalPropriaVO.Serie,
                                                                                                                      () => notaFiscalPropriaVO.Numero,
                                                                                                                      () => notaFiscalPropriaVO.Chave,
                                                                                                                      () => notaFiscalPropriaVO.DataEmissao,
                                                                                                                      () => notaFiscalPropriaVO.TotalNotaValor,
                                                                                                                      () => notaFiscalPropriaVO.Estado),
                                                                              DetachedCriteria.New(() => notaFiscalPropriaVO.Modelo.Id == venda.NotaFiscalPropria.Modelo.Id,
                                                                                                   () => notaFiscalPropriaVO.Numero == venda.NotaFiscalPropria.Numero,
                                                                                                   () => notaFiscalPropriaVO.Serie == venda.NotaFiscalPropria.Serie,
                                                                                                   () => notaFiscalPropriaVO.Empresa.Id == venda.NotaFiscalPropria.Empresa.Id));
            List<DetalheNotaFiscalPropria> detalhe = new List<DetalheNotaFiscalPropria>();
            foreach (NotaFiscalPropriaVO notaFiscalPropria in listaNotaFiscalPropria)
            {
                // Descricao and DataEmissao are built as ready-to-show text. The date uses
                // day/month/year and 24-hour time, where the slash is the current culture's date
                // separator in .NET format strings.
                detalhe.Add(new DetalheNotaFiscalPropria()
                {
                    PrimaryKey = notaFiscalPropria.PrimaryKey,
                    Descricao = $"Modelo: {notaFiscalPropria.Modelo.Id}, Série: {notaFiscalPropria.Serie}, Número: {notaFiscalPropria.Numero}, Chave: {notaFiscalPropria.Chave}",
                    DataEmissao = $"Emissão: {notaFiscalPropria.DataEmissao.ToString("dd/MM/yyyy HH:mm")}",
                    Situacao = notaFiscalPropria.Estado,
                    Valor = notaFiscalPropria.TotalNotaValor
                });
            }
            detalhes.Add("Nota Fiscal Própria", detalhe);

            return detalhes;
        }

        /// <summary>
        /// Opens its own entity manager for the lookup and disposes it when the dictionary is
        /// returned.
        /// </summary>
        public static Dictionary<string, List<DetalheNotaFiscalPropria>> GetNotaFiscalPropriaDevolucaoDetalhes(NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetNotaFiscalPropriaDevolucaoDetalhes(em, notaFiscalPropria);
            }
        }
        /// <summary>
        /// Finds reference rows whose key equals this note's key, meaning the notes that point to
        /// it, as GerarNotaFiscalReferenciada creates them. It returns display rows for those
        /// referencing notes, including their Operacao.
        /// </summary>
        public static Dictionary<string, List<DetalheNotaFiscalPropria>> GetNotaFiscalPropriaDevolucaoDetalhes(IEntityManager em, NotaFiscalPropriaVO NotaFiscalPropria)
        {
            Dictionary<string, List<DetalheNotaFiscalPropria>> detalhes = new Dictionary<string, List<DetalheNotaFiscalPropria>>();

            NotaFiscalPropriaReferenciadaVO notaReferenciada = new NotaFiscalPropriaReferenciadaVO();
            IList<NotaFiscalPropriaReferenciadaVO> listaNotaFiscalPropriaReferenciada = em.GetAllList(notaReferenciada, ExpressionList.New(() => notaReferenciada.NotaFiscalPropria.Modelo.Id,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.Serie,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.Numero,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.Chave,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.DataEmissao,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.TotalNotaValor,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.Estado,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.Operacao.Id,
                                                                                                                                           () => notaReferenciada.NotaFiscalPropria.Operacao.Empresa.Id),
                                                                              DetachedCriteria.New(() => notaReferenciada.Chave == NotaFiscalPropria.Chave));
            // Unlike the sale lookup, the key Nota Fiscal Própria Devolução is added only when at
            // least one reference exists, so callers get an empty dictionary rather than an empty
            // list when none do.
            if (listaNotaFiscalPropriaReferenciada.Count > 0)
            {
                List<DetalheNotaFiscalPropria> detalhe = new List<DetalheNotaFiscalPropria>();
                foreach (NotaFiscalPropriaReferenciadaVO notaFiscalPropriaReferenciada in listaNotaFiscalPropriaReferenciada)
                {
                    detalhe.Add(new DetalheNotaFiscalPropria()
                    {
                        PrimaryKey = notaFiscalPropriaReferenciada.NotaFiscalPropria.PrimaryKey,
                        Descricao = $"Modelo: {notaFiscalPropriaReferenciada.NotaFiscalPropria.Modelo.Id}, Série: {notaFiscalPropriaReferenciada.NotaFiscalPropria.Serie}, Número: {notaFiscalPropriaReferenciada.NotaFiscalPropria.Numero}, Chave: {notaFiscalPropriaReferenciada.NotaFiscalPropria.Chave}",
                        DataEmissao = $"Emissão: {notaFiscalPropriaReferenciada.NotaFiscalPropria.DataEmissao.ToString("dd/MM/yyyy HH:mm")}",
                        Situacao = notaFiscalPropriaReferenciada.NotaFiscalPropria.Estado,
                        Valor = notaFiscalPropriaReferenciada.NotaFiscalPropria.TotalNotaValor,
                        Operacao = notaFiscalPropriaReferenciada.NotaFiscalPropria.Operacao
                    });
                }
                detalhes.Add("Nota Fiscal Própria Devolução", detalhe);
            }

            return detalhes;
        }

        /// <summary>
        /// Leaves the note for the NF-e monitor to send: it becomes ready to send.
        /// </summary>
        public static void AgendarNoMonitor(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
        {
            // The state is set on the passed object, and Save is given only the Estado expression
            // along with the note.
            notaFiscalPropria.Estado = NotaFiscalPropriaEstado.ProntaParaEnvio;
            em.Save(notaFiscalPropria, () => notaFiscalPropria.Estado);
        }
    }
}
