namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    /// <summary>
    /// A card brand (administradora), found by the name the TEF gives it (ChaveTEF).
    /// </summary>
    [Table(Name = "Administradora")]
    public class FinanceiroBandeiraCartaoVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "ChaveTEF", Header = "Chave TEF", IsNullable = true, Length = 60)]
        public string ChaveTEF { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }
}
