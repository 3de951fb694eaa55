/*
 * Maps the Convenio table to an agreement with a code and a required description of up to 60
 * characters. ConvVincSafeVO refers to this code when linking clients.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Convenio
{
    [Table(Name = "Convenio", Description = "Tabela de Convenio")]
    public class ConvenioSafeVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id
        {
            get;
            protected set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }
    }
}
