using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Atendimento;
using System;
using System.Data;


namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
	/// <summary>
	/// Classe que representa a tabela TbOpr_AtendimentoItemLog
	/// </summary>

	[Table(Name = "TbOpr_AtendimentoItemLog", Description = "Tabela de Log de Alteração Itens de Atendimento")]
	public class AtendimentoItemLogVO : PelnoDexEntity
	{
        /// <summary>
        /// Código da AtendimentoItemLog
        /// </summary>
        /// <value>Id</value>
        [IncrementalKey, Column(Name = "cAtendimentoItemLog", Header = "Código")]
        public Double? Id { get; protected set; }

        /// <summary>
        /// Código do Atendimento
        /// </summary>
        /// <value>Atendimento</value>
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Atendimento", IsNullable = false)]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// Código do ProdutoEmbalagem
        /// </summary>
        /// <value>ProdutoEmbalagem</value>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código da Embalagem do Produto", IsNullable = false, Lazy = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Código AtendimentoItem
        /// </summary>
        /// <value>AtendimentoItem</value>
        [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Description = "Código do Atendimento Item", IsNullable = true, Lazy = true)]
        public AtendimentoItemVO AtendimentoItem { get; set; }
        
        /// <summary>
        /// Ean do Produto
        /// </summary>
        /// <value>Ean</value>
        [Column(Name = "Ean", Header = "Ean", Description = "Ean do Produto", IsNullable = false, Length = 14)]
        public String Ean { get; set; }

        /// <summary>
        /// Descricao do Produto
        /// </summary>
        /// <value>Descricao</value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", IsNullable = false, Length = 200)]
        public String Descricao { get; set; }

        /// <summary>
        /// Quantidade de Embalagens
        /// </summary>
        /// <value>Quantidade</value>
        [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade de Embalagens do Produto", Precision = 15, Scale = 4)]
        public Decimal Quantidade { get; set; }

        /// <summary>
        /// Unidade
        /// </summary>
        /// <value>Unidade</value>
        [Column(Name = "Unidade", Header = "Unidade", IsNullable = false)]
        public String Unidade { get; set; }

        /// <summary>
        /// A ST (Situação Tributária) informa como deve ser trabalhado o item na frente de caixa, o código 1 é substituição tributária, código T tributado, já o código F, o item já foi pago na entrada (Ecf)
        /// </summary>
        /// <value>Situacao Tributaria</value>
        [Column(Name = "SituacaoTributaria", Header = "SituacaoTributaria")]
        public String SituacaoTributaria { get; set; }

        /// <summary>
        /// CST referente ao ICMS.
        /// </summary>
        /// <value>CST ICMS</value>
        [Column(Name = "CstIcms", Header = "CST ICMS")]
        public String CstIcms { get; set; }

        /// <summary>
        /// Aliquota ICMS.
        /// </summary>
        /// <value>Aliquota ICMS</value>
        [Column(Name = "IcmsPercentual", Header = "Aliquota ICMS")]
        public Decimal IcmsPercentual { get; set; }

        /// <summary>
        /// Preco de Compra
        /// </summary>
        /// <value>PrecoCompra</value>
        [Column(Name = "PrecoCompra", Header = "Pr. Compra", Description = "Preço de Compra da Embalagem do Produto")]
        public Decimal PrecoCompra { get; set; }

        /// <summary>
        /// Preco de Custo
        /// </summary>
        /// <value>PrecoCusto</value>
        [Column(Name = "PrecoCusto", Header = "Pr. Custo", Description = "Preço de Custo da Embalagem do Produto")]
        public Decimal PrecoCusto { get; set; }

        /// <summary>
        /// Preco de Atendimento
        /// </summary>
        /// <value>PrecoVenda</value>
        [Column(Name = "PrecoVenda", Header = "Pr. Venda", Description = "Preço de Atendimento da Embalagem do Produto")]
        public Decimal PrecoVenda { get; set; }

        /// <summary>
        /// Valor unitario liquido.
        /// </summary>
        /// <value>ValorUnitarioLiquido</value>
        [Column(Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido")]
        public Decimal ValorUnitarioLiquido { get; set; }

        /// <summary>
        /// Valor unitario bruto.
        /// </summary>
        /// <value>ValorUnitarioBruto</value>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto")]
        public Decimal ValorUnitarioBruto { get; set; }

        /// <summary>
        /// Valor Total Bruto do Item no Cupom
        /// </summary>
        /// <value>ValorTotalBruto</value>
        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public Decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// Valor Total Líquido do Item no Cupom
        /// </summary>
        /// <value>ValorTotalLiquido</value>
        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
        public Decimal ValorTotalLiquido { get; set; }

        /// <summary>
        /// DescontoValor
        /// </summary>
        /// <value>DescontoValor</value>
        [Column(Name = "DescontoValor", Header = "Desconto(R$)")]
        public Decimal DescontoValor { get; set; }

        /// <summary>
        /// Desconto Percentual
        /// </summary>
        /// <value>DescontoPercentual</value>
        [Column(Name = "DescontoPercentual", Header = "Desconto(%)")]
        public Decimal DescontoPercentual { get; set; }

        /// <summary>
        /// DescontoProdutoValor
        /// </summary>
        /// <value>DescontoProdutoValor</value>
        [Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)")]
        public Decimal DescontoProdutoValor { get; set; }

        /// <summary>
        /// Desconto Produto Percentual
        /// </summary>
        /// <value>DescontoProdutoPercentual</value>
        [Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)")]
        public Decimal DescontoProdutoPercentual { get; set; }

        /// <summary>
        /// Desconto Valor Total
        /// </summary>
        /// <value>DescontoValorTotal</value>
        public Decimal DescontoValorTotal { get { return this.DescontoValor + this.DescontoProdutoValor; } }

        /// <summary>
        /// AcrescimoValor
        /// </summary>
        /// <value>AcrescimoValor</value>
        [Column(Name = "AcrescimoValor", Header = "Acréscimo(R$)")]
        public Decimal AcrescimoValor { get; set; }

        /// <summary>
        /// Acrescimo Percentual
        /// </summary>
        /// <value>AcrescimoPercentual</value>
        [Column(Name = "AcrescimoPercentual", Header = "Acréscimo(%)")]
        public Decimal AcrescimoPercentual { get; set; }

        /// <summary>
        /// AcrescimoProdutoValor
        /// </summary>
        /// <value>AcrescimoProdutoValor</value>
        [Column(Name = "AcrescimoProdutoValor", Header = "Acréscimo Produto(R$)")]
        public Decimal AcrescimoProdutoValor { get; set; }

        /// <summary>
        /// Acrescimo Produto Percentual
        /// </summary>
        /// <value>AcrescimoProdutoPercentual</value>
        [Column(Name = "AcrescimoProdutoPercentual", Header = "Acréscimo Produto(%)")]
        public Decimal AcrescimoProdutoPercentual { get; set; }

        /// <summary>
        /// Acrescimo Valor Total
        /// </summary>
        /// <value>AcrescimoValorTotal</value>
        public Decimal AcrescimoValorTotal { get { return this.AcrescimoValor + this.AcrescimoProdutoValor; } }

        /// <summary>
        /// Outras Despesas Valor
        /// </summary>
        /// <value>OutrasDespesasValor</value>
        [Column(Name = "OutrasDespesasValor", Header = "Outras Despesas(R$)", Default = 0)]
        public Decimal OutrasDespesasValor { get; set; }

        /// <summary>
        /// Outras Despesas Percentual
        /// </summary>
        /// <value>OutrasDespesasPercentual</value>
        [Column(Name = "OutrasDespesasPercentual", Header = "Outras Despesas(%)", Default = 0)]
        public Decimal OutrasDespesasPercentual { get; set; }

        /// <summary>
        /// Outras Despesas Produto Valor
        /// </summary>
        /// <value>OutrasDespesasProdutoValor</value>
        [Column(Name = "OutrasDespesasProdutoValor", Header = "Outras Despesas Produto(R$)", Default = 0)]
        public Decimal OutrasDespesasProdutoValor { get; set; }

        /// <summary>
        /// Outras Despesas Produto Percentual
        /// </summary>
        /// <value>OutrasDespesasProdutoPercentual</value>
        [Column(Name = "OutrasDespesasProdutoPercentual", Header = "Outras Despesas Produto(%)", Default = 0)]
        public Decimal OutrasDespesasProdutoPercentual { get; set; }

        /// <summary>
        /// Outras Despesas Valor Total
        /// </summary>
        /// <value>OutrasDespesasValorTotal</value>
        public Decimal OutrasDespesasValorTotal { get { return this.OutrasDespesasValor + this.OutrasDespesasProdutoValor; } }

        /// <summary>
        /// Tipo
        /// </summary>
        /// <value>Tipo</value>
        [Column(Name = "Tipo", Header = "Tipo", Default = 0)]
        public AtendimentoItemLogTipoEnum Tipo { get; set; }

        /// <summary>
        /// Usuário
        /// </summary>
        /// <value>Usuario</value>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// DataAlteracao
        /// </summary>
        /// <value>DataAlteracao</value>
        [Column(Name = "DataAlteracao", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataAlteracao { get; set; }
    }
}
