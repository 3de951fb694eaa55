using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwProdutosTabelaPrecoPDV", Description = "TbCad_ProdutoTabelaPreco")]
    public class PdvProdutoTabelaPrecoVW : SafeEntity
    {
        /// <summary>
        /// Codigo da tabela de Preco
        /// </summary>
        [CompositeKeyPart, Column(Name = "cTabelaPreco")]
        public double TabelaPrecoId { get; set; }

        /// <summary>
        /// Codigo do Produto
        /// </summary>
        [CompositeKeyPart, Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        /// <summary>
        /// Descrição da tabela de Preco
        /// </summary>
        [Column(Name = "Descricao" )]
        public string Descricao { get; set; }

        /// <summary>
        /// Preco de Venda
        /// </summary>
        [Column(Name = "PrecoVenda" )]
        public decimal PrecoVenda { get; set; }

        
        /// <summary>
        /// Preco de Atacado
        /// </summary>
        [Column(Name = "PrecoAtacado" )]
        public decimal PrecoAtacado { get; set; }

        
        /// <summary>
        /// Quantidade para Atacado
        /// </summary>
        [Column(Name = "QuantidadeAtacado" )]
        public decimal QuantidadeAtacado { get; set; }

        /// <summary>
        /// Codigo do Cliente
        /// </summary>
        [Column(Name = "cCliente" )]
        public double? ClienteId { get; set; }

        /// <summary>
        /// Price table entries per product. ClienteId is null when the price table is not tied to a
        /// client.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                // Without a description the text is, for example, "2 - 4051". With one, it becomes
                // "2 - 4051 (Varejo)". An empty string is treated the same as null.
                return string.IsNullOrEmpty(this.Descricao)
                    ? string.Format("{0} - {1}", TabelaPrecoId, ProdutoId)
                    : string.Format("{0} - {1} ({2})", TabelaPrecoId, ProdutoId, Descricao);
            }
        }
    }
}
