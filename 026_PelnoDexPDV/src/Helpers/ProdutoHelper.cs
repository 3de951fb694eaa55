/*
 * Brings the point-of-sale screens product and product-group data. It first pulls fresh copies
 * from the remote sync service through DataSyncHelper, then reads them back from the local store
 * through the business classes. Images are looked up in layers: a remote receive when allowed,
 * then a cached file named by the image checksum, then bytes from the business layer, then an
 * optional placeholder. It also resolves the configured catch-all product, the choice between
 * showing the code or the EAN, and scale-label barcodes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Cadastros.Sistema;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Helpers
{
	public static class ProdutoHelper
	{
		public const string CODIGO_GTIN_EAN = "Código ou GTIN/EAN";

		/// <summary>
		/// Subfolder names passed to SistemaUtils.GetImagemFileName, so product and group images
		/// are kept apart even when their checksums match.
		/// </summary>
		private const string DIR_IMAGEM_PRODUTOS = "Produtos";
		private const string DIR_IMAGEM_GRUPOS = "Grupos";

		/// <summary>
		/// Returns null when the receive fails instead of falling back to the local row; on success
		/// it reads the product priced with the environment's price table. Its 100000 limit is far
		/// above the 5000 used by the other receives here.
		/// </summary>
		public static ProdutoVW ReceiveAndGetProduto(double produtoId)
		{
			bool isSucesso = DataSyncHelper.ReceiveWithoutThrowException(x => x.ReceberProduto(produtoId), 100000, () => $"Falha ao atualizar produto '{produtoId}'", false);

			if (!isSucesso)
				return null;

			return ProdutoBusiness.GetProdutoByCodigo(produtoId, AppConfig.Ambiente.TabelaPreco.Id);
		}

		public static ProdutoVW ReceiveAndGetProdutoEstoque(double produtoId)
		{
			bool isSucesso = DataSyncHelper.ReceiveWithoutThrowException(x => x.ReceberProdutoEstoque(produtoId), 5000, () => $"Falha ao atualizar estoque do produto '{produtoId}'", false);

			if (!isSucesso)
				return null;

			return ProdutoBusiness.GetProdutoByCodigo(produtoId, AppConfig.Ambiente.TabelaPreco.Id);
		}

		/// <summary>
		/// True only for a non-empty array; a null result gives null?.Length, which compares as
		/// false.
		/// </summary>
		private static bool ReceiveProdutoImagem(ProdutoVO produto, out byte[] imagem)
		{
			imagem = DataSyncHelper.ReceiveWithoutThrowException(x => x.ReceberProdutoImagem(produto), 5000, () => $"Falha ao receber imagem do produto '{produto.Id}' no Sistema Gestor", false);

			return (imagem?.Length > 0);
		}

		/// <summary>
		/// Sends the flag, then receives the product again so the local copy reflects it; the
		/// refreshed product is discarded.
		/// </summary>
		public static void FavoritarProduto(double produtoId, bool isFavorito)
		{
			DataSyncHelper.Send(x => x.FavoritarProduto(produtoId, isFavorito), 5000, () => $"Falha ao favoritar produto '{produtoId}' no Sistema Gestor");

			ReceiveAndGetProduto(produtoId);
		}

		/// <summary>
		/// Método que obtém a imagem a partir do produto
		/// </summary>
		/// <param name="produtoId">Código Produto</param>
		public static Image GetProdutoImagem(double produtoId, bool isPodeReceberDados)
		{
			return GetProdutoImagem(produtoId, isPodeReceberDados, true);
		}

		/// <summary>
		/// Método que obtém a imagem a partir do produto
		/// </summary>
		/// <param name="produtoId">Código Produto</param>
		public static Image GetProdutoImagem(double produtoId, bool isPodeReceberDados, bool isMostrarImgSemFotoSeNaoExistir)
		{
			// The projection requests only ImagemChecksum, so other fields of the returned object
			// should not be relied on.
			var produto = new ProdutoVO();
			produto = ProdutoBusiness.GetProdutoVOById(produtoId, ExpressionList.New(() => produto.ImagemChecksum));

			if (produto == null || string.IsNullOrEmpty(produto.ImagemChecksum))
				return isMostrarImgSemFotoSeNaoExistir ? Properties.Resources.ImgSemFoto : null;

			string fileName = SistemaUtils.GetImagemFileName(DIR_IMAGEM_PRODUTOS, produto.ImagemChecksum); ;
			// With no cached file and receiving allowed, the checksum is cleared on the object
			// that is then passed to ReceiveProdutoImagem.
			if (!File.Exists(fileName) && isPodeReceberDados)
				produto.ImagemChecksum = null;

			byte[] imgBytes;
			// The fallback runs when receiving is off or returned nothing: first the cached file,
			// then the bytes from ProdutoBusiness.GetImagem. For example, with isPodeReceberDados
			// false and the file present, the image is returned without any remote call.
			if (!isPodeReceberDados || !ReceiveProdutoImagem(produto, out imgBytes))
			{
				Image imgPodRetorno = SistemaUtils.GetImagem(fileName);
				if (imgPodRetorno != null)
				{
					return imgPodRetorno;
				}

				imgBytes = ProdutoBusiness.GetImagem(produto);
				if (imgBytes != null)
					return Image.FromStream(new MemoryStream(imgBytes));
			}

			// imgBytes is null here only when the fallback found no bytes. After a successful
			// receive, the image is loaded from the file named by the object's current
			// ImagemChecksum, not from imgBytes.
			if (imgBytes == null)
				return isMostrarImgSemFotoSeNaoExistir ? Properties.Resources.ImgSemFoto : null;

			return SistemaUtils.GetImagem(SistemaUtils.GetImagemFileName(DIR_IMAGEM_PRODUTOS, produto.ImagemChecksum));
		}

		public static void SalvarProdutoImagem(string checksum, byte[] imagem)
		{
			SistemaUtils.SalvarImagem(SistemaUtils.GetImagemFileName(DIR_IMAGEM_PRODUTOS, checksum), imagem);
		}

		public static bool ReceiveProdutoGrupoImagem(ProdutoGrupoVO grupo, out byte[] imagem)
		{
			imagem = DataSyncHelper.ReceiveWithoutThrowException(x => x.ReceberProdutoGrupoImagem(grupo), 5000, () => $"Falha ao receber imagem do grupo '{grupo.Id}' no Sistema Gestor", false);

			return (imagem?.Length > 0);
		}

		/// <summary>
		/// Método que obtém a imagem a partir do grupo
		/// </summary>
		/// <param name="grupoId">Código do Grupo</param>
		public static Image GetProdutoGrupoImagem(double grupoId, bool isPodeReceberDados)
		{
			// Uses the same layered lookup as GetProdutoImagem over the Grupos folder, but every
			// miss returns null because there is no placeholder.
			var grupo = new ProdutoGrupoVO();
			grupo = ProdutoGrupoBusiness.GetGrupoById(grupoId, ExpressionList.New(() => grupo.ImagemChecksum));

			if (grupo == null || string.IsNullOrEmpty(grupo.ImagemChecksum))
				return null;

			string fileName = SistemaUtils.GetImagemFileName(DIR_IMAGEM_GRUPOS, grupo.ImagemChecksum);
			if (!File.Exists(fileName) && isPodeReceberDados)
				grupo.ImagemChecksum = null;

			byte[] imgBytes;
			if (!isPodeReceberDados || !ReceiveProdutoGrupoImagem(grupo, out imgBytes))
			{
				Image imgPodRetorno = SistemaUtils.GetImagem(fileName);
				if (imgPodRetorno != null)
				{
					return imgPodRetorno;
				}

				imgBytes = ProdutoGrupoBusiness.GetImagem(grupo);
				if (imgBytes != null)
					return Image.FromStream(new MemoryStream(imgBytes));
			}

			if (imgBytes == null)
				return null;

			return SistemaUtils.GetImagem(SistemaUtils.GetImagemFileName(DIR_IMAGEM_GRUPOS, grupo.ImagemChecksum));
		}

		public static void SalvarProdutoGrupoImagem(string checksum, byte[] imagem)
		{
			SistemaUtils.SalvarImagem(SistemaUtils.GetImagemFileName(DIR_IMAGEM_GRUPOS, checksum), imagem);
		}

		public static string GetProdutoIdOuEan(ProdutoVO produto) => GetProdutoIdOuEan(produto.Id, produto.Ean);

		/// <summary>
		/// When IsMostrarProdutoCodigoF9 is set, the numeric id is shown through Convert.ToString;
		/// otherwise the stored EAN is shown.
		/// </summary>
		public static string GetProdutoIdOuEan(double id, string ean) => AppConfig.Venda.IsMostrarProdutoCodigoF9 ? Convert.ToString(id) : ean;

		/// <summary>
		/// Each of the three checks throws InvalidOperationException: no configured id, no product
		/// for that id in the environment's price table, or an EAN that EanUtils.ValidarEan
		/// rejects.
		/// </summary>
		public static ProdutoVW GetProdutoDiverso()
		{
			var produtoId = AppConfig.Venda.ProdutoDiversoId;

			if (produtoId == null)
			{
				throw new InvalidOperationException($"Produto Diverso não pode ser nulo.");
			}

			var produto = ProdutoBusiness.GetProdutoByCodigo(produtoId.Value, AppConfig.Ambiente.TabelaPreco.Id);

			if (produto == null)
			{
				throw new InvalidOperationException($"Produto Diverso '{produtoId}' inválido.");
			}

			if (!EanUtils.ValidarEan(produto.Ean))
			{
				throw new InvalidOperationException($"{CODIGO_GTIN_EAN} '{produtoId}' inválido.");
			}

			return produto;
		}

		/// <summary>
		/// A direct code or EAN match wins and returns zero quantity and price, a null label code
		/// and false. Only without a match is the input parsed as a scale label, and the label code
		/// is returned even when no product results.
		/// </summary>
		public static (ProdutoVW produto, decimal quantidade, decimal precoUnitario, string codigoEtiquetaBalanca, bool isProdutoLeituraBalanca) GetProdutoLeituraBalanca(string codigoOuEan, double tabelaPrecoId)
		{
			var produto = ProdutoBusiness.GetProdutoByEan(codigoOuEan, tabelaPrecoId);

			decimal quantidade = default, precoUnitario = default;
			string codigoProdutoEtiquetaBalanca = null;
			bool isProdutoLeituraBalanca = false;
			if (produto == null)
			{
				var leituraBalancaResult = BalancaParametroBusiness.GetProdutoLeituraBalanca(codigoOuEan, AppConfig.Venda.ProdutoDiversoId, tabelaPrecoId);

				// Verifica se possui no resultado um produto
				if (leituraBalancaResult?.Produto != null)
				{
					produto = leituraBalancaResult.Produto;
					quantidade = leituraBalancaResult.Quantidade;
					// A label price of zero or less falls back to the table price; for example, a
					// price of 0 with PrecoTabela 12.50 gives 12.50.
					precoUnitario = leituraBalancaResult.PrecoUnitario > 0 ? leituraBalancaResult.PrecoUnitario : produto.PrecoTabela;
					isProdutoLeituraBalanca = true;
				}

				codigoProdutoEtiquetaBalanca = leituraBalancaResult?.CodigoProdutoEtiquetaBalanca;
			}

			return (produto, quantidade, precoUnitario, codigoProdutoEtiquetaBalanca, isProdutoLeituraBalanca);
		}
	}
}
