using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    /// <summary>
    /// Entidade Cliente Foto
    /// </summary>
    [Table(Name = "ClientesFoto")]
    public class PdvClientesFotoVO : ClientesFotoVO
    {
        /// <summary>
        /// Checksum da imagem
        /// </summary>
        [Column(Name = "Checksum")]
        public string Checksum { get; set; }
    }
}
