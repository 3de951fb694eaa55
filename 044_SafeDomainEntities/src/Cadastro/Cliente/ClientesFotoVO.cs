/*
 * Maps the ClientesFoto table, where each row holds one client photo as binary data. A row belongs
 * to a client through the numeric Cliente code and is numbered within that client by NumeroFoto,
 * which maps the Codigo column. The row's own key, Id, maps the Cod column and is generated by the
 * database.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    /// <summary>
    /// Resumo de Cliente SAFE
    /// </summary>
    [Table(Name = "ClientesFoto")]
    public class ClientesFotoVO : SafeEntity
    {
        /// <summary>
        /// Id da Cliente
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Database)]
        [Column(Name = "Cod", Header = "Cod")]
        public double? Id
        {
            get;
            // The protected setter matches GenerationMethod.Database: the key comes from the
            // database, not from outside code.
            protected set;
        }

        /// <summary>
        /// Cliente
        /// </summary>
        [Column(Name = "Cliente", Header = "Código do Cliente", Description = "Código do Cliente")]
        public double Cliente
        { get; set; }

        /// <summary>
        /// Número da foto
        /// </summary>
        [Column(Name = "Codigo", Header = "Número da foto", Description = "Número da foto")]
        public int NumeroFoto
        { get; set; }

        /// <summary>
        /// Foto do Cliente foto
        /// </summary>
        [Column(Name = "Arq", Header = "Arquivo foto", Description = "Arquivo foto", IsMax = true, DbType = System.Data.DbType.Binary)]
        public byte[] Foto
        {
            // The whole photo is held in memory as a byte array. The column is declared IsMax with
            // DbType.Binary, so no length limit is set here.
            get;
            set;
        }

        /// <summary>
        /// Stream
        /// </summary>
        [Column(Name = "Stream", Header = "Stream", Description = "Stream")]
        public bool Stream
        {
            get;
            set;
        }
    }
}
