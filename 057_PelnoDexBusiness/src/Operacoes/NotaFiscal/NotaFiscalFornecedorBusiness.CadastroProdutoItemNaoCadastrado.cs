/*
 * Registers a product and its packaging from a supplier invoice item that has no matching product,
 * or reuses args.Produto when the caller supplies one. A new product takes its description, NCM
 * and classification fields from the args and the item, and its active flag from the company's EFD
 * preference. The packaging gets a unit purchase price, a unit found or created by the item's unit
 * code, and an EAN. It is saved before a new product is pointed at it, because each record needs
 * the other one already saved. Initial stock and a supplier reference for the invoice's person and
 * item code are registered last.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using System;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalFornecedorBusiness
    {
        #region Cadastrar Produto Devolução        

        public static ProdutoEmbalagemVO CadastrarProdutoFromNotaItemNaoCadastrado(IEntityManager em, CadastrarProdutoNotaFiscalFornecedorArgs args)
        {
            // This flag sets Ativo on a new product, and its inverse sets IsInativo on the
            // packaging, so both records start in the same state.
            var isAtivoCadastro = PreferenciaEmpresaEFDBusiness.IsCadastrarProdutoAtivoNFFornecedor(em, args.NotaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Empresa);

            var produtoNovo = args.Produto;
            if (produtoNovo == null)
            {
                produtoNovo = new ProdutoVO();
                produtoNovo.Ativo = isAtivoCadastro;
                // An explicit description in args wins over the invoice item's text, here and in
                // the packaging description.
                produtoNovo.Descricao = args.Descricao ?? args.NotaFiscalItemNaoCadastrado.Descricao;
                produtoNovo.DescricaoVenda = args.Descricao ?? args.NotaFiscalItemNaoCadastrado.Descricao;
                var ncm = args.NotaFiscalItemNaoCadastrado.Ncm;

                var produtoNcm = new EfdNcmVO();
                // Finds the NCM entry whose Id equals the item's NCM code and loads only the Id; a
                // code not found is registered through CadastrarNCM.
                produtoNcm = EntityUtils.GetEntityByCriteria<EfdNcmVO>(em, produtoNcm, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => produtoNcm.Id), Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => produtoNcm.Id == ncm));
                if (produtoNcm == null)
                {
                    produtoNcm = CadastrarNCM(em, ncm);
                }

                produtoNovo.NCM = produtoNcm;
                produtoNovo.Marca = args.Marca;
                produtoNovo.Grupo = args.Grupo;
                produtoNovo.SubGrupo = args.SubGrupo;
                produtoNovo.Familia = args.Familia;
                produtoNovo.Linha = args.Linha;
                produtoNovo.Secao = args.Secao;
                produtoNovo.Modelo = args.Modelo;
                produtoNovo.Cor = args.Cor;

                var isPermiteDescontoNaVenda = PreferenciaEmpresaEstoqueBusiness.IsCadastrarProdutoComDescontoNaVendaHabilitado(args.NotaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Empresa);
                // The flag is only ever set to true here; when the preference is off, the property
                // keeps its default value.
                if (isPermiteDescontoNaVenda)
                {
                    produtoNovo.PermiteDescontoNaVenda = true;
                }

                // The product is saved before the packaging so the packaging refers to a persisted
                // product and produtoNovo.Id is ready for the generated EAN.
                em.Save(produtoNovo);
            }

            // Unit purchase price: a net total of 120 over a quantity of 10 gives 12; with a
            // quantity of zero or less, the whole net total is kept and no division happens.
            decimal precoCompra = args.NotaFiscalItemNaoCadastrado.ValorTotalLiquido;
            if (args.NotaFiscalItemNaoCadastrado.Quantidade > 0)
            {
                precoCompra = args.NotaFiscalItemNaoCadastrado.ValorTotalLiquido / args.NotaFiscalItemNaoCadastrado.Quantidade;
            }

            var produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem.Produto = produtoNovo;
            produtoEmbalagem.PrecoCompra = precoCompra;
            produtoEmbalagem.ProdutoUnidade = ProdutoBusiness.GetProdutoUnidadeBySigla(em, args.NotaFiscalItemNaoCadastrado.Unidade);
            if (produtoEmbalagem.ProdutoUnidade == null)
            {
                produtoEmbalagem.ProdutoUnidade = CadastrarProdutoUnidade(em, args.NotaFiscalItemNaoCadastrado.Unidade);
            }

            // EAN order: the caller's callback first, then the item's own EAN, otherwise one built
            // from the product Id and "888".
            if (args.GetEanCustom != null)
            {
                produtoEmbalagem.Ean = args.GetEanCustom(args.NotaFiscalItemNaoCadastrado);
            }
            else if (args.NotaFiscalItemNaoCadastrado.Ean != null)
            {
                produtoEmbalagem.Ean = args.NotaFiscalItemNaoCadastrado.Ean;
            }
            else
            {
                produtoEmbalagem.Ean = EanUtils.GerarNovoEanValido(FormaterUtils.FormatInteger(produtoNovo.Id), "888");
            }

            produtoEmbalagem.IsInativo = !isAtivoCadastro;
            // Example: the description "Cafe" with unit sigla "UN" becomes "Cafe - UN".
            produtoEmbalagem.Descricao = String.Format("{0} - {1}", args.Descricao ?? args.NotaFiscalItemNaoCadastrado.Descricao, produtoEmbalagem.ProdutoUnidade.Sigla);
            produtoEmbalagem.RegraTributaria = args.RegraTributaria;
            produtoEmbalagem.QtdeEmbalagem = args.QtdEmbalagem;

            em.Save(produtoEmbalagem);

            // Only a product created here gets this packaging as its taxable one, and only that
            // property is saved again; a supplied product keeps its current setting.
            if (args.Produto == null)
            {
                produtoNovo.ProdutoEmbalagemTributavel = produtoEmbalagem;
                em.Save(produtoNovo, () => produtoNovo.ProdutoEmbalagemTributavel);
            }

            EstoqueBusiness.CadastrarEstoqueInicial(em, produtoEmbalagem);

            ProdutoBusiness.CadastrarProdutoReferencia(em, produtoNovo, args.NotaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Pessoa, produtoEmbalagem, args.NotaFiscalItemNaoCadastrado.CodigoProduto, args.DefinirRefenciaComoPadrao);

            return produtoEmbalagem;
        }

        #endregion
    }
}
