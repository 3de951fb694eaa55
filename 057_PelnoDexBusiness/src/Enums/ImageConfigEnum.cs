/*
 * Maps each image kind, numbered 0 to 7, to an Imagem attribute. The attribute gives pixel width
 * and height, one or more CadMenuEnum screens, a folder and a file-name format with a {0}
 * placeholder. For example, string.Format with 15 turns that format into 15.jpg.
 */
using PelnoDex.Business.Attributes;

namespace PelnoDex.Business.Enums
{
    public enum ImageConfigEnum
    {
        #region Produto       
        [Imagem(Width = 120, Height = 120, CadMenuId = CadMenuEnum.CadastroProduto, Folder = @"Produtos/120-120", NameStrFormat = @"{0}.jpg")]
        ProdutoMesa = 0,
        [Imagem(Width = 220, Height = 220, CadMenuId = CadMenuEnum.CadastroProduto, Folder = @"Produtos/220-220", NameStrFormat = @"{0}.jpg")]
        ProdutoGourmet = 1,
        [Imagem(Width = 300, Height = 300, CadMenuId = CadMenuEnum.CadastroProduto, Folder = @"Produtos/300-300", NameStrFormat = @"{0}.jpg")]
        ProdutoAtendimento = 2,
        #endregion

        #region Grupo
        [Imagem(Width = 120, Height = 120, CadMenuId = CadMenuEnum.CadastroGrupo, Folder = @"Grupo/120-120", NameStrFormat = @"{0}.jpg")]
        GrupoMesa = 3,
        [Imagem(Width = 220, Height = 220, CadMenuId = CadMenuEnum.CadastroGrupo, Folder = @"Grupo/220-220", NameStrFormat = @"{0}.jpg")]
        GrupoGourmet = 4,
        /// <summary>
        /// GrupoPDV uses the 300-by-300 size, matching the largest product entry.
        /// </summary>
        [Imagem(Width = 300, Height = 300, CadMenuId = CadMenuEnum.CadastroGrupo, Folder = @"Grupo/300-300", NameStrFormat = @"{0}.jpg")]
        GrupoPDV = 5,
        #endregion

        #region Cadastro - Produto
        /// <summary>
        /// Has the same size, menu, folder and format as ProdutoAtendimento, so both resolve to the
        /// same file for a given key.
        /// </summary>
        [Imagem(Width = 300, Height = 300, CadMenuId = CadMenuEnum.CadastroProduto, Folder = @"Produtos/300-300", NameStrFormat = @"{0}.jpg")]
        ProdutoCadastro = 6,
        #endregion

        #region Cliente
        /// <summary>
        /// Only this entry sets CadMenuIds, an array of two menus, instead of a single CadMenuId.
        /// </summary>
        [Imagem(Width = 300, Height = 300, CadMenuIds = new[] { CadMenuEnum.Cliente, CadMenuEnum.ClienteCadastroRapido }, Folder = @"Cliente/300-300", NameStrFormat = @"{0}.jpg")]
        ClientePDV = 7,
        #endregion
    }
}
