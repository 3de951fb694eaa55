/*
 * Creates product records from supplier invoice data. One path takes a dynamic product node from
 * the invoice XML and builds an inactive product with one packaging, in the caller's entity
 * manager. It looks up or registers the NCM and the unit, saves the product and then the
 * packaging, creates initial stock, and links the supplier's product code. The other path handles
 * an item recorded as not registered, either inside its own transaction or by packing its
 * parameters into an args object for another overload.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalFornecedorBusiness
    {
        #region CadastrarProdutoNfe

        public static ProdutoEmbalagemVO CadastrarProdutoEmbalagemDynamicTNFe(IEntityManager em,
            EmpresaVO empresa, dynamic prod, string ean, string unidade, PessoaVO pessoa, NotaFiscalFornecedorImportarArgs importarArgs)
        {
            var produto = new ProdutoVO()
            {
                Descricao = prod.xProd,
                DescricaoVenda = prod.xProd,
                IsCadastradoImportacaoXml = true,
                Ativo = false
            };

            string ncm = (string)prod.NCM;
            var produtoNcm = new EfdNcmVO();
            // The NCM is found by matching its Id to the code string from the XML, and only the Id
            // column is loaded.
            produtoNcm = EntityUtils.GetEntityByCriteria<EfdNcmVO>
                (em, produtoNcm, ExpressionList.New(() => produtoNcm.Id), DetachedCriteria.New(() => produtoNcm.Id == ncm));

            if (produtoNcm == null)
            {
                // When no NCM row has that code, a new one is registered with it so the product
                // always gets an NCM.
                produtoNcm = CadastrarNCM(em, ncm);
            }

            produto.NCM = produtoNcm;

            // Without import args, brand, group and the other classification fields keep the
            // product's defaults.
            if (importarArgs != null)
            {
                produto.Marca = importarArgs.Marca;
                produto.Grupo = importarArgs.Grupo;
                produto.SubGrupo = importarArgs.SubGrupo;
                produto.Linha = importarArgs.Linha;
                produto.Familia = importarArgs.Familia;
                produto.Secao = importarArgs.Secao;
            }

            var isCadastrarProdutoComDescontoNaVendaHabilitado =
                PreferenciaEmpresaEstoqueBusiness.IsCadastrarProdutoComDescontoNaVendaHabilitado(empresa);
            if (isCadastrarProdutoComDescontoNaVendaHabilitado)
            {
                produto.PermiteDescontoNaVenda = true;
            }

            // The product is saved before the packaging because the packaging refers to it.
            em.Save(produto);

            var embalagem = new ProdutoEmbalagemVO
            {
                Ean = ean,
                Produto = produto
            };

            var quantidadeComercial = ConvertibleUtils.ToDecimal(prod.qCom);
            var valorProduto = ConvertibleUtils.ToDecimal(prod.vProd);
            // The purchase price is per unit. For example, vProd 100 and qCom 4 give 25.
            embalagem.PrecoCompra = (decimal)(valorProduto / quantidadeComercial);

            embalagem.ProdutoUnidade = ProdutoBusiness.GetProdutoUnidadeBySigla(em, unidade);
            if (embalagem.ProdutoUnidade == null)
            {
                // When the unit sigla is not found, it is registered, so the description below
                // always has a unit.
                embalagem.ProdutoUnidade = CadastrarProdutoUnidade(em, unidade);
            }

            // For example, xProd "Cabo" with sigla "UN" gives "Cabo - UN".
            embalagem.Descricao = string.Format("{0} - {1}", prod.xProd, embalagem.ProdutoUnidade.Sigla);

            if (importarArgs != null)
            {
                embalagem.RegraTributaria = importarArgs.RegraTributaria;
            }

            // One unit per packaging matches the per-unit price computed above.
            embalagem.QtdeEmbalagem = 1;
            em.Save(embalagem);

            // Initial stock is created only after the packaging is saved.
            EstoqueBusiness.CadastrarEstoqueInicial(em, embalagem);

            // The supplier's own code is linked to the product, supplier and packaging only when
            // the XML has one.
            if (prod.cProd != null)
            {
                ProdutoBusiness.CadastrarProdutoReferencia(em, produto, pessoa, embalagem, (string)prod.cProd, false);
            }

            return embalagem;
        } 
        #endregion

        #region CadastrarProdutoFromNotaItemNaoCadastrado

        public static ProdutoEmbalagemVO CadastrarProdutoFromNotaItemNaoCadastrado(
            NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalItemNaoCadastrado,
            RegraTributariaVO regraTributaria)
        {
            ProdutoEmbalagemVO produtoEmbalagemVO = null;

            // Opens its own entity manager, so the work is isolated from any caller's transaction.
            using (var em =
                EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    produtoEmbalagemVO =
                        CadastrarProdutoFromNotaItemNaoCadastrado(em, notaFiscalItemNaoCadastrado, regraTributaria);

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure undoes the partial inserts, then the original exception is
                    // rethrown.
                    em.RollbackTransaction();

                    throw;
                }
            }

            return produtoEmbalagemVO;
        }

        public static ProdutoEmbalagemVO CadastrarProdutoFromNotaItemNaoCadastrado(
            IEntityManager em,
            NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalItemNaoCadastrado,
            RegraTributariaVO regraTributaria,
            ProdutoVO produto = null,
            decimal qtdEmbalagem = 1)
        {
            // The quantity comes from the unregistered item. With the defaults, no existing
            // product is passed and each packaging holds one unit.
            return CadastrarProdutoFromNotaItemNaoCadastrado(em, new CadastrarProdutoNotaFiscalFornecedorArgs()
            {
                NotaFiscalItemNaoCadastrado = notaFiscalItemNaoCadastrado,
                RegraTributaria = regraTributaria,
                Produto = produto,
                QtdEmbalagem = qtdEmbalagem,
                Quantidade = notaFiscalItemNaoCadastrado.Quantidade
            });
        }
        #endregion
    }
}
