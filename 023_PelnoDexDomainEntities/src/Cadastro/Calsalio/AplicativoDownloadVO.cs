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
    [Table(Name = "TbEgn_AplicativoDownload", Description = "Tabela de Aplicativos para Download")]
    public class AplicativoDownloadVO : PelnoDexEntity
    {
        #region propriedades

        /// <summary>
        /// Busca o ID da Entidade.
        /// </summary>
        [IncrementalKey, Column(Name = "cAplicativoDownload", Header = "Código", Description = "Código do Aplicativo para Download")]
        public Nullable<double> Id { get; set; }

        /// <summary>
        /// This is required, because it is not marked nullable. An application cannot be saved
        /// without a category.
        /// </summary>
        [BelongsTo(Name = "cAplicativoDownloadCategoria", ForeignKey = "cAplicativoDownloadCategoria", Header = "Categoria Aplicativo")]
        public AplicativoDownloadCategoriaVO ArquivoCategoria { get; set; }

        /// <summary>
        /// Recupera ou seta o titulo do relatorio
        /// </summary>
        [Column(Name = "Titulo", Header = "Título", Description = "Título do Relatório", Length = 1000, IsNullable = true)]
        public String Titulo { get; set; }

        /// <summary>
        /// Recupera ou seta a descricao do relatorio
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Relatório", Length = 1000, IsNullable = true)]
        public String Descricao { get; set; }

        /// <summary>
        /// Busca ou atribui o Path do AplicativoDownload.
        /// </summary>
        /// <value>
        /// O Path.
        /// </value>
        [Column(Name = "Path", Header = "Caminho", Description = "Caminho do Aplicativo", Length = 1000)]
        public String Path { get; set; }

        /// <summary>
        /// Busca ou atribui o Tamanho do AplicativoDownload.
        /// </summary>
        /// <value>
        /// O Tamanho.
        /// </value>
        [Column(Name = "Tamanho", Header = "Tamanho", Description = "Tamanho do Aplicativo")]
        public Int32 Tamanho { get; set; }

        /// <summary>
        /// Busca ou atribui a Versao do AplicativoDownload.
        /// </summary>
        /// <value>
        /// A Versao.
        /// </value>
        [Column(Name = "Versao", Header = "Versão", Description = "Versão do Aplicativo")]
        public String Versao { get; set; }

        /// <summary>
        /// Busca ou atribui a Data de upload do AplicativoDownload.
        /// </summary>
        /// <value>
        /// A Data.
        /// </value>
        [Column(Name = "Data", Header = "Data", Description = "Data", IsNullable = true)]
        public DateTime Data { get; set; }

        /// <summary>
        /// Busca ou atribui o Ativo do AplicativoDownload.
        /// </summary>
        /// <value>
        /// O Ativo.
        /// </value>
        [Column(Name = "Ativo", Header = "Ativo?", Description = "Arquivo Ativo?", Default = true)]
        public bool Ativo { get; set; }

        #endregion propriedades

        #region propriedades

        /// <summary>
        /// Descricao is nullable, so DefaultText can be null. Callers that display it should handle
        /// that case.
        /// </summary>
        public override string DefaultText => Descricao;

        #endregion propriedades
    }
}
