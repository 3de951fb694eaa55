/*
 * Reads product groups for the point of sale with their description, gourmet flag, image bytes,
 * image checksum and last-change timestamp. Each group is shown by its description.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_ProdutoGrupoPDV", Description = "TbCad_ProdutoGrupo", IsView = true)]
    public class ProdutoGrupoPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cProdutoGrupo")]
        public double Id { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        [Column(Name = "IsGourmet")]
        public bool IsGourmet { get; set; }

        /// <summary>
        /// The image is read as raw bytes, and its checksum is read as a separate string column.
        /// </summary>
        [Column(Name = "Imagem")]
        public byte[] Imagem { get; set; }

        [Column(Name = "ImagemChecksum")]
        public string ImagemChecksum { get; set; }

        [Column(Name = "DataAlteracao", IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        /// <summary>
        /// Falls back to the base DefaultText only when Descricao is null, so an empty description
        /// is returned as is.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
