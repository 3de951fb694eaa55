/*
 * Stores the binary image of a product group in TbCad_ProdutoGrupoImagem. It is keyed by
 * cProdutoGrupo, the same column that keys ProdutoGrupoVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoGrupoImagem", Description = "Grupos de Produtos/Mercadorias - Imagems")]
    public class ProdutoGrupoImagemVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cProdutoGrupo", Header = "Grupo")]
        public double GrupoId { get; set; }

        [Column(Name = "Imagem", Header = "Imagem", DbType = DbType.Binary)]
        public byte[] Imagem { get; set; }

        /// <summary>
        /// Shows only the group id and never the image bytes, e.g. GrupoId 12 gives "12".
        /// </summary>
        public override string DefaultText => GrupoId.ToString();

        #endregion
    }
}
