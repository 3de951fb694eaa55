/*
 * Two entities for stock movements: EntradaVO for the Entrada table and SaidaVO for Saida. They
 * declare identical columns with the same names, lengths and nullability flags. Nothing links the
 * two classes in code, so a column added or changed in one must be repeated in the other by hand
 * to keep them aligned. Both use generation method Method1 for the key and expose it with a
 * private setter, so only the class itself can assign it.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "Entrada")]
    public class EntradaVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Method1)]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; private set; }

        /// <summary>
        /// IsOnlyDatePart flags that only the date part of Data is meant to matter.
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = true)]
        public DateTime Data { get; set; }

        [Column(Name = "Produto", Header = "Produto", IsNullable = false)]
        public double Produto { get; set; }

        /// <summary>
        /// Descricao is limited to 50 characters, Obs to 40 and Usuario to 15.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "Numero", Header = "Número", IsNullable = true)]
        public string Numero { get; set; }

        /// <summary>
        /// Quantity and both prices are decimal, and purchase and sale prices are stored separately
        /// for each movement.
        /// </summary>
        [Column(Name = "Qtd", Header = "Quantidade", IsNullable = false)]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoCompra", Header = "Preço de Compra")]
        public decimal PrecoCompra { get; set; }

        [Column(Name = "PrecoVenda", Header = "Preço de Venda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "Obs", Header = "Observação", IsNullable = true, Length = 40)]
        public string Obs { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", IsNullable = true, Length = 15)]
        public string Usuario { get; set; }

        [Column(Name = "Venda", Header = "Venda", IsNullable = true)]
        public double? Venda { get; set; }

        /// <summary>
        /// New instances start with Controle set to 1 through the property initializer, not 0. Code
        /// that builds a movement without setting it stores 1.
        /// </summary>
        [Column(Name = "Controle", Header = "Controle", IsNullable = false)]
        public double Controle { get; set; } = 1;
    }

    /// <summary>
    /// Outgoing stock movement, with the same columns and the same Controle default of 1 as
    /// EntradaVO.
    /// </summary>
    [Table(Name = "Saida")]
    public class SaidaVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Method1)]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; private set; }

        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = true)]
        public DateTime Data { get; set; }

        [Column(Name = "Produto", Header = "Produto", IsNullable = false)]
        public double Produto { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "Numero", Header = "Número", IsNullable = true)]
        public string Numero { get; set; }

        [Column(Name = "Qtd", Header = "Quantidade", IsNullable = false)]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoCompra", Header = "Preço de Compra")]
        public decimal PrecoCompra { get; set; }

        [Column(Name = "PrecoVenda", Header = "Preço de Venda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "Obs", Header = "Observação", IsNullable = true, Length = 40)]
        public string Obs { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", IsNullable = true, Length = 15)]
        public string Usuario { get; set; }

        /// <summary>
        /// Venda is nullable, so a movement can leave it null.
        /// </summary>
        [Column(Name = "Venda", Header = "Venda", IsNullable = true)]
        public double? Venda { get; set; }

        [Column(Name = "Controle", Header = "Controle", IsNullable = false)]
        public double Controle { get; set; } = 1;
    }
}
