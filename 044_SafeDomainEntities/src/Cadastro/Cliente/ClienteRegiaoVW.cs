/*
 * Maps the VwRegioes view, marked IsView, with the same code, description and surcharge columns as
 * ClienteRegiaoVO.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "VwRegioes", Description = "Tabela de segmento de Regiões", IsView = true)]
    public class ClienteRegiaoVW : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id
        {
            get;
            protected set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Regiao", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        /// <summary>
        /// Unlike ClienteRegiaoVO, the surcharge here is double?, so a missing value stays null
        /// instead of becoming 0.
        /// </summary>
        [Column(Name = "AcrescimoPreco", Header = "Acréscimo Preço")]
        public double? AcrescimoPreco { get; set; }
    }
}
