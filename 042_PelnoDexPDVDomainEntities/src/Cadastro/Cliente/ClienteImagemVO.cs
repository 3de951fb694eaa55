/*
 * Maps table TbCad_ClienteImagem to an entity that stores one byte-array Imagem together with a
 * ClienteId read from column cCliente.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "TbCad_ClienteImagem", Description = "Imagens de Clientes")]
    public class ClienteImagemVO : PdvEntity
    {
        /// <summary>
        /// Id has a protected setter and carries IncrementalKey instead of CompositeKeyPart, so
        /// only this class and its subclasses can assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cClienteImagem", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "cCliente", Header = "Cliente Id")]
        public double ClienteId { get; set; }

        [Column(Name = "Imagem", Header = "Imagem", IsNullable = true)]
        public byte[] Imagem { get; set; }
    }
}
