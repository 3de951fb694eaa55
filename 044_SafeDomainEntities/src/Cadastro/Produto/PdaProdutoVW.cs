using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwPdaProdutos", IsView = true )]
    public class PdaProdutoVW : SafeEntity
    {
        /// <summary>
        /// Código do Produto
        /// </summary>
        [Column(Name = "Codigo" )]
        public double Id { get; set; }
        /// <summary>
        /// Seller code. Id carries no key attribute, so the view can return one row per product for
        /// each seller.
        /// </summary>
        [Column(Name = "Vendedor" , Header = "Código do Vendedor" )]
        public double VendedorId { get; set; }


        /// <summary>
        /// Código de Barras Principal
        /// </summary>
        [Column(Name = "Numero", Header = "Numero", IsNullable = false, Length = 50 )]
        public string Numero { get; set; }

        /// <summary>
        /// Código de Barras de Embalagem
        /// </summary>
        [Column(Name = "Numero1", Header = "Numero1", IsNullable = false, Length = 50 )]
        public string Numero1 { get; set; }

        /// <summary>
        /// Código de Barras Secundário
        /// </summary>
        [Column(Name = "Numero2", Header = "Numero2", IsNullable = false, Length = 50 )]
        public string Numero2 { get; set; }

        /// <summary>
        /// Código de Barras Terceiro
        /// </summary>
        [Column(Name = "Numero3", Header = "Numero3", IsNullable = false, Length = 50 )]
        public string Numero3 { get; set; }

        /// <summary>
        /// Código de Referência do Fornecedor
        /// </summary>
        [Column(Name = "RefFornecedor", Header = "RefFornecedor", IsNullable = false, Length = 50 )]
        public string RefFornecedor { get; set; }

        /// <summary>
        /// Descrição do Produto
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 100 )]
        public string Descricao { get; set; }

        /// <summary>
        /// Unidade de Medida do Produto
        /// </summary>
        [Column(Name = "Unidade", Header = "UN", Length = 2 )]
        public string Unidade { get; set; }

        /// <summary>
        /// Código do Grupo do Produto
        /// </summary>
        [Column(Name = "Grupo", Header = "Código do Grupo" )]
        public double GrupoId { get; set; }

        /// <summary>
        /// Código da Marca do Produto
        /// </summary>
        [Column(Name = "Marca", Header = "Código do Marca" )]
        public double MarcaId { get; set; }

        /// <summary>
        /// Preço de Venda do Produto
        /// </summary>
        [Column(Name = "PrecoVenda", Header = "Preço Venda" )]
        public double PrecoVenda { get; set; }

        /// <summary>
        /// Preço da Compra mais recente do Produto
        /// </summary>
        [Column(Name = "PrecoCompra", Header = "Preço Compra" )]
        public double PrecoCompra { get; set; }

        /// <summary>
        /// Preço Médio de Custo do Produto
        /// </summary>
        [Column(Name = "PrecoCusto", Header = "Preço Custo" )]
        public double PrecoCusto { get; set; }

        /// <summary>
        /// Desconto máximo para este produto
        /// </summary>
        [Column(Name = "DescontoMaximo", Header = "Desconto Máximo" )]
        public double DescontoMaximo { get; set; }

        /// <summary>
        /// Quantidade do produto por pacote
        /// </summary>
        [Column(Name = "QtdEmbalagem", Header = "Qtd Embalagem" )]
        public double QtdEmbalagem { get; set; }

        /// <summary>
        /// Codigo do CFOP do Produto
        /// </summary>
        [Column(Name = "CFOP", Header = "CFOP" )]
        public int Cfop { get; set; }

        /// <summary>
        /// CST do Produto
        /// </summary>
        [Column(Name = "CST", Header = "CST", Length = 3 )]
        public string Cst { get; set; }

        /// <summary>
        /// Alíquota do imposto
        /// </summary>
        [Column(Name = "DebitoICMS", Header = "Alíquota ICMS" )]
        public double IcmsAliquota { get; set; }

        /// <summary>
        /// Percentual de redução da base do imposto
        /// </summary>
        [Column(Name = "ReducaoDebitoICMS", Header = "Redução Valor Base Calculo ICMS" )]
        public double IcmsReducaoBaseCalculo { get; set; }

        /// <summary>
        /// Alíquota de IPI
        /// </summary>
        [Column(Name = "IPI", Header = "IPI" )]
        public double Ipi { get; set; }

        /// <summary>
        /// Iva
        /// </summary>
        [Column(Name = "IVA", Header = "IPI" )]
        public double Iva { get; set; }

        /// <summary>
        /// Alíquota do Iva
        /// </summary>
        [Column(Name = "AliquotaIVA", Header = "IPI" )]
        public double IvaAliquota { get; set; }

        /// <summary>
        /// Preço de Venda Condicional
        /// </summary>
        [Column(Name = "Condicional", Header = "Condicional" )]
        public double Condicional { get; set; }

        /// <summary>
        /// Quantidade em Estoque para Venda
        /// </summary>
        [Column(Name = "EstoqueVenda", Header = "Estoque da Venda" )]
        public double EstoqueVenda { get; set; }        

        /// <summary>
        /// Quantidade em Estoque para Pedido
        /// </summary>
        [Column(Name = "EstoquePedido", Header = "Estoque do Pedido" )]
        public double EstoquePedido { get; set; }        

        /// <summary>
        /// Data da Última alteração
        /// </summary>
        [Column(Name = "Alt_Data", IsNullable = true )]
        public DateTime AltData { get; set; }

        /// <summary>
        /// Código da Situação do Produto frente ao Pis
        /// </summary>
        [Column(Name = "CstPis", Header = "CST Pis" )]
        public string CstPis { get; set; }

        /// <summary>
        /// Percentual de Cobrança do Pis sobre o Produto
        /// </summary>
        [Column(Name = "PisValor", Header = "% Pis" )]
        public double PisValor { get; set; }

        /// <summary>
        /// Código da Situação do Produto frente ao Cofins
        /// </summary>
        [Column(Name = "CstCofins", Header = "CST Cofins" )]
        public string CstCofins { get; set; }

        /// <summary>
        /// Percentual de Cobrança do Cofins sobre o Produto
        /// </summary>
        [Column(Name = "CofinsValor", Header = "% Cofins" )]
        public double CofinsValor { get; set; }

        /// <summary>
        /// Código do Ncm do Produto
        /// </summary>
        [Column(Name = "NCM", Header = "NCM" )]
        public string NCM { get; set; }

        /// <summary>
        /// Código da Situação do Produto frente ao IPi
        /// </summary>
        [Column(Name = "CstIpi", Header = "Cst IPI" )]
        public string CstIPI { get; set; }

        /// <summary>
        /// Preço de Venda Para Condiçional
        /// </summary>
        [Column(Name = "PrecoCondicional", Header = "Preço Condicional" )]
        public double PrecoCondicional { get; set; }

        /// <summary>
        /// Preço de Venda a Vista
        /// </summary>
        [Column(Name = "PrecoVista", Header = "Preco Vista" )]
        public double PrecoVista { get; set; }

        /// <summary>
        /// Preço de Venda a Atacado
        /// </summary>
        [Column(Name = "PrecoAtacado", Header = "Preco Atacado" )]
        public double PrecoAtacado { get; set; }

        /// <summary>
        /// Preço de Venda 1
        /// </summary>
        [Column(Name = "Preco1", Header = "Preco1" )]
        public double Preco1 { get; set; }

        /// <summary>
        /// Preço de Venda 2
        /// </summary>
        [Column(Name = "Preco2", Header = "Preco2" )]
        public double Preco2 { get; set; }

        
        /// <summary>
        /// Preço de Venda 3
        /// </summary>
        [Column(Name = "Preco3", Header = "Preco3" )]
        public double Preco3 { get; set; }


        /// <summary>
        /// Preço de Venda 4
        /// </summary>
        [Column(Name = "Preco4", Header = "Preco4" )]
        public double Preco4 { get; set; }

        /// <summary>
        /// Preço de Venda 5
        /// </summary>
        [Column(Name = "Preco5", Header = "Preco5" )]
        public double Preco5 { get; set; }

        /// <summary>
        /// Preço de Venda da Promoção
        /// </summary>
        [Column(Name = "PrecoPromocao", Header = "PrecoPromocao" )]
        public double PrecoPromocao { get; set; }

        /// <summary>
        /// Indica se o produto permite quantidade fracionada
        /// </summary>
        [Column(Name = "EstDecimal", Header = "Quantidade Fracionada" )]
        public int EstDecimal { get; set; }

        /// <summary>
        /// Id do texto personalizado na nota fiscal
        /// </summary>
        [Column(Name = "MensagemNF", Header = "Mensagem NF" )]
        public int MensagemNF { get; set; }

        /// <summary>
        /// indica se será informado a observação no total
        /// </summary>
        [Column(Name = "InformarObsTotalPisCofinsNFe", Header = "InformarObsTotalPisCofinsNFe" )]
        public int InformarObsTotalPisCofinsNFe { get; set; }

        /// <summary>
        /// Localizaçao
        /// </summary>
        [Column(Name = "Localizacao", Header = "Localizacao" )]
        public string Localizacao { get; set; }

        /// <summary>
        /// Caracteristicas
        /// </summary>
        [Column(Name = "Caracteristicas", Header = "Caracteristicas" )]
        public string Caracteristicas { get; set; }

        /// <summary>
        /// Codigo da família do produto
        /// </summary>
        [Column(Name = "Familia" )]
        public double? Familia { get; set; }

        /// <summary>
        /// Quantidade minima de venda do produto
        /// </summary>
        [Column(Name = "QtdMinimaVenda", Header = "QtdMinimaVenda" )]
        public double QtdMinimaVenda { get; set; }

        /// <summary>
        /// Product view for the mobile sales devices. Descricao is mapped as not nullable, so the
        /// base text is only a fallback for unfilled instances. All prices and tax rates are
        /// doubles here, while the promotion and price table views use decimal, so comparing values
        /// across them can show small rounding differences. AltData is a non-nullable DateTime even
        /// though the column allows null, so a null read would need a default value. The four
        /// barcode fields, Numero through Numero3, are all searchable codes for the same product.
        /// Iva and IvaAliquota reuse the "IPI" header, so screens that use headers cannot tell
        /// these columns apart from Ipi. EstDecimal is an int flag, and nonzero is taken to mean
        /// fractional quantities are allowed. Familia is nullable because a product may have no
        /// family.
        /// </summary>
        public override string DefaultText => this.Descricao ?? base.DefaultText;
    }
}
