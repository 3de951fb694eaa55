/*
 * Maps the database view VwCentroCustoPDV to cost-centre rows with a description and separate
 * credit and debit flags.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    [Table(Name = "VwCentroCustoPDV", IsView = true, Description = "TbCad_FinanceiroCentroCustoGst")]
    public class PdvFinanceiroCentroCustoVW : SafeEntity
    {

        /// <summary>
        /// The key is a non-nullable double marked as a composite key part, unlike the nullable
        /// incremental keys of the table entities.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Codigo", Header = "Código")]
        public double Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        /// <summary>
        /// IsCredito and IsDebito are independent flags, so a row can carry both or neither.
        /// </summary>
        [Column(Name = "Credito", Header = "É Credito?")]
        public bool IsCredito { get; set; }

        [Column(Name = "Debito", Header = "É Débito?")]
        public bool IsDebito { get; set; }



        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }
}
