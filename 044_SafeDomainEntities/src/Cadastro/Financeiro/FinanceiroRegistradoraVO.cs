/*
 * Maps the CaixaConta table to a record with a description of up to 40 characters and a numeric
 * value exposed as Tesouraria.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    [Table(Name = "CaixaConta")]
    public class FinanceiroRegistradoraVO : SafeEntity
    {

        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 40)]
        public string Descricao { get; set; }

        /// <summary>
        /// The property name differs from the column: CaixaFechamento is read and written through
        /// Tesouraria. It is a plain number, not a loaded reference.
        /// </summary>
        [Column(Name = "CaixaFechamento", Header = "Tesouraria")]
        public double Tesouraria { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }
}
