/*
 * Maps one row of NotasFiscaisPropriaItens to an entity through the data framework's attributes:
 * Table names the table, each Column attribute names the column its property maps to, and
 * IncrementalKey marks Id as the generated key. The class holds no logic, so every value, tax
 * amounts included, is whatever the code that fills the item stores, and nothing here keeps totals
 * consistent with quantity and prices.
 */
using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.NFe
{
    /// <summary>
    /// Item of a Safe own invoice (SafeNotaFiscalPropriaVO): the invoice's model, series, number
    /// and direction, the product sold with its quantity, prices and totals, and its ICMS, IPI,
    /// PIS and COFINS.
    /// </summary>
    [TableAttribute(Name = "NotasFiscaisPropriaItens", Description = "Tabela de Itens de Notas Fiscais Eletrônicas")]
    public class SafeNotaFiscalPropriaItemVO : SafeEntity
    {
        /// <summary>
        /// The key here uses Method1 rather than database generation. The setter is still
        /// protected, so only this class or a subclass can set Id, and a new item starts with it
        /// null.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Method1)]
        [ColumnAttribute(Name = "Cod", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Modelo, Serie, NumeroNF and EntradaSaida together link the item to its invoice. Modelo
        /// is limited to 2 characters and EntradaSaida to 1.
        /// </summary>
        [ColumnAttribute(Name = "Modelo", Length = 2)]
        public string Modelo { get; set; }

        /// <summary>
        /// Serie, NumeroNF and Produto are nullable doubles in C#, but their columns carry no
        /// IsNullable flag.
        /// </summary>
        [ColumnAttribute(Name = "Serie")]
        public double? Serie { get; set; }

        [ColumnAttribute(Name = "NumeroNF")]
        public double? NumeroNF { get; set; }

        [ColumnAttribute(Name = "EntradaSaida", Length = 1)]
        public string EntradaSaida { get; set; }

        /// <summary>
        /// NItem, Cliente, Ean, Numero, Unidade, Ncm and IpiCst are the only columns marked
        /// nullable. The other string columns, such as Descricao, Cfop and the ICMS, PIS and COFINS
        /// CSTs, carry no such flag.
        /// </summary>
        [ColumnAttribute(Name = "NItem", IsNullable = true)]
        public double? NItem { get; set; }

        [ColumnAttribute(Name = "Cliente", IsNullable = true)]
        public double? Cliente { get; set; }

        [ColumnAttribute(Name = "Produto")]
        public double? Produto { get; set; }

        [ColumnAttribute(Name = "Ean", IsNullable = true)]
        public string Ean { get; set; }

        [ColumnAttribute(Name = "Numero", IsNullable = true)]
        public string Numero { get; set; }

        [ColumnAttribute(Name = "Descricao")]
        public string Descricao { get; set; }

        [ColumnAttribute(Name = "Unidade", IsNullable = true)]
        public string Unidade { get; set; }

        [ColumnAttribute(Name = "Ncm", IsNullable = true)]
        public string Ncm { get; set; }

        [ColumnAttribute(Name = "Cfop")]
        public string Cfop { get; set; }

        /// <summary>
        /// The quantity, price, total and tax fields are non-nullable decimals, so a value that was
        /// never set is 0 rather than null. Nothing here computes them: ValorTotalBruto,
        /// ValorTotalLiquido and the tax values hold only what the caller stored.
        /// </summary>
        [ColumnAttribute(Name = "Quantidade")]
        public decimal Quantidade { get; set; }

        [ColumnAttribute(Name = "PrecoTabela")]
        public decimal PrecoTabela { get; set; }

        [ColumnAttribute(Name = "PrecoBruto")]
        public decimal PrecoBruto { get; set; }

        [ColumnAttribute(Name = "Preco")]
        public decimal Preco { get; set; }

        [ColumnAttribute(Name = "DescontoGeral")]
        public decimal DescontoGeral { get; set; }

        [ColumnAttribute(Name = "Frete")]
        public decimal Frete { get; set; }

        [ColumnAttribute(Name = "OutrasDespesas")]
        public decimal OutrasDespesas { get; set; }

        [ColumnAttribute(Name = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        [ColumnAttribute(Name = "ValorTotalLiquido")]
        public decimal ValorTotalLiquido { get; set; }

        [ColumnAttribute(Name = "IcmsCst")]
        public string IcmsCst { get; set; }

        [ColumnAttribute(Name = "IcmsAliquota")]
        public decimal IcmsAliquota { get; set; }

        [ColumnAttribute(Name = "IcmsValorBaseCalculo")]
        public decimal IcmsValorBaseCalculo { get; set; }

        [ColumnAttribute(Name = "IcmsReducaoBaseCalculo")]
        public decimal IcmsReducaoBaseCalculo { get; set; }

        [ColumnAttribute(Name = "IcmsValor")]
        public decimal IcmsValor { get; set; }

        [ColumnAttribute(Name = "BaseMva")]
        public decimal BaseMva { get; set; }

        [ColumnAttribute(Name = "MvaAliquota")]
        public decimal MvaAliquota { get; set; }

        [ColumnAttribute(Name = "IcmsMva")]
        public decimal IcmsMva { get; set; }

        [ColumnAttribute(Name = "IpiCst", IsNullable = true)]
        public string IpiCst { get; set; }

        [ColumnAttribute(Name = "IpiAliquota")]
        public decimal IpiAliquota { get; set; }

        [ColumnAttribute(Name = "IpiValor")]
        public decimal IpiValor { get; set; }

        [ColumnAttribute(Name = "PisCst")]
        public string PisCst { get; set; }

        [ColumnAttribute(Name = "PisAliquota")]
        public decimal PisAliquota { get; set; }

        [ColumnAttribute(Name = "PisValorBaseCalculo")]
        public decimal PisValorBaseCalculo { get; set; }

        [ColumnAttribute(Name = "PisValor")]
        public decimal PisValor { get; set; }

        [ColumnAttribute(Name = "CofinsCst")]
        public string CofinsCst { get; set; }

        [ColumnAttribute(Name = "CofinsAliquota")]
        public decimal CofinsAliquota { get; set; }

        [ColumnAttribute(Name = "CofinsValorBaseCalculo")]
        public decimal CofinsValorBaseCalculo { get; set; }

        [ColumnAttribute(Name = "CofinsValor")]
        public decimal CofinsValor { get; set; }
    }
}
