/*
 * Builds own-issued invoices (NotaFiscalPropriaVO) from three sources: miscellaneous stock exits
 * (SaidaDiversaEstoqueVO), non-fiscal purchases (CompraNaoFiscalVO) and sale reversals tied to an
 * ECF coupon (VendaEstornoVO); it also cancels or voids an existing note. Each Gerar entry point
 * turns its source records into NotaFiscalInterface objects with NotaFiscalItemInterface items and
 * hands the list to GerarNotaFiscalPropria. That method validates and reads its header from the
 * first interface only, starts one note through NotaFiscalPropriaBusiness.IniciarNotaPropria,
 * resolves a tax rule per item, computes taxes with TributacaoBusiness.CalcularValores and saves
 * each item, then totals and saves the note. Every method runs through the IEntityManager passed
 * in, and the ECF path then calls ReferenciarNotaficalVendaEcf to attach the coupon reference.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.ECF;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.Estoque;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Stateless static class: nothing is cached between calls, and every read and write goes
    /// through the IEntityManager argument, so the caller's entity manager decides the scope of
    /// what a failed generation leaves behind.
    /// </summary>
    public static class NotaFiscalBusiness
    {
        /// <summary>
        /// Funçao que gera uma nota fiscal própria por meio de uma instancia de SaidaDiversaEstoqueVO
        /// </summary>
        /// <returns>NotaFiscalPropria</returns>
        public static NotaFiscalPropriaVO GerarSaidaDiversaNotaFiscalPropria(IEntityManager em
            , List<SaidaDiversaEstoqueVO> saidaDiversaEstoqueList
            , NotaFiscalModeloVO modelo, string serie, UsuarioVO usuario
            , PessoaVO destinatario = null, EfdCfopVO cfop = null, string observacao = null)
        {
            #region [...] - Declaração de Variaveis

            //carregando primeiro item da Saida Diversa
            SaidaDiversaEstoqueVO saidaDiversa = saidaDiversaEstoqueList.First();

            //Testar Destinatario
            if (destinatario == null)
            {
                // With no explicit recipient, the Pessoa of the first exit in the list is used,
                // and that one recipient then applies to every exit in the list, even if later
                // exits name someone else.
                if (saidaDiversa.Pessoa != null)
                {
                    destinatario = saidaDiversa.Pessoa;
                }
                else
                {
                    // Raised before any lookup has run, so a missing recipient aborts before the
                    // entity manager is touched.
                    throw new Exception("Saida Diversa sem Destinatário.");
                }
            }

            //vw destinatario
            PessoaVW destinatarioPessoa = new PessoaVW();
            // The empty PessoaVW assigned just above only gives the lambda a typed variable to
            // name the path Endereco.Municipio.Sigla; the loaded view then replaces it. That Sigla
            // is compared with the company's below to choose the CFOP.
            destinatarioPessoa = PessoaBusiness.GetPessoaVW(em, destinatario, ExpressionList.New(() => destinatarioPessoa.Endereco.Municipio.Sigla));

            //carregando empresa
            EmpresaVO empresa = saidaDiversaEstoqueList.First().Empresa;

            //vw empresa
            EmpresaVW empresaFirstVW = new EmpresaVW();
            empresaFirstVW = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(empresa.Id), em,
                ExpressionList.New(() => empresaFirstVW.Endereco.Municipio.Sigla,
                () => empresaFirstVW.PessoaJuridica.Pessoa.Id, () => empresaFirstVW.PessoaJuridica.Pessoa.NomeRazao));

            //buscando CFOP
            if (cfop == null)
            {
                // A CFOP is derived only when the caller did not pass one, and it comes from the
                // tax rule of the first exit's TipoSaida; a caller-supplied CFOP skips this whole
                // lookup and the rule requirement.
                if (saidaDiversa.TipoSaida.RegraTributaria != null)
                {
                    RegraTributariaVO regraTributaria = new RegraTributariaVO();
                    // The rule is reloaded with TributacaoBusiness.RegraTributariaExpressionList
                    // so its CfopSaida and CfopSaidaFora references are filled before their Ids
                    // are read in the criteria below.
                    regraTributaria = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, regraTributaria, TributacaoBusiness.RegraTributariaExpressionList,
                                        DetachedCriteria.New(() => regraTributaria.Id == saidaDiversa.TipoSaida.RegraTributaria.Id));

                    EfdCfopVO cfopVO = new EfdCfopVO();

                    // CfopSaidaFora is chosen only when the recipient has an address with a
                    // municipality and its Sigla differs from the company's. A recipient with no
                    // address or no municipality, or one whose Sigla equals the company's, falls
                    // to CfopSaida.
                    if (destinatarioPessoa.Endereco != null && destinatarioPessoa.Endereco.Municipio != null
                        && empresaFirstVW.Endereco.Municipio.Sigla != destinatarioPessoa.Endereco.Municipio.Sigla)
                    {
                        // IsEntrada and IsForaUF are loaded here because GerarNotaFiscalPropria
                        // reads them from the header CFOP to choose entry or exit rates and the
                        // inside or outside CFOP of each item.
                        cfop = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, cfopVO,
                            ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao, () => cfopVO.IsEntrada, () => cfopVO.IsForaUF),
                            DetachedCriteria.New(() => cfopVO.Id == regraTributaria.CfopSaidaFora.Id));
                    }
                    else
                    {
                        cfop = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, cfopVO,
                            ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao, () => cfopVO.IsEntrada, () => cfopVO.IsForaUF),
                            DetachedCriteria.New(() => cfopVO.Id == regraTributaria.CfopSaida.Id));
                    }

                }
                else
                {
                    // Placeholder {1} prints the TipoSaida object itself and {0} its Id, so the
                    // message shows the type's text followed by the Id in brackets.
                    throw new Exception(string.Format("Regra Tributária não atribuida ao Tipo de Saida ({1}[{0}]).", saidaDiversa.TipoSaida.Id, saidaDiversa.TipoSaida));
                }
            }

            // Turns the optional note into a suffix: a value of "urgente" becomes " - obs:
            // urgente", otherwise it is empty, so it can be appended directly to each interface's
            // Observacao.
            observacao = observacao.IsEmpty() ? string.Empty : " - obs: " + observacao;

            #endregion

            #region [...] - NotaFiscalInterface

            // One interface is built per exit, but GerarNotaFiscalPropria puts the items of all of
            // them into a single note, so passing several exits yields one invoice with their
            // items merged.
            List<NotaFiscalInterface> notaFiscalInterfaceList = new List<NotaFiscalInterface>();
            NotaFiscalInterface notaFiscalInterface;

            //iterando itens de Saida que são referentes a uma unica nota fiscal
            foreach (SaidaDiversaEstoqueVO saidaDiversaEstoque in saidaDiversaEstoqueList)
            {

                // A fresh interface per exit keeps each exit's item list separate while header
                // fields are copied from the shared values computed above.
                notaFiscalInterface = new NotaFiscalInterface();
                notaFiscalInterface.NotaFiscalItemInterfaceList = new List<NotaFiscalItemInterface>();
                notaFiscalInterface.TipoOperacaoFiscal = TipoOperacaoFicalEnum.SaidaDiversaEstoque;
                notaFiscalInterface.Empresa = empresaFirstVW;
                notaFiscalInterface.Usuario = usuario;
                notaFiscalInterface.DestinatarioPessoa = destinatarioPessoa;
                notaFiscalInterface.Modelo = modelo;
                notaFiscalInterface.Cfop = cfop;
                // With exit Id 15 and the suffix above, this reads "Saída Estoque Fiscal Código
                // [15] - obs: urgente"; only the first interface's text reaches the note header.
                notaFiscalInterface.Observacao = string.Format("Saída Estoque Fiscal Código [{0}]{1}", saidaDiversaEstoque.Id, observacao);
                notaFiscalInterface.Serie = serie;
                // GerarNotaFiscalPropria checks this entity on the first interface to decide
                // whether the transfer tax rule applies to every item.
                notaFiscalInterface.EntityOperacaoFiscal = saidaDiversaEstoque;

                SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItemVO = new SaidaDiversaEstoqueItemVO();
                // Items are fetched per exit, filtered by both the exit Id and its company Id; the
                // paths requested cover the packaging, unit, EAN, NCM, CEST and tax rule fields
                // that GerarNotaFiscalPropria reads, so trimming this list would leave those
                // values unloaded there.
                IList<SaidaDiversaEstoqueItemVO> itens = em.GetAllList(saidaDiversaEstoqueItemVO,
                    ExpressionList.New(
                        () => saidaDiversaEstoqueItemVO.Id, () => saidaDiversaEstoqueItemVO.Quantidade, () => saidaDiversaEstoqueItemVO.ValorTotal,
                        () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Descricao, () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Id, () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                        () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Ean, () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.Id, () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.NCM,
                        () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.NCM.Cest, () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.Cest, () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.InformacoesAdicionais,
                        () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.RegraTributaria.Id, () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                        () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaTransferencia),
                    DetachedCriteria.New(() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Id == saidaDiversaEstoque.Id,
                                         () => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Empresa.Id == saidaDiversaEstoque.Empresa.Id));

                //iterando todos os itens da nota fiscal propria
                foreach (SaidaDiversaEstoqueItemVO item in itens)
                {
                    NotaFiscalItemInterface notaFiscalItemInterface = new NotaFiscalItemInterface();
                    notaFiscalItemInterface.Quantidade = item.Quantidade;
                    notaFiscalItemInterface.ProdutoEmbalagem = item.ProdutoEmbalagem;
                    // Exit items carry a single ValorTotal, so gross and net totals are the same
                    // value and both discount fields are set to zero below.
                    notaFiscalItemInterface.ValorTotalBruto = item.ValorTotal;
                    notaFiscalItemInterface.ValorTotalLiquido = item.ValorTotal;
                    // Unit price is derived from the total: ValorTotal 30 with Quantidade 4 gives
                    // 7.5. A zero quantity reaches this division before the quantity check in
                    // GerarNotaFiscalPropria.
                    notaFiscalItemInterface.ValorUnitarioBruto = notaFiscalItemInterface.ValorTotalBruto / notaFiscalItemInterface.Quantidade;
                    notaFiscalItemInterface.DescontoPercentual = decimal.Zero;
                    notaFiscalItemInterface.DescontoValorTotal = decimal.Zero;
                    // Each note item records the source item Id so the invoice line can be traced
                    // back to the stock exit item.
                    notaFiscalItemInterface.Observacao = string.Format("Saida Estoque Fiscal Item Código[{0}] ", item.Id);

                    notaFiscalInterface.NotaFiscalItemInterfaceList.Add(notaFiscalItemInterface);
                }

                // The interface is added even when the exit returned no items; it then contributes
                // nothing to the note.
                notaFiscalInterfaceList.Add(notaFiscalInterface);
            }

            // All exits end up in one note; the returned value is the note saved in state Gerada.
            return NotaFiscalBusiness.GerarNotaFiscalPropria(em, notaFiscalInterfaceList);

            #endregion
        }

        /// <summary>
        /// Funçao que gera uma nota fiscal própria por meio de uma instancia de CompraNaoFiscalVO
        /// </summary>
        /// <returns>NotaFiscalPropria</returns>
        public static NotaFiscalPropriaVO GerarEntradaDiversaNotaFiscalPropria(IEntityManager em
            , List<CompraNaoFiscalVO> entradaDiversaEstoqueList
            , NotaFiscalModeloVO modelo, string serie, UsuarioVO usuario
            , PessoaVO destinatario = null, EfdCfopVO cfop = null, string observacao = null)
        {
            #region [...] - Declaração de Variaveis

            //carregando primeiro item da Entrada Diversa
            CompraNaoFiscalVO entradaDiversa = entradaDiversaEstoqueList.First();

            //Testar Destinatario
            if (destinatario == null)
            {
                // With no explicit recipient, the Pessoa of the first entry's Fornecedor is used
                // for every entry in the list; the Fornecedor itself is dereferenced here, only
                // its Pessoa is tested.
                if (entradaDiversa.Fornecedor.Pessoa != null)
                {
                    destinatario = entradaDiversa.Fornecedor.Pessoa;
                }
                else
                {
                    // Raised before any lookup, so a supplier without a Pessoa aborts the
                    // generation with nothing loaded or written.
                    throw new Exception("Entrada Diversa sem Destinatário.");
                }
            }

            //vw destinatario
            PessoaVW destinatarioPessoa = new PessoaVW();
            // As in the exit flow, the placeholder instance only names the path for the lambda,
            // and the loaded municipality Sigla drives the CFOP choice below.
            destinatarioPessoa = PessoaBusiness.GetPessoaVW(em, destinatario, ExpressionList.New(() => destinatarioPessoa.Endereco.Municipio.Sigla));

            //carregando empresa
            EmpresaVO empresa = entradaDiversaEstoqueList.First().Empresa;

            //vw empresa
            EmpresaVW empresaFirstVW = new EmpresaVW();
            // The first entry's company supplies the issuer for the whole note, loaded with its
            // municipality Sigla and legal-person data.
            empresaFirstVW = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(empresa.Id), em,
                ExpressionList.New(() => empresaFirstVW.Endereco.Municipio.Sigla,
                () => empresaFirstVW.PessoaJuridica.Pessoa.Id, () => empresaFirstVW.PessoaJuridica.Pessoa.NomeRazao));

            //buscando CFOP
            if (cfop == null)
            {
                // The CFOP is derived from the tax rule of the first entry's TipoEntrada only when
                // none was passed by the caller.
                if (entradaDiversa.TipoEntrada.RegraTributaria != null)
                {
                    RegraTributariaVO regraTributaria = new RegraTributariaVO();
                    // Reloading the full rule makes CfopEntrada and CfopEntradaFora available for
                    // the criteria below.
                    regraTributaria = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, regraTributaria, TributacaoBusiness.RegraTributariaExpressionList,
                                        DetachedCriteria.New(() => regraTributaria.Id == entradaDiversa.TipoEntrada.RegraTributaria.Id));

                    EfdCfopVO cfopVO = new EfdCfopVO();

                    // Same rule as the exit flow but on the entry CFOPs: a differing municipality
                    // Sigla picks CfopEntradaFora, while a missing address, a missing municipality
                    // or an equal Sigla picks CfopEntrada.
                    if (destinatarioPessoa.Endereco != null && destinatarioPessoa.Endereco.Municipio != null
                        && empresaFirstVW.Endereco.Municipio.Sigla != destinatarioPessoa.Endereco.Municipio.Sigla)
                    {
                        cfop = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, cfopVO,
                            ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao, () => cfopVO.IsEntrada, () => cfopVO.IsForaUF),
                            DetachedCriteria.New(() => cfopVO.Id == regraTributaria.CfopEntradaFora.Id));
                    }
                    else
                    {
                        cfop = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, cfopVO,
                            ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao, () => cfopVO.IsEntrada, () => cfopVO.IsForaUF),
                            DetachedCriteria.New(() => cfopVO.Id == regraTributaria.CfopEntrada.Id));
                    }

                }
                else
                {
                    // Format prints the TipoEntrada text first and its Id in brackets.
                    throw new Exception(string.Format("Regra Tributária não atribuida ao Tipo de Entrada ({1}[{0}]).", entradaDiversa.TipoEntrada.Id, entradaDiversa.TipoEntrada));
                }
            }

            // Same suffix rule as the exit flow: a non-empty note becomes " - obs: text",
            // otherwise an empty string.
            observacao = observacao.IsEmpty() ? string.Empty : " - obs: " + observacao;

            #endregion

            #region [...] - NotaFiscalInterface

            // One interface per entry, merged by GerarNotaFiscalPropria into a single note.
            List<NotaFiscalInterface> notaFiscalInterfaceList = new List<NotaFiscalInterface>();
            NotaFiscalInterface notaFiscalInterface;

            //iterando itens de CompraNaoFiscalVO que são referentes a uma unica nota fiscal
            foreach (CompraNaoFiscalVO entradaDiversaEstoque in entradaDiversaEstoqueList)
            {
                notaFiscalInterface = new NotaFiscalInterface();
                notaFiscalInterface.NotaFiscalItemInterfaceList = new List<NotaFiscalItemInterface>();
                notaFiscalInterface.TipoOperacaoFiscal = TipoOperacaoFicalEnum.EntradaDiversaEstoque;
                notaFiscalInterface.Empresa = empresaFirstVW;
                notaFiscalInterface.Usuario = usuario;
                notaFiscalInterface.DestinatarioPessoa = destinatarioPessoa;
                notaFiscalInterface.Modelo = modelo;
                notaFiscalInterface.Cfop = cfop;
                // For entry Id 8 with no note this reads "Entrada Estoque Fiscal Código [8]"; only
                // the first interface's text becomes the header observation.
                notaFiscalInterface.Observacao = string.Format("Entrada Estoque Fiscal Código [{0}]{1}", entradaDiversaEstoque.Id, observacao);
                notaFiscalInterface.Serie = serie;
                // The entry set here is what GerarNotaFiscalPropria tests, on the first interface,
                // to look for a transfer tax rule.
                notaFiscalInterface.EntityOperacaoFiscal = entradaDiversaEstoque;

                CompraNaoFiscalItemVO entradaDiversaEstoqueItemVO = new CompraNaoFiscalItemVO();
                // Unlike exit items, purchase items carry separate gross and net totals plus
                // discount and freight values, so all of them are requested together with the
                // product and tax rule paths used later.
                IList<CompraNaoFiscalItemVO> itens = em.GetAllList(entradaDiversaEstoqueItemVO,
                    ExpressionList.New(
                        () => entradaDiversaEstoqueItemVO.Id, () => entradaDiversaEstoqueItemVO.Quantidade, () => entradaDiversaEstoqueItemVO.ValorTotalLiquido,
                        () => entradaDiversaEstoqueItemVO.ValorTotalBruto, () => entradaDiversaEstoqueItemVO.DescontoValor, () => entradaDiversaEstoqueItemVO.DescontoProdutoValor,
                        () => entradaDiversaEstoqueItemVO.FreteValor, () => entradaDiversaEstoqueItemVO.FretePercentual,
                        () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Descricao, () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Id, () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                        () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Ean, () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.Id, () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.NCM,
                        () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.NCM.Cest, () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.Cest, () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.Produto.InformacoesAdicionais,
                        () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.RegraTributaria.Id, () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                        () => entradaDiversaEstoqueItemVO.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaTransferencia),
                    DetachedCriteria.New(() => entradaDiversaEstoqueItemVO.CompraNaoFiscal.Id == entradaDiversaEstoque.Id,
                                         () => entradaDiversaEstoqueItemVO.CompraNaoFiscal.Empresa.Id == entradaDiversaEstoque.Empresa.Id));

                //iterando todos os itens da nota fiscal propria
                foreach (CompraNaoFiscalItemVO item in itens)
                {
                    NotaFiscalItemInterface notaFiscalItemInterface = new NotaFiscalItemInterface();
                    notaFiscalItemInterface.Quantidade = item.Quantidade;
                    notaFiscalItemInterface.ProdutoEmbalagem = item.ProdutoEmbalagem;
                    // Gross and net stay distinct here, so the note item's net unit price can
                    // differ from the gross unit price when a discount exists.
                    notaFiscalItemInterface.ValorTotalBruto = item.ValorTotalBruto;
                    notaFiscalItemInterface.ValorTotalLiquido = item.ValorTotalLiquido;
                    // Unit price comes from the gross total: ValorTotalBruto 100 over Quantidade 8
                    // gives 12.5.
                    notaFiscalItemInterface.ValorUnitarioBruto = notaFiscalItemInterface.ValorTotalBruto / notaFiscalItemInterface.Quantidade;
                    notaFiscalItemInterface.DescontoPercentual = item.DescontoPercentual;
                    notaFiscalItemInterface.DescontoValorTotal = item.DescontoValorTotal;
                    // Freight is copied onto the note item, but the tax arguments built in
                    // GerarNotaFiscalPropria pass zero freight, so it does not enter the tax bases
                    // computed there.
                    notaFiscalItemInterface.FreteValor = item.FreteValor;
                    notaFiscalItemInterface.Observacao = string.Format("Entrada Estoque Fiscal Item Código[{0}] ", item.Id);

                    notaFiscalInterface.NotaFiscalItemInterfaceList.Add(notaFiscalItemInterface);
                }

                notaFiscalInterfaceList.Add(notaFiscalInterface);
            }

            // All entries become one note in state Gerada.
            return NotaFiscalBusiness.GerarNotaFiscalPropria(em, notaFiscalInterfaceList);

            #endregion
        }

        #region [...] - Informações Adicionais

        /// <summary>
        /// Called only for the first interface of a list, so later interfaces are never checked;
        /// the first missing field found, in the order below, raises its message and stops
        /// generation before any note is started.
        /// </summary>
        private static void ValidaEstoqueFiscal(NotaFiscalInterface notaFiscalInterface)
        {
            if (notaFiscalInterface.Modelo == null)
            {
                throw new Exception("Não foi definido um modelo.");
            }

            // A series that IsEmpty reports as empty counts as missing, so an empty string is
            // rejected, not only an absent value.
            if (notaFiscalInterface.Serie.IsEmpty())
            {
                throw new Exception("Não foi definido uma série.");
            }

            if (notaFiscalInterface.Cfop == null)
            {
                throw new Exception("Não foi definido um CFOP.");
            }

            if (notaFiscalInterface.DestinatarioPessoa == null)
            {
                throw new Exception("Não foi definido um destinatário.");
            }
        }

        #endregion

        #region [...] - Financeiro NotaFiscalPropria

        /// <summary>
        /// Cancela uma nota emitida. Caso a nota não esteja emitida, a mesma será inutilizada.
        /// Caso a nota não possua os dados necessários para cancelar ou inutilizar será retornado a mensagem de erro.
        /// </summary>
        /// <param name="em">EntityManager</param>
        /// <param name="notaFiscalPropria">Nota Fiscal Propria a Ser Cancelada</param>
        /// <param name="usuario">Usuario que vai Cancelar a Nota</param>
        /// <param name="serverPath">Caminho dos Arquivo NotaFiscalPropria.</param>
        /// <returns>Resultado da Operação</returns>
        public static string CancelarNotaFiscalPropria(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, UsuarioVO usuario, string serverPath)
        {
            // The note is reloaded with NotaFiscalPropriaExpressionList so Estado and Chave
            // reflect stored data rather than whatever the caller's instance holds.
            notaFiscalPropria = Veltatec.Data.Utils.EntityUtils.FillEntity(notaFiscalPropria, em, NotaFiscalPropriaBusiness.NotaFiscalPropriaExpressionList);

            #region [...] - Cancelar ou Inutilizar

            //Se estiver emitida, cancela.
            if (notaFiscalPropria.Estado == PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Autorizada)
            {
                // Only an authorized note is cancelled; the string returned by CancelarNota is
                // passed straight back to the caller.
                return NotaFiscalPropriaBusiness.CancelarNota(em, notaFiscalPropria, usuario, serverPath);
            }
            //Se já estiver cancelada, avisa.
            else if (notaFiscalPropria.Estado == PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Cancelada)
            {
                // An already cancelled note is left untouched and the message quotes its Chave.
                return "A nota fiscal [" + notaFiscalPropria.Chave + "] já está cancelada.";
            }
            //Se não foi emitida, inutiliza
            else
            {
                // Every other state, including Gerada as set by GerarNotaFiscalPropria, goes to
                // InutilizarNota instead of cancellation.
                return NotaFiscalPropriaBusiness.InutilizarNota(em, notaFiscalPropria, usuario, serverPath);
            }

            #endregion

        }

        #endregion

        #region [...] - GERAR NOTAS FISCAIS EMITIDAS POR ECF
        /// <summary>
        /// Gera uma nota fiscal propria da venda através da referencia de uma venda estornada.
        /// </summary>
        /// <param name="em">EntityManager</param>
        /// <param name="usuario">Usuario que a nota esta sendo Gerada</param>
        /// <param name="vendaEstorno">Venda que foi estornada</param>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropriaVendaEcf(IEntityManager em, UsuarioVO usuario, VendaEstornoVO vendaEstorno)
        {
            // Declaração de variáveis
            List<VendaEstornoItemVO> vendaEstornoItem = GetDevolucaoItem(vendaEstorno, em);
            // The issuing company is that of the original sale, not of the reversal record.
            EmpresaVO empresa = vendaEstorno.Venda.Empresa;

            NotaFiscalModeloVO modelo = new NotaFiscalModeloVO();
            // Only the Id of model "55" is loaded; if no such row exists the model is null and
            // ValidaEstoqueFiscal rejects the interface.
            modelo = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, modelo,
                                ExpressionList.New(() => modelo.Id),
                                //Carregando modelo 55
                                DetachedCriteria.New(() => modelo.Id == "55"));

            // The series comes from the company's EFD preferences for sales.
            string serieNFe = PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, empresa, false);

            #region [...] -  Notafiscal interface
            List<NotaFiscalInterface> notaFiscalInterfaceList = new List<NotaFiscalInterface>();
            // A reversal produces exactly one interface, so every reversed item lands on the same
            // note.
            NotaFiscalInterface notaFiscalInterface = new NotaFiscalInterface();
            notaFiscalInterface.NotaFiscalItemInterfaceList = new List<NotaFiscalItemInterface>();
            notaFiscalInterface.TipoOperacaoFiscal = TipoOperacaoFicalEnum.EstornoVendaEcf;
            EmpresaVW empresaVW = new EmpresaVW();
            notaFiscalInterface.Empresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(empresa.Id), em,
                                                                        ExpressionList.New(
                                                                        () => empresaVW.Endereco.Municipio.Sigla,
                                                                        () => empresaVW.PessoaJuridica.Pessoa.Id,
                                                                        () => empresaVW.PessoaJuridica.Pessoa.NomeRazao));
            notaFiscalInterface.Usuario = usuario;
            // Recipient and CFOP are taken from the reversal record as is; no PessoaVW lookup or
            // CFOP derivation happens here, so a missing CFOP or recipient is only caught by
            // ValidaEstoqueFiscal.
            notaFiscalInterface.DestinatarioPessoa = vendaEstorno.Pessoa;
            notaFiscalInterface.Modelo = modelo;
            notaFiscalInterface.Cfop = vendaEstorno.Cfop;
            // EntityOperacaoFiscal is never set on this interface, so GerarNotaFiscalPropria skips
            // both transfer-rule branches and uses each packaging's own tax rule.
            notaFiscalInterface.Observacao = string.Format("Venda Estorno Código [{0}]", vendaEstorno.Operacao.Id);
            notaFiscalInterface.Serie = serieNFe;

            //iterando itens 
            foreach (VendaEstornoItemVO item in vendaEstornoItem)
            {
                NotaFiscalItemInterface notaFiscalItemInterface = new NotaFiscalItemInterface();
                notaFiscalItemInterface.Quantidade = item.Quantidade;
                notaFiscalItemInterface.ProdutoEmbalagem = item.AtendimentoItem.ProdutoEmbalagem;
                // Values are prorated by the returned share of the original item, multiplying
                // before dividing: ValorTotalBruto 200 for 10 units with 3 returned gives 200 * 3
                // / 10 = 60.
                notaFiscalItemInterface.ValorTotalBruto = item.AtendimentoItem.ValorTotalBruto * item.Quantidade / item.AtendimentoItem.Quantidade;
                // Net total is prorated the same way, for example 180 * 3 / 10 = 54.
                notaFiscalItemInterface.ValorTotalLiquido = item.AtendimentoItem.ValorTotalLiquido * item.Quantidade / item.AtendimentoItem.Quantidade;
                // Unit price of the returned share: 60 / 3 = 20, matching the original 200 / 10.
                notaFiscalItemInterface.ValorUnitarioBruto = notaFiscalItemInterface.ValorTotalBruto / notaFiscalItemInterface.Quantidade;
                // The percentage is a ratio, so it is copied unchanged instead of prorated.
                notaFiscalItemInterface.DescontoPercentual = item.AtendimentoItem.DescontoPercentual;
                // Discount value is prorated like the totals: a discount of 20 on 10 units with 3
                // returned gives 6.
                notaFiscalItemInterface.DescontoValorTotal = item.AtendimentoItem.DescontoValorTotal * item.Quantidade / item.AtendimentoItem.Quantidade;
                notaFiscalItemInterface.Observacao = string.Format("Venda Estorno Item Código[{0}] ", item.Id);

                notaFiscalInterface.NotaFiscalItemInterfaceList.Add(notaFiscalItemInterface);
            }

            notaFiscalInterfaceList.Add(notaFiscalInterface);
            #endregion

            // The note is generated and saved first; referencing the coupon then edits and saves
            // it again.
            NotaFiscalPropriaVO notaFiscalPropria = GerarNotaFiscalPropria(em, notaFiscalInterfaceList);
            NotaFiscalPropriaVO notaFiscalPropriaReferenciada = NotaFiscalBusiness.ReferenciarNotaficalVendaEcf(em, notaFiscalPropria, vendaEstorno.Venda);

            return notaFiscalPropriaReferenciada;
        }

        /// <summary>
        /// Gera uma nota fiscal com base em uma lista de interfaces de nota fiscal,
        /// contendo informações de empresa, usuário, cliente, operação e itens.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalPropria(IEntityManager em, List<NotaFiscalInterface> notaFiscalInterfaceList)
        {
            // Header data, validation and the NF-e message all come from the first interface; an
            // empty list makes First throw InvalidOperationException before anything is created.
            NotaFiscalInterface notaFiscalInterface = notaFiscalInterfaceList.First();
            NotaFiscalBusiness.ValidaEstoqueFiscal(notaFiscalInterface);
            string observacao = notaFiscalInterface.Observacao;

            // The company's NF-e message, when one exists, is put before the operation text with a
            // newline, e.g. message text, then "\n", then "Venda Estorno Código [42]".
            MensagemNFeVO mensagemNFe = PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetMensagemNFe(em,
                                                notaFiscalInterface.Empresa, false);

            if (mensagemNFe != null)
            {
                observacao = mensagemNFe.Observacao + "\n" + observacao;
            }


            // Issue, posting and exit dates all come from the clock at generation time; nothing
            // from the source records is used for them.
            NotaFiscalPropriaArgs notaFiscalPropriaArgs = new NotaFiscalPropriaArgs
            {
                Modelo = notaFiscalInterface.Modelo,
                Serie = notaFiscalInterface.Serie,
                Cfop = notaFiscalInterface.Cfop,
                DestinatarioPessoa = notaFiscalInterface.DestinatarioPessoa,
                Empresa = notaFiscalInterface.Empresa,
                Usuario = notaFiscalInterface.Usuario,
                Observacao = observacao,
                DataEmissao = DateTime.Now,
                DataLancamento = DateTime.Now,
                DataSaida = DateTime.Now,
                HoraSaida = DateTime.Now.TimeOfDay
            };

            // The note header is created once; every item below points to this same instance,
            // whichever interface it came from.
            NotaFiscalPropriaVO notaFiscalPropria = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, notaFiscalPropriaArgs);

            // These locals are declared once and overwritten on every item, so no value carries
            // over on purpose; each item sets its own.
            string tributacaoInformacoesAdicionais;
            NotaFiscalPropriaItemVO notaFiscalItem;
            SaidaDiversaEstoqueVO saidaDiversaEstoque;
            TributacaoArgs tributacaoArgs;
            TributacaoResult tributacaoResult;
            CompraNaoFiscalVO entradaDiversaEstoque;

            foreach (NotaFiscalInterface itemNotaFiscalInterface in notaFiscalInterfaceList)
            {
                foreach (NotaFiscalItemInterface item in itemNotaFiscalInterface.NotaFiscalItemInterfaceList)
                {
                    // Zero or negative quantities abort generation; by then the note has been
                    // started and earlier items have already gone through em.Save.
                    if (item.Quantidade <= 0)
                    {
                        throw new Exception("Não é possível completar a Operação. Item com quantidade 0.");
                    }

                    // Additional product information is looked up for the first interface's
                    // company and becomes the item's observation.
                    tributacaoInformacoesAdicionais = ProdutoBusiness.GetProdutoInformacoesAdicionais(em, notaFiscalInterface.Empresa,
                        item.ProdutoEmbalagem);

                    notaFiscalItem = new NotaFiscalPropriaItemVO();
                    notaFiscalItem.Observacao = tributacaoInformacoesAdicionais;
                    notaFiscalItem.NotaFiscalPropria = notaFiscalPropria;
                    notaFiscalItem.ProdutoEmbalagem = item.ProdutoEmbalagem;
                    notaFiscalItem.Descricao = notaFiscalItem.ProdutoEmbalagem.Descricao;
                    // The product code printed on the invoice is the packaging Id, formatted as a
                    // string.
                    notaFiscalItem.CodigoProduto = FormaterUtils.FormatString(notaFiscalItem.ProdutoEmbalagem.Id);
                    notaFiscalItem.Unidade = notaFiscalItem.ProdutoEmbalagem.ProdutoUnidade.Sigla;
                    notaFiscalItem.Ean = notaFiscalItem.ProdutoEmbalagem.Ean;
                    notaFiscalItem.Ncm = item.ProdutoEmbalagem.Produto.NCM;
                    // The product's own CEST takes precedence; only when it is null is the NCM's
                    // CEST used.
                    notaFiscalItem.Cest = notaFiscalItem.ProdutoEmbalagem.Produto.Cest ?? notaFiscalItem.ProdutoEmbalagem.Produto.NCM.Cest;
                    notaFiscalItem.Quantidade = item.Quantidade;
                    // Unit and total gross values are rounded to 10 decimal places, while net
                    // values keep the precision passed in.
                    notaFiscalItem.ValorUnitarioBruto = item.ValorUnitarioBruto.Round(10); //Fazendo a Arredondagem para Filtrar o Rateio de Valores em NF-e.
                    notaFiscalItem.DescontoValor = item.DescontoValorTotal;
                    notaFiscalItem.ValorTotalBruto = item.ValorTotalBruto.Round(10); //Fazendo a Arredondagem para Filtrar o Rateio de Valores em NF-e.
                    notaFiscalItem.ValorTotalLiquido = item.ValorTotalLiquido;
                    notaFiscalItem.FreteValor = item.FreteValor;
                    // Net unit price is net total over quantity, rounded the same way: 90 over 4
                    // gives 22.5.
                    notaFiscalItem.ValorUnitarioLiquido = (notaFiscalItem.ValorTotalLiquido / notaFiscalItem.Quantidade).Round(10);
                    notaFiscalItem.OutrasDespesas = decimal.Zero;

                    // The rule starts as null so the transfer lookups below can leave it unset and
                    // fall through to the packaging rule.
                    RegraTributariaVO regraTributaria = null;

                    // The transfer rule applies only when the first interface's entity is an exit
                    // whose TipoSaida links to an entry type; the null-conditional chain makes a
                    // missing TipoSaida or link fall through.
                    if ((saidaDiversaEstoque = notaFiscalInterface.EntityOperacaoFiscal as SaidaDiversaEstoqueVO) != null
                        && saidaDiversaEstoque.TipoSaida?.TipoEntradaDiversaEstoque?.Id != null)
                    {
                        regraTributaria = TributacaoBusiness.GetRegraTributariaCorretaSaidaDiversaEstoqueTransferencia(em, item.ProdutoEmbalagem, saidaDiversaEstoque);
                    }
                    else if ((entradaDiversaEstoque = notaFiscalInterface.EntityOperacaoFiscal as CompraNaoFiscalVO) != null
                             && entradaDiversaEstoque.TipoEntrada?.TipoSaidaDiversaEstoque?.Id != null) 
                    {
                        regraTributaria = TributacaoBusiness.GetRegraTributariaCorretaCompraNaoFiscalTranferencia(em, item.ProdutoEmbalagem, entradaDiversaEstoque);
                    }

                    // Reached when the note is not a transfer or when the transfer lookup found no
                    // rule.
                    if (regraTributaria == null)
                    {
                        // The packaging's rule is filled with its Id, devolution Id and linked
                        // non-contributor and Simples Nacional rule Ids; the instance is then
                        // replaced by GetRegraTributariaCorreta below.
                        regraTributaria = Veltatec.Data.Utils.EntityUtils.FillEntity(item.ProdutoEmbalagem.RegraTributaria, em,
                        ExpressionList.New(() => regraTributaria.Id, () => regraTributaria.IdRegraTributariaDevolucao
                            , () => regraTributaria.RegraTributariaNaoContribuinte.Id, () => regraTributaria.RegraTributariaSimplesNacional.Id));

                        // A devolution CFOP on the item's own interface requires the packaging
                        // rule to name a devolution rule, otherwise generation stops with the rule
                        // and packaging identified.
                        if (itemNotaFiscalInterface.Cfop.IsDevolucao && !regraTributaria.IdRegraTributariaDevolucao.HasValue)
                        {
                            throw new Exception(string.Format("Regra Tributária de Devolução não atribuida à Regra Tributária de código [{0}] vinculada ao Produto Embalagem [{1}][{2}].",
                                                                item.ProdutoEmbalagem.RegraTributaria.Id, item.ProdutoEmbalagem.Descricao, item.ProdutoEmbalagem.Id));
                        }

                        // The final rule depends on company, packaging, the note's CFOP and
                        // recipient; the note header values are used here, not the interface's.
                        regraTributaria = TributacaoBusiness.GetRegraTributariaCorreta(em,
                                                    itemNotaFiscalInterface.Empresa, item.ProdutoEmbalagem, notaFiscalPropria.Cfop, notaFiscalPropria.DestinatarioPessoa, false);
                    }

                    // If neither path produced a rule the product cannot be taxed; {0:0} prints
                    // the product Id without decimals.
                    if (regraTributaria == null)
                    {
                        throw new Exception(string.Format("Produto sem regra tributária. Produto [{0:0}]{1}.", item.ProdutoEmbalagem.Produto.Id, notaFiscalItem.ProdutoEmbalagem.Descricao));
                    }

                    // Tax arguments start from the rounded gross unit price; freight, other
                    // expenses and discount percentage are passed as zero, so only the discount
                    // value adjusts the bases.
                    tributacaoArgs = new TributacaoArgs();
                    // The regime is read from the company's EFD preferences on every item rather
                    // than once per note.
                    tributacaoArgs.RegimeFiscal = PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, notaFiscalInterface.Empresa, false).Id;
                    tributacaoArgs.PrecoInicial = notaFiscalItem.ValorUnitarioBruto;
                    tributacaoArgs.PrecoVendaSugerido = notaFiscalItem.ValorUnitarioBruto;
                    tributacaoArgs.Quantidade = notaFiscalItem.Quantidade;
                    tributacaoArgs.ImpostoDescontosValor = notaFiscalItem.DescontoValor;
                    tributacaoArgs.ImpostoFreteValor = decimal.Zero;
                    tributacaoArgs.ImpostoFretePercentual = decimal.Zero;
                    tributacaoArgs.ImpostoOutrasDespesasValor = decimal.Zero;
                    tributacaoArgs.ImpostoOutrasDespesasPercentual = decimal.Zero;
                    tributacaoArgs.ImpostoDescontosValor = notaFiscalItem.DescontoValor;
                    tributacaoArgs.ImpostoDescontosPercentual = decimal.Zero;
                    tributacaoArgs.IsSomaOutrasDespesasBaseCalculoEntrada = regraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada;
                    tributacaoArgs.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida = regraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida;
                    tributacaoArgs.IsExcluirIcmsDaBaseCalculoPisCofins = PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.IsExcluirIcmsDaBaseCalculoPisCofins(em, notaFiscalPropria.Empresa);

                    // Stored before the branch so the item always keeps the rule it was taxed
                    // with.
                    notaFiscalItem.RegraTributaria = regraTributaria;

                    // Entry or exit is decided once by the header CFOP's IsEntrada, so every item
                    // of the note follows the same direction.
                    if (notaFiscalPropriaArgs.Cfop.IsEntrada) // SE FOR CFOP ENTRADA
                    {
                        // In the entry branch the rates go in first and CalcularValores runs
                        // before the item CFOP is chosen.
                        tributacaoArgs.ImpostoIcmsPercentual = regraTributaria.AliquotaIcmsEntrada;
                        tributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
                        tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStEntrada;
                        tributacaoArgs.ImpostoIcmsStPercentual = regraTributaria.AliquotaIcmsStEntrada;
                        tributacaoArgs.ImpostoMvaStPercentual = regraTributaria.MvaEntrada;
                        tributacaoArgs.ImpostoPautaValor = regraTributaria.PautaEntrada;
                        tributacaoArgs.ImpostoIpiPercentual = regraTributaria.AliquotaIpiEntrada;
                        tributacaoArgs.ImpostoPisPercentual = regraTributaria.AliquotaPisEntrada;
                        tributacaoArgs.ImpostoCofinsPercentual = regraTributaria.AliquotaCofinsEntrada;

                        tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                        // The item CFOP follows the header CFOP's IsForaUF flag: false picks the
                        // rule's CfopEntrada, true picks CfopEntradaFora.
                        if (!notaFiscalPropriaArgs.Cfop.IsForaUF)
                        {
                            notaFiscalItem.Cfop = regraTributaria.CfopEntrada;
                        }
                        else
                        {
                            notaFiscalItem.Cfop = regraTributaria.CfopEntradaFora;
                        }

                        notaFiscalItem.CstIcms = regraTributaria.CstIcmsEntrada;
                        // Only the ICMS rate comes from the calculation result; the other rates
                        // shown on the item are copied from the rule.
                        notaFiscalItem.IcmsPercentual = tributacaoResult.ImpostoIcmsPercentual;
                        notaFiscalItem.ReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
                        notaFiscalItem.BaseCalculoIcms = tributacaoResult.ImpostoBaseCalculoIcms;
                        notaFiscalItem.IcmsValor = tributacaoResult.ImpostoIcmsValor;

                        notaFiscalItem.ModalidadeSt = regraTributaria.ModalidadeStEntrada;
                        notaFiscalItem.MvaPercentual = regraTributaria.MvaEntrada;
                        notaFiscalItem.PautaValor = regraTributaria.PautaEntrada;
                        notaFiscalItem.IcmsStPercentual = regraTributaria.AliquotaIcmsStEntrada;
                        notaFiscalItem.ReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStEntrada;
                        notaFiscalItem.BaseCalculoIcmsSt = tributacaoResult.ImpostoBaseCalculoIcmsSt;
                        notaFiscalItem.IcmsStValor = tributacaoResult.ImpostoIcmsStValor;

                        notaFiscalItem.BaseCalculoIpi = tributacaoResult.ImpostoBaseCalculoIpi;
                        notaFiscalItem.CstIpi = regraTributaria.CstIpiEntrada;
                        notaFiscalItem.IpiPercentual = regraTributaria.AliquotaIpiEntrada;
                        notaFiscalItem.IpiValor = tributacaoResult.ImpostoIpiValor;

                        notaFiscalItem.BaseCalculoPis = tributacaoResult.ImpostoBaseCalculoPis;
                        notaFiscalItem.CstPis = regraTributaria.CstPisEntrada;
                        notaFiscalItem.PisPercentual = regraTributaria.AliquotaPisEntrada;
                        notaFiscalItem.PisValor = tributacaoResult.ImpostoPisValor;

                        notaFiscalItem.BaseCalculoCofins = tributacaoResult.ImpostoBaseCalculoCofins;
                        notaFiscalItem.CstCofins = regraTributaria.CstCofinsEntrada;
                        notaFiscalItem.CofinsPercentual = regraTributaria.AliquotaCofinsEntrada;
                        notaFiscalItem.CofinsValor = tributacaoResult.ImpostoCofinsValor;
                    }
                    else  // SE FOR CFOP SAIDA
                    {
                        // The exit branch picks inside or outside values as one set, rates for the
                        // calculation and CST, MVA, pauta and percentages for the item, all keyed
                        // on the header's IsForaUF.
                        if (!notaFiscalPropriaArgs.Cfop.IsForaUF)
                        {
                            notaFiscalItem.Cfop = regraTributaria.CfopSaida;

                            tributacaoArgs.ImpostoIcmsPercentual = regraTributaria.AliquotaIcmsSaida;
                            tributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                            tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                            tributacaoArgs.ImpostoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                            tributacaoArgs.ImpostoMvaStPercentual = regraTributaria.MvaSaida;
                            tributacaoArgs.ImpostoPautaValor = regraTributaria.PautaSaida;
                            tributacaoArgs.ImpostoIpiPercentual = regraTributaria.AliquotaIpiSaida;
                            tributacaoArgs.ImpostoPisPercentual = regraTributaria.AliquotaPisSaida;
                            tributacaoArgs.ImpostoCofinsPercentual = regraTributaria.AliquotaCofinsSaida;

                            notaFiscalItem.CstIcms = regraTributaria.CstIcmsSaida;
                            notaFiscalItem.ReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                            notaFiscalItem.ModalidadeSt = regraTributaria.ModalidadeStSaida;
                            notaFiscalItem.MvaPercentual = regraTributaria.MvaSaida;
                            notaFiscalItem.PautaValor = regraTributaria.PautaSaida;
                            notaFiscalItem.IcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                            notaFiscalItem.ReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                            notaFiscalItem.CstIpi = regraTributaria.CstIpiSaida;
                            notaFiscalItem.IpiPercentual = regraTributaria.AliquotaIpiSaida;
                            notaFiscalItem.CstPis = regraTributaria.CstPisSaida;
                            notaFiscalItem.PisPercentual = regraTributaria.AliquotaPisSaida;
                            notaFiscalItem.CstCofins = regraTributaria.CstCofinsSaida;
                            notaFiscalItem.CofinsPercentual = regraTributaria.AliquotaCofinsSaida;
                        }
                        else
                        {
                            notaFiscalItem.Cfop = regraTributaria.CfopSaidaFora;

                            tributacaoArgs.ImpostoIcmsPercentual = regraTributaria.AliquotaIcmsSaidaFora;
                            tributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaidaFora;
                            tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaidaFora;
                            tributacaoArgs.ImpostoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaidaFora;
                            tributacaoArgs.ImpostoMvaStPercentual = regraTributaria.MvaSaidaFora;
                            tributacaoArgs.ImpostoPautaValor = regraTributaria.PautaSaidaFora;
                            tributacaoArgs.ImpostoIpiPercentual = regraTributaria.AliquotaIpiSaidaFora;
                            tributacaoArgs.ImpostoPisPercentual = regraTributaria.AliquotaPisSaidaFora;
                            tributacaoArgs.ImpostoCofinsPercentual = regraTributaria.AliquotaCofinsSaidaFora;

                            notaFiscalItem.CstIcms = regraTributaria.CstIcmsSaidaFora;
                            notaFiscalItem.ReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaidaFora;
                            notaFiscalItem.ModalidadeSt = regraTributaria.ModalidadeStSaidaFora;
                            notaFiscalItem.MvaPercentual = regraTributaria.MvaSaidaFora;
                            notaFiscalItem.PautaValor = regraTributaria.PautaSaidaFora;
                            notaFiscalItem.IcmsStPercentual = regraTributaria.AliquotaIcmsStSaidaFora;
                            notaFiscalItem.ReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaidaFora;
                            notaFiscalItem.CstIpi = regraTributaria.CstIpiSaidaFora;
                            notaFiscalItem.IpiPercentual = regraTributaria.AliquotaIpiSaidaFora;
                            notaFiscalItem.CstPis = regraTributaria.CstPisSaidaFora;
                            notaFiscalItem.PisPercentual = regraTributaria.AliquotaPisSaidaFora;
                            notaFiscalItem.CstCofins = regraTributaria.CstCofinsSaidaFora;
                            notaFiscalItem.CofinsPercentual = regraTributaria.AliquotaCofinsSaidaFora;
                        }

                        // One calculation serves both exit cases because the arguments were filled
                        // inside the branch above.
                        tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                        // As in the entry branch, the ICMS rate shown is the computed one, while
                        // ST, IPI, PIS and COFINS rates stay as copied from the rule.
                        notaFiscalItem.IcmsPercentual = tributacaoResult.ImpostoIcmsPercentual;
                        notaFiscalItem.BaseCalculoIcms = tributacaoResult.ImpostoBaseCalculoIcms;
                        notaFiscalItem.IcmsValor = tributacaoResult.ImpostoIcmsValor;

                        notaFiscalItem.BaseCalculoIcmsSt = tributacaoResult.ImpostoBaseCalculoIcmsSt;
                        notaFiscalItem.IcmsStValor = tributacaoResult.ImpostoIcmsStValor;

                        notaFiscalItem.BaseCalculoIpi = tributacaoResult.ImpostoBaseCalculoIpi;
                        notaFiscalItem.IpiValor = tributacaoResult.ImpostoIpiValor;

                        notaFiscalItem.BaseCalculoPis = tributacaoResult.ImpostoBaseCalculoPis;
                        notaFiscalItem.PisValor = tributacaoResult.ImpostoPisValor;

                        notaFiscalItem.BaseCalculoCofins = tributacaoResult.ImpostoBaseCalculoCofins;
                        notaFiscalItem.CofinsValor = tributacaoResult.ImpostoCofinsValor;
                    }

                    // The accounting account depends on the company and the CFOP chosen for this
                    // item, so it must follow the branch that sets it.
                    notaFiscalItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, notaFiscalPropriaArgs.Empresa, notaFiscalItem.Cfop);
                    notaFiscalItem.Persisted = true;

                    // Each item is saved as soon as it is built, which the total queries below
                    // depend on.
                    em.Save(notaFiscalItem);
                }
            }

            //calcula totais
            notaFiscalPropria.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(notaFiscalPropria, em);
            // These totals, together with the ICMS base total just before, are read back through
            // em from the items saved above, so they must come after the loop.
            notaFiscalPropria.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(notaFiscalPropria, em);

            notaFiscalPropria.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(notaFiscalPropria, em);
            notaFiscalPropria.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(notaFiscalPropria, em);

            notaFiscalPropria.BaseCalculoIpiValor = NotaFiscalPropriaBusiness.GetTotalBaseIpi(notaFiscalPropria, em);
            notaFiscalPropria.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(notaFiscalPropria, em);

            notaFiscalPropria.BaseCalculoPisValor = NotaFiscalPropriaBusiness.GetTotalBasePis(notaFiscalPropria, em);
            notaFiscalPropria.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(notaFiscalPropria, em);

            notaFiscalPropria.BaseCalculoCofinsValor = NotaFiscalPropriaBusiness.GetTotalBaseCofins(notaFiscalPropria, em);
            notaFiscalPropria.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(notaFiscalPropria, em);

            notaFiscalPropria.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(notaFiscalPropria, em);
            notaFiscalPropria.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(notaFiscalPropria, em);
            notaFiscalPropria.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(notaFiscalPropria, em);
            notaFiscalPropria.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(notaFiscalPropria, em);
            // Other expenses and the FCP totals below take the entity manager as the first
            // argument, unlike the total getters above.
            notaFiscalPropria.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, notaFiscalPropria);

            notaFiscalPropria.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, notaFiscalPropria);
            notaFiscalPropria.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, notaFiscalPropria);

            // GetTotalNotaValor receives only the note, so it relies on the totals assigned just
            // above and must stay last.
            notaFiscalPropria.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(notaFiscalPropria);

            // Gerada marks the note as generated; CancelarNotaFiscalPropria sends a note in this
            // state to InutilizarNota.
            notaFiscalPropria.Estado = Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Gerada;
            em.Save(notaFiscalPropria);

            return notaFiscalPropria;
        }

        /// <summary>
        /// Referencia uma nota fiscal propria a uma Venda Emitida por ECF.
        /// </summary>
        /// <param name="em">EntityManager</param>
        /// <param name="notaFiscalPropria">Nota Fiscal Propria</param>
        /// <param name="venda">Venda </param>
        public static NotaFiscalPropriaVO ReferenciarNotaficalVendaEcf(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, VendaVO venda)
        {
            // Only a concluded sale gets the coupon reference; for any other state the note is
            // just saved again unchanged.
            if (venda.Estado == PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Concluida)
            {
                // Declaração de variáveis
                VendaEcfVO vendaEcf = new VendaEcfVO();
                // The ECF record is looked up by sale and company, loading only its COO number and
                // device series.
                vendaEcf = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, vendaEcf,
                                                            ExpressionList.New(() => vendaEcf.NumeroCOO,
                                                                () => vendaEcf.NumeroSerie),
                                                            DetachedCriteria.New(() => vendaEcf.Venda.Id == venda.Id,
                                                                () => vendaEcf.Empresa.Id == venda.Empresa.Id));

                // Without the ECF record there is no coupon to reference, so generation stops here
                // after the note has already been saved.
                if (vendaEcf == null)
                {
                    throw new Exception("Venda por ECF não encontrada.");
                }

                EcfIdentificacaoVO ecfIdentificacao = new EcfIdentificacaoVO();
                // The ECF identification is found by the series number alone and supplies the
                // sequence written on the note and the reference.
                ecfIdentificacao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, ecfIdentificacao,
                                                                    ExpressionList.New(() => ecfIdentificacao.Sequencia),
                                                                    DetachedCriteria.New(() => ecfIdentificacao.NumeroSerie == vendaEcf.NumeroSerie));

                if (ecfIdentificacao == null)
                {
                    // FormatString fills {0} with the series so the message names the device that
                    // was not found.
                    throw new Exception("ECF com número de série ({0}) não identificao.".FormatString(vendaEcf.NumeroSerie));
                }

                // The note header repeats the coupon data that is also stored in the separate
                // reference record below.
                notaFiscalPropria.NumeroCOO = vendaEcf.NumeroCOO;
                notaFiscalPropria.NumeroSerie = vendaEcf.NumeroSerie;
                notaFiscalPropria.Sequencial = ecfIdentificacao.Sequencia;
                // Appends a line to the header observation built in GerarNotaFiscalPropria, for
                // COO 1234 adding "\nNF referente cupom fiscal COO 1234".
                notaFiscalPropria.Observacao += "\nNF referente cupom fiscal COO {0}".FormatString(vendaEcf.NumeroCOO);

                NotaFiscalPropriaCupomReferenciadoVO notaFiscalCupomReferenciado = new NotaFiscalPropriaCupomReferenciadoVO();
                notaFiscalCupomReferenciado.NotaFiscalPropria = notaFiscalPropria;
                notaFiscalCupomReferenciado.NumeroCOO = vendaEcf.NumeroCOO;
                notaFiscalCupomReferenciado.NumeroSerie = vendaEcf.NumeroSerie;
                notaFiscalCupomReferenciado.Sequencial = ecfIdentificacao.Sequencia;
                // The reference row is inserted as a new record, while the note itself is saved
                // again on the next line.
                em.Insert(notaFiscalCupomReferenciado);
            }

            // Runs in both branches, so the caller always gets a saved note back.
            em.Save(notaFiscalPropria);
            return notaFiscalPropria;
        }

        #region [...] - IteraDevolucao Método Auxiliar

        /// <summary>
        /// Busca e retorna uma lista de itens de devolução de venda.
        /// </summary>
        /// <param name="vendaEstorno">Devolução Envolvida.</param>
        /// <param name="em">EntityManager</param>
        /// <returns>Lista de Itens de Devolução de Venda.</returns>
        public static List<VendaEstornoItemVO> GetDevolucaoItem(VendaEstornoVO vendaEstorno, IEntityManager em)
        {
            #region [...] - Busca a Lista de Devolução
            // Returned items are filtered by the reversal's operation Id and that operation's
            // company Id; the paths include the original item's quantity, totals and discounts
            // that the prorating in GerarNotaFiscalPropriaVendaEcf divides and multiplies.
            VendaEstornoItemVO vendaEstornoItemVO = new VendaEstornoItemVO();
            IList<VendaEstornoItemVO> result = em.GetAllList(vendaEstornoItemVO,
                ExpressionList.New(() => vendaEstornoItemVO.Quantidade, () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Id,
                () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem, () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Produto.NCM,
                () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Produto.NCM.Cest, () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Produto.Cest,
                () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Produto.InformacoesAdicionais, () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.RegraTributaria,
                () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.ProdutoUnidade.Sigla, () => vendaEstornoItemVO.AtendimentoItem.ProdutoEmbalagem.Descricao,
                () => vendaEstornoItemVO.AtendimentoItem.ValorUnitarioBruto, () => vendaEstornoItemVO.AtendimentoItem.DescontoProdutoValor, () => vendaEstornoItemVO.AtendimentoItem.DescontoValor,
                () => vendaEstornoItemVO.AtendimentoItem.Quantidade, () => vendaEstornoItemVO.AtendimentoItem.ValorTotalLiquido, () => vendaEstornoItemVO.AtendimentoItem.ValorTotalBruto),
                DetachedCriteria.New(() => vendaEstornoItemVO.VendaEstorno.Operacao.Id == vendaEstorno.Operacao.Id,
                () => vendaEstornoItemVO.VendaEstorno.Operacao.Empresa.Id == vendaEstorno.Operacao.Empresa.Id));
            // The IList from GetAllList is copied into a new List so callers receive the concrete
            // List type.
            return result.Cast<VendaEstornoItemVO>().ToList();
            #endregion
        }
        #endregion

        #endregion

    }
}
