namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    /// <summary>
    /// Maps the BandeiraCartao table of card brands (TaxaCartao.BandeiraCartao holds its code);
    /// ChaveTEF is the name the TEF gives the brand.
    /// </summary>
    [Table(Name = "BandeiraCartao")]
    public class FinanceiroBandeiraCartaoVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "ChaveTEF", Header = "Chave TEF", IsNullable = true, Length = 60)]
        public string ChaveTEF { get; set; }

        /// <summary>
        /// Returns Descricao, or the base text when it is null.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }
}
