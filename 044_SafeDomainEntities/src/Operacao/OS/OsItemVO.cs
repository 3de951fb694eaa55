/*
 * Declares the row shape of the OS_Items table as a SafeEntity subclass: one automatically keyed
 * record per item, holding an OS reference, a product reference, a number, a description, a
 * quantity and four separate price figures. Every member is a plain auto-property, and its Column
 * attribute supplies the stored column name and a header text.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.OS
{
    [Table(Name = "OS_Items", Description="Tabela de Itens de OS")]
    public class OsItemVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Automatic)]
        [Column(Name = "Cod", Header = "Cod")]
        public Double? Id { get; protected set; }

        /// <summary>
        /// The column named Codigo here is not the key, since the key sits in Cod above, while OsVO
        /// uses Codigo as its own key column.
        /// </summary>
        [Column(Name = "Codigo", Header = "OS", IsNullable = false)]
        public Double OS { get; set; }

        [Column(Name = "Produto", Header = "Produto", IsNullable = false)]
        public Double Produto { get; set; }

        [Column(Name = "Numero", Header = "Número", IsNullable = false)]
        public String Numero { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", IsNullable = false)]
        public String Descricao { get; set; }

        [Column(Name = "Qtd", Header = "Qtd", IsNullable = false)]
        public Decimal Quantidade { get; set; }

        [Column(Name = "PrecoTabela", Header = "Pr. Venda")]
        public Decimal PrecoTabela { get; set; }

        [Column(Name = "PrecoCusto", Header = "Pr. Custo")]
        public Decimal PrecoCusto { get; set; }

        [Column(Name = "PrecoCompra", Header = "Pr. Compra")]
        public Decimal PrecoCompra { get; set; }

        [Column(Name = "PrecoVenda", Header = "Preço")]
        public Decimal PrecoVenda { get; set; }

    }
}
