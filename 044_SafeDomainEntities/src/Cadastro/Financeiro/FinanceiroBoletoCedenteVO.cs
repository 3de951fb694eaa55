/*
 * Maps rows of the BoletoCedente table to a record of bank, agency, account, wallet, agreement and
 * "nosso número" fields plus six short message lines. The mapping attributes give each property
 * its column name, grid header and maximum length. The Codigo key is marked as incrementally
 * generated. CaixaConta is kept as a bare number, with no navigation property.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;




    [Table(Name = "BoletoCedente")]
    public class FinanceiroBoletoCedenteVO : SafeEntity
    {

        /// <summary>
        /// Nullable, so a record can exist with no key value; the IncrementalKey attribute marks
        /// Codigo as the generated key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id { get; set; }

        /// <summary>
        /// Plain number rather than a BelongsTo reference, so no related record is loaded with it
        /// and nothing here checks that the value exists.
        /// </summary>
        [Column(Name = "CaixaConta", Header = "CaixaConta")]
        public double? CaixaConta { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "Carteira", Header = "Carteira", Length = 20)]
        public string Carteira { get; set; }

        [Column(Name = "Cedente", Header = "Cedente", Length = 20)]
        public string Cedente { get; set; }

        [Column(Name = "Agencia", Header = "Agencia", Length = 20)]
        public string Agencia { get; set; }

        [Column(Name = "Banco", Header = "Banco", Length = 20)]
        public string Banco { get; set; }

        [Column(Name = "NomeBanco", Header = "NomeBanco", Length = 50)]
        public string NomeBanco { get; set; }

        /// <summary>
        /// At 200 characters, CampoLivre is the widest text column in this entity; longer values
        /// exceed the declared length.
        /// </summary>
        [Column(Name = "CampoLivre", Header = "CampoLivre", Length = 200)]
        public string CampoLivre { get; set; }

        /// <summary>
        /// NossoNumeroP1 and NossoNumeroP2 are two separate 20-character columns rather than one
        /// combined value.
        /// </summary>
        [Column(Name = "NossoNumeroP1", Header = "NossoNumeroP1", Length = 20)]
        public string NossoNumeroP1 { get; set; }

        [Column(Name = "NossoNumeroP2", Header = "NossoNumeroP2", Length = 20)]
        public string NossoNumeroP2 { get; set; }

        [Column(Name = "Conta", Header = "Conta", Length = 20)]
        public string Conta { get; set; }



        /// <summary>
        /// Msg1 through Msg6 are six independent columns of up to 50 characters each.
        /// </summary>
        [Column(Name = "Msg1", Header = "Msg1", Length = 50)]
        public string Msg1 { get; set; }

        [Column(Name = "Msg2", Header = "Msg2", Length = 50)]
        public string Msg2 { get; set; }

        [Column(Name = "Msg3", Header = "Msg3", Length = 50)]
        public string Msg3 { get; set; }

        [Column(Name = "Msg4", Header = "Msg4", Length = 50)]
        public string Msg4 { get; set; }

        [Column(Name = "Msg5", Header = "Msg5", Length = 50)]
        public string Msg5 { get; set; }

        [Column(Name = "Msg6", Header = "Msg6", Length = 50)]
        public string Msg6 { get; set; }

        [Column(Name = "PDA", Header = "PDA", Length = 50)]
        public bool PDA { get; set; }

        [Column(Name = "Convenio", Header = "Convenio", Length = 20)]
        public string Convenio { get; set; }


        /// <summary>
        /// Only defers to SafeEntity, so unlike the other entities here, Descricao is not used as
        /// display text.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return base.DefaultText;
            }

        }
    }

}
