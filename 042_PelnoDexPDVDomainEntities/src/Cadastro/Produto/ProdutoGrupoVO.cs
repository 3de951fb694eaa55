using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{

    /// <summary>
    /// Product groups. ImagemChecksum is kept here, separate from the image table.
    /// </summary>
    [Table(Name = "TbCad_ProdutoGrupo", Description = "Grupos de Produtos/Mercadorias")]
    public class ProdutoGrupoVO : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Id do Grupo de Produto
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProdutoGrupo", Header = "Código")]
        public double Id { get; set; }

        /// <summary>
        /// Descrição do Grupo de Produtos
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Indicador de Grupo de Produtos Gourmet
        /// </summary>
        [Column(Name = "IsGourmet", Header = "É Gourmet?")]
        public bool IsGourmet { get; set; }

        /// <summary>
        /// Checksum de Imagem
        /// </summary>
        [Column(Name = "ImagemChecksum", Header = "Checksum", Length = 50)]
        public string ImagemChecksum { get; set; }

        /// <summary>
        /// Falls back to the base text only when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;

        #endregion
    }
}
