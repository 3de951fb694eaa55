namespace PelnoDex.Domain.Entities.Cadastro.Calsalio
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using System;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Aplicativos para Download
    /// </summary>
    [Table(Name = "TbEgn_AplicativoDownloadCategoria", Description = "Tabela de Aplicativos para Download")]
    public class AplicativoDownloadCategoriaVO : PelnoDexEntity
    {
        #region propriedades

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cAplicativoDownloadCategoria", Header = "Código", Description = "Código da Categoria do Aplicativo")]
        public Nullable<double> Id { get; set; }
        
        /// <summary>
        /// Busca ou atribui a Descricao do AplicativoDownloadCategoria.
        /// </summary>
        /// <value>
        /// A Descricao.
        /// </value>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Categoria do Aplicativo")]
        public String Descricao { get; set; }

        #endregion propriedades

        /// <summary>
        /// The description doubles as the display text. It returns null when Descricao is unset,
        /// and no column length is declared for it.
        /// </summary>
        public override string DefaultText => Descricao;
    }
}
