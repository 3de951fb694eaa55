using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.EFD.Tabelas;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
	
	/// <summary>
	/// Maps the product catalogue to TbCad_Produto. Descricao is required with up to 200
	/// characters, and NCM is a required link with a declared default of "00". Grouping links such
	/// as brand, group, subgroup, family, line and section are all optional.
	/// </summary>
	[Table(Name = "TbCad_Produto", Description = "Tabela de Cadastro de Produtos")]
	public class ProdutoVO : PelnoDexEntity
	{
		#region Properties

		/// <summary>
		/// Código do Produto
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cProduto", Header = "Código", Description = "Código do Produto")]
		public double? Id { get; set; }
		
		/// <summary>
		/// Descrição do Produto
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", IsNullable = false, Length = 200)]
		public string Descricao { get; set; }

		/// <summary>
		/// Descrição da Venda do Produto
		/// </summary>
		[Index]
		[Column(Name = "DescricaoVenda", Header = "Descrição Venda", Description = "Descrição do Produto na Venda", Length = 200)]
		public string DescricaoVenda { get; set; }

		/// <summary>
		/// Marca do Produto
		/// </summary>
		[BelongsTo(Name = "cProdutoMarca", ForeignKey = "cProdutoMarca", Description = "Código da Marca do Produto", IsNullable = true)]
		public ProdutoMarcaVO Marca { get; set; }
		
		/// <summary>
		/// Grupo do Produto
        /// </summary>
		[BelongsTo(Name = "cProdutoGrupo", ForeignKey = "cProdutoGrupo", Description = "Código do Grupo do Produto", IsNullable  = true)]
        public ProdutoGrupoVO Grupo { get; set; }

		/// <summary>
		/// Subgrupo do Produto
        /// </summary>
		[BelongsTo(Name = "cProdutoSubgrupo", ForeignKey = "cProdutoSubgrupo", Description = "Código do Subgrupo do Produto", IsNullable = true)]
        public ProdutoSubGrupoVO SubGrupo { get; set; }

        /// <summary>
        /// Família do Produto
        /// </summary>
        [BelongsTo(Name = "cProdutoFamilia", ForeignKey = "cProdutoFamilia", Description = "Código da Família do Produto", IsNullable = true)]
        public ProdutoFamiliaVO Familia { get; set; }

        /// <summary>
        /// Linha do Produto
        /// </summary>
        [BelongsTo(Name = "cProdutoLinha", ForeignKey = "cProdutoLinha", Description = "Código da Linha do Produto", IsNullable = true)]
        public ProdutoLinhaVO Linha { get; set; }

        /// <summary>
        /// Seção do Produto
        /// </summary>
        [BelongsTo(Name = "cProdutoSecao", ForeignKey = "cProdutoSecao", Description = "Código da Seção do Produto", IsNullable = true)]
        public ProdutoSecaoVO Secao { get; set; }

        /// <summary>
        /// Origem da Mercadoria do Produto
        /// </summary>
        [Index]
		[Column(Name = "Origem", Header = "Origem", IsNullable = false, Length = 2, Default = OrigemMercadoriaEnum.Nacional)]
		public OrigemMercadoriaEnum Origem { get; set; }
		
		/// <summary>
		/// NCM do Produto
		/// </summary>
		[BelongsTo(Name = "cNCM", ForeignKey = "cNCM", Description = "NCM", IsNullable = false, Default = "00")]
		public EfdNcmVO NCM { get; set; }

		/// <summary>
		/// Cest do Produto
		/// </summary>
		[BelongsTo(Name = "cCest", ForeignKey = "cCest", IsNullable = true)]
		public EfdCestVO Cest { get; set; }
		
		/// <summary>
		/// Caracteristicas do Produto
		/// </summary>
		[Column(Name = "Caracteristicas", Header = "Características", Description = "Características do Produto", Length = 600, IsNullable = true)]
		public string Caracteristicas { get; set; }
		
		/// <summary>
		/// Produto está ativo?
		/// </summary>
		[Index]
		[Column(Name = "Ativo", Header = "Ativo", Description = "Produto ativo ou não")]
		public bool Ativo { get; set; }
		
		/// <summary>
		/// Data em que o produto foi inativado
		/// </summary>
		[Column(Name = "DataInativo", Header = "Data Inativo", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataInativo { get; set; }

		/// <summary>
		/// Usuário que inativou o produto
		/// </summary>
		[BelongsTo(Name = "cUsuarioInativo", ForeignKey = "cUsuario", IsNullable = true)]
		public UsuarioVO UsuarioInativo { get; set; }

		/// <summary>
		/// Estoque Máximo do Produto
		/// </summary>
		[Column(Name = "EstoqueMaximo", Header = "Estoque Máximo", Description = "Estoque Máximo do Produto")]
		public decimal EstoqueMaximo { get; set; }
		
		/// <summary>
		/// Estoque Mínimo do Produto
		/// </summary>
		[Column(Name = "EstoqueMinimo", Header = "Estoque Mínimo", Description = "Estoque Mínimo do Produto")]
		public decimal EstoqueMinimo { get; set; }
		
		/// <summary>
		/// Venda apenas tributável?
		/// </summary>
		[Column(Name = "IsVendaApenasTributavel", Header = "Venda Apenas Tributável?", Default = false)]
		public bool IsVendaApenasTributavel { get; set; }
		
		/// <summary>
        /// Produto permite quantidade fracionada?
		/// </summary>

		[Obsolete]
		[Column(Name = "PermiteQtdFracionadaNaVenda", Header = "Quantidade Fracionada?", Description = "Produto permite Quantidade Fracionada na Venda?", Default = false)]
		public bool PermiteQtdFracionadaNaVenda { get; set; }

		/// <summary>
		/// Produto permite Descrição Livre?
		/// </summary>
		[Column(Name = "PermiteDescricaoLivreNaVenda", Header = "Descrição Livre?", Description = "Produto permite Descrição Livre na Venda?")]
		public bool PermiteDescricaoLivreNaVenda { get; set; }

		/// <summary>
		/// Produto permite dar desconto?
		/// </summary>
		[Column(Name = "PermiteDescontoNaVenda", Header = "Desconto na Venda?", Description = "Produto permite Desconto na Venda?")]
		public bool PermiteDescontoNaVenda { get; set; }
		
		/// <summary>
		/// Não permite Vender?
		/// </summary>
		[Index]
		[Column(Name = "NaoPermiteVenda", Header = "Não permite Venda?", Description = "Produto não permite efetuar Venda?", Default = false)]
		public bool NaoPermiteVenda { get; set; }

		/// <summary>
		/// Produto apresenta Dirbi?
		/// </summary>
		[Index]
		[Column(Name = "ApresentaDirbi", Header = "Apresenta Dirbi?", Description = "Produto apresenta Dirbi?", Default = false)]
		public bool ApresentaDirbi { get; set; }

		/// <summary>
		/// Percentual de Desconto Máximo do Produto
		/// </summary>
		[Column(Name = "DescontoMaximoNaVendaPercentual", Header = "Desconto Max(%)", Description = "Desconto Máximo do Produto na Venda (%)")]
		public decimal DescontoMaximoNaVendaPercentual { get; set; }

		/// <summary>
		/// Percentual de Comissão do Produto
		/// </summary>
		[Column(Name = "ComissaoNaVendaPercentual", Header = "Comissão(%)", Description = "Comissão do Produto na Venda(%)")]
		public decimal ComissaoNaVendaPercentual { get; set; }

		/// <summary>
		/// Modelo do Produto
		/// </summary>
		[Column(Name = "Modelo", Header = "Modelo", Description = "Modelo do Produto", Length = 50, IsNullable = true)]
		public string Modelo { get; set; }
		
		/// <summary>
		/// Altura do Produto
		/// </summary>
		[Column(Name = "Altura", Header = "Altura", Description = "Altura do Produto", IsNullable = true)]
		public decimal Altura { get; set; }
		
		/// <summary>
		/// Largura do Produto
		/// </summary>
		[Column(Name = "Largura", Header = "Largura", Description = "Largura do Produto", IsNullable = true)]
		public decimal Largura { get; set; }
		
		/// <summary>
		/// Comprimento do Produto
		/// </summary>
		[Column(Name = "Comprimento", Header = "Comprimento", Description = "Comprimento do Produto", IsNullable = true)]
		public decimal Comprimento { get; set; }

		/// <summary>
		/// Peso Líquido do Produto
		/// </summary>
		[Column(Name = "Peso", Header = "Peso", Description = "Peso do Produto", Scale = 3, IsNullable = true)]
		public decimal Peso { get; set; }

		/// <summary>
		/// Profundidade do Produto
		/// </summary>
		[Column(Name = "Profundidade", Header = "Profundidade", Description = "Profundidade do Produto", IsNullable = true)]
		public decimal Profundidade { get; set; }

		/// <summary>
		/// Cor do Produto
		/// </summary>
		[Column(Name = "Cor", Header = "Cor", Description = "Cor do Produto", IsNullable = true)]
		public string Cor { get; set; }

		/// <summary>
		/// Data da ultima Alteração
		/// </summary>
		[Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
		public DateTime? DataAlteracao { get; set; }

        /// <summary>
        /// Identifica se o produto é cadastrado a partir de uma importação de xml proveniente de nota fiscal
        /// </summary>
        [Column(Name = "IsCadastradoImportacaoXml", Description = "Produto foi cadastrado a partir de uma importação de XML de Nota Fiscal?", Default = false)]
        public bool IsCadastradoImportacaoXml { get; set; }

		/// <summary>
		/// Embalagem Tributável
		/// </summary>
		[BelongsTo(Name = "cProdutoEmbalagemTributavel", ForeignKey = "cProdutoEmbalagem", IsNullable = true)]
		public ProdutoEmbalagemVO ProdutoEmbalagemTributavel { get; set; }

		/// <summary>
		/// Unidade tributável do produto
		/// </summary>
		[BelongsTo(Name = "cProdutoUnidadeTributavel", ForeignKey = "cProdutoUnidade", Description = "Unidade tributável do produto", IsNullable = true)]
		public ProdutoUnidadeVO UnidadeTributavel { get; set; }
		 
		/// <summary>
		/// Regra Tributária da Unidade de Medida Tributável
		/// </summary>
		[BelongsTo(Name = "IdRegraTributariaUnidadeTributavel", ForeignKey = "cRegraTributaria", IsNullable = true)]
        public PelnoDex.Domain.Entities.Cadastro.EFD.RegraTributariaVO RegraTributariaUnidadeTributavel { get; set; }
 
		/// <summary>
		/// Ean da Unidade Tributável do Produto
		/// </summary>
		[Index]
		[Column(Name = "EANUnidadeTributavel", Header = "Ean Tributável", Description = "Ean do Produto de Unidade Tributável", IsNullable = true, Length = 14)]
		public string EanUnidadeTributavel { get; set; }

		/// <summary>
		/// Preço de Compra da Embalagem Tributável
		/// </summary>
		[Column(Name = "PrecoCompraUnidadeTributavel", Header = "Preço Compra", Default = 0)]
		public decimal PrecoCompraUnidadeTributavel { get; set; }
		
		/// <summary>
		/// Quantidade da Embalagem Tributável
		/// </summary>
		[Index]
		[Column(Name = "QtdeEmbalagemTributavel", Header = "Qtd. Embalagem", Default = 1)]
		public long QtdeEmbalagemTributavel { get; set; }
		
		/// <summary>
		/// Ex Tipi do Produto
		/// </summary>
		[Column(Name = "ExTipi", Header = "Ex. TIPI", IsNullable = true)]
		public string ExTipi { get; set; }
		
		/// <summary>
		/// Código do Benefício do ICMS em Estado Específico do Produto
		/// </summary>
		[BelongsTo(Name = "cSpedIcmsTabela5_2", ForeignKey = "cSpedIcmsTabela5_2", IsNullable = true)]
        public EfdSpedIcmsTabela5_2VO CodigoBeneficioIcmsTabela5_2 { get; set; }

		/// <summary>
        /// SPED Tabela 4.3.10
		/// </summary>
		[BelongsTo(Name = "cSPEDTabela_4_3_10", ForeignKey = "cSPEDTabela_4_3_10", Description = "SPED Tabela 4.3.10", IsNullable = true)]
		public SPEDTabela_4_3_10VO SPEDTabela_4_3_10 { get; set; }

		/// <summary>
		/// SPED Tabela 4.3.11
		/// </summary>
		[BelongsTo(Name = "cSPEDTabela_4_3_11", ForeignKey = "cSPEDTabela_4_3_11", Description = "SPED Tabela 4.3.11", IsNullable = true)]
		public SPEDTabela_4_3_11VO SPEDTabela_4_3_11 { get; set; }

		/// <summary>
		/// SPED Tabela 4.3.12
		/// </summary>
		[BelongsTo(Name = "cSPEDTabela_4_3_12", ForeignKey = "cSPEDTabela_4_3_12", Description = "SPED Tabela 4.3.12", IsNullable = true)]
		public SPEDTabela_4_3_12VO SPEDTabela_4_3_12 { get; set; }

		/// <summary>
		/// SPED Tabela 4.3.13
		/// </summary>
		[BelongsTo(Name = "cSPEDTabela_4_3_13", ForeignKey = "cSPEDTabela_4_3_13", Description = "SPED Tabela 4.3.13", IsNullable = true)]
		public SPEDTabela_4_3_13VO SPEDTabela_4_3_13 { get; set; }

		/// <summary>
		/// SPED Tabela 4.3.14
		/// </summary>
		[BelongsTo(Name = "cSPEDTabela_4_3_14", ForeignKey = "cSPEDTabela_4_3_14", Description = "SPED Tabela 4.3.14", IsNullable = true)]
		public SPEDTabela_4_3_14VO SPEDTabela_4_3_14 { get; set; }

		/// <summary>
		/// SPED Tabela 4.3.15
		/// </summary>
		[BelongsTo(Name = "cSPEDTabela_4_3_15", ForeignKey = "cSPEDTabela_4_3_15", Description = "SPED Tabela 4.3.15", IsNullable = true)]
		public SPEDTabela_4_3_15VO SPEDTabela_4_3_15 { get; set; }

		/// <summary>
		/// SPED Tabela 4.3.16
		/// </summary>
		[BelongsTo(Name = "cSPEDTabela_4_3_16", ForeignKey = "cSPEDTabela_4_3_16", Description = "SPED Tabela 4.3.16", IsNullable = true)]
		public SPEDTabela_4_3_16VO SPEDTabela_4_3_16 { get; set; }

		/// <summary>
		/// ProdutoAnp
		/// </summary>
		[BelongsTo(Name = "cProdutoAnp", ForeignKey = "cProdutoAnp", IsNullable = true)]
		public ProdutoAnpVO ProdutoAnp { get; set; }

		/// <summary>
        /// Indica se o produto é combustível.
		/// </summary>
		[Column(Name = "IsCombustivel", Description = "Produto é combustível?", Default = false)]
		public bool IsCombustivel { get; set; }

		/// <summary>
		/// Marks the product as a kit. The column defaults to false, so rows saved without a value
		/// are not kits.
		/// </summary>
		[Column(Name = "IsKit", Description = "É Kit?", Default = false)]
		public bool IsKit { get; set; }

		/// <summary>
		/// Ficha técnica de produção
		/// </summary>
		[BelongsTo(Name = "cFichaTecnicaProducao", ForeignKey = "cFichaTecnicaProducao", IsNullable = true)]
		public FichaTecnicaProducaoVO FichaTecnicaProducao { get; set; }
		
		/// <summary>
		/// Informações Adicionais do Produto
		/// </summary>
		[Column(Name = "InformacoesAdicionais", Header = "Características", Description = "Informações Adicionais do Produto", Length = 500, IsNullable = true)]
		public string InformacoesAdicionais { get; set; }

        /// <summary>
        /// Emoji do Produto Preparado
        /// </summary>
        [Column(Name = "Emoji", Header = "Emoji", Description = "Emoji do Grupo do Produto", IsNullable = true, Length = 10, IsUnicode = true)]
        public string Emoji { get; set; }
        #endregion

        #region Contract

        /// <summary>
        /// Falls back to the base text only when Descricao is null, so a blank description still
        /// displays as blank.
        /// </summary>
        public override string DefaultText
		{
			get 
			{
                return this.Descricao ?? base.DefaultText;
			}
		}

		/// <summary>
		/// The display expressions add the brand description after Id and Descricao. Marca is
		/// nullable, so a product without a brand gives the third expression a null parent.
		/// </summary>
		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// The lambdas capture this local, so every expression, the brand path included,
				// refers to this product instance.
				ProdutoVO produto = this;
				// The array is returned without a ToList call, unlike the other entities. Id,
				// Descricao and Marca.Descricao come in that order.
				return new Expression<Func<object>>[] { () => produto.Id,
                                                        () => produto.Descricao,
                                                        () => produto.Marca.Descricao };
			}
		}

		#endregion
	}
}
