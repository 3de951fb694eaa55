/*
 * Maps a stored copy of an e-Pharma prescription image to TbOpr_EpharmaCopiaReceita. Each row is
 * keyed incrementally, optionally linked to a sale, and carries a file name, the host NSU and the
 * raw image bytes.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System.Data;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Epharma
{
    [Table(Name = "TbOpr_EpharmaCopiaReceita", Description = "Tabela de Cópias de Receitas e-Pharma")]
    public class EpharmaCopiaReceitaVO : PdvEntity
    {
        #region Campos

        [IncrementalKey]
        [Column(Name = "cCopiaReceita", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", IsNullable = true, Lazy = false)]
        public VendaVO Venda { get; set; }

        [Column(Name = "NSUHost", Header = "NSU do Host", Length = 20)]
        public string NSUHost { get; set; }

        [Column(Name = "Nome", Header = "Nome do Arquivo", Length = 100)]
        public string Nome { get; set; }

        /// <summary>
        /// Declared as DbType.Binary with no Length, so the attribute puts no size limit on the
        /// byte array.
        /// </summary>
        [Column(Name = "Imagem", Header = "Imagem", DbType = DbType.Binary)]
        public byte[] Imagem { get; set; }
        #endregion Campos

        public override string ToString()
        {
            // Only null falls back to the base text; an empty NSUHost is returned as it is.
            return NSUHost ?? base.ToString();
        }


    }
}
