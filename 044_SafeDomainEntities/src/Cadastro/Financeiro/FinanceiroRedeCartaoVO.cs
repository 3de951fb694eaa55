/*
 * Maps the OperadoraCartao table to a record with a description and a Rede name, both declared
 * non-nullable.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    [Table(Name = "OperadoraCartao")]
    public class FinanceiroRedeCartaoVO : SafeEntity
    {

        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Rede is limited to 30 characters and is kept apart from Descricao. Only Descricao feeds
        /// DefaultText.
        /// </summary>
        [Column(Name = "Rede", Header = "Rede", IsNullable = false, Length = 30)]
        public string Rede { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }
}
