/*
 * Maps a product storeroom record to table TbCad_ProdutoAlmoxarifado. The Id is an incremental key
 * whose setter is protected, so outside code can only read it. The company reference forms part of
 * the composite key, and the description is required and holds up to 60 characters.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Cadastro de Almoxarifados de Estocagem de Produto.
    /// </summary>
    [Table(Name = "TbCad_ProdutoAlmoxarifado", Description = "Tabela de Cadastro de Almoxarifados de Estocagem de Produto")]
    public class ProdutoAlmoxarifadoVO : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Código do Almoxarifado do Produto.
        /// </summary> 
        [IncrementalKey]
        [Column(Name = "cProdutoAlmoxarifado", Header = "Código", Description = "Código do Almoxarifado do Produto")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Código da Empresa.
        /// </summary> 
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Descrição do Almoxarifado.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Almoxarifado do Produto", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }
        #endregion

        #region Propriedades Próprias        
        /// <summary>
        /// Shows the storeroom by its description alone, with no fallback to Id or company, so a
        /// record whose Descricao is null gives a null DefaultText.
        /// </summary>
        public override string DefaultText { get { return this.Descricao; } }
        #endregion
    }
}
