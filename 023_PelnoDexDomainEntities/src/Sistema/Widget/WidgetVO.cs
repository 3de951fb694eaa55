using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Sistema.Widget
{
    /// <summary>
    /// Classe de Cadastro da Widget
    /// </summary>
    [Table(Name = "TbSys_Widget", Description = "Tabela de Cadastro de Widgets do sistema")]
    public class WidgetVO : PelnoDexEntity
    {
        /// <summary>
        /// Esta propriedade define o código do widget
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cWidget", Header = "Código", Description = "Código do Widget")]
        public Nullable<Double> Id { get; set; }

        /// <summary>
        /// Esta propriedade define a descrição do widget
        /// </summary>
        [Column(Name = "Descricao", Header = "Widget", Description = "Descrição do Widget")]
        public String Descricao { get; set; }

        /// <summary>
        /// Esta propriedade define a descrição do widget
        /// </summary>
        [Column(Name = "DescricaoResumida", Header = "Descricao Resumipara para Mobile", Description = "Descrição do Widget")]
        public String DescricaoResumida { get; set; }

        /// <summary>
        /// Esta propriedade define a Url do widget
        /// </summary>
        [Column(Name = "Url", Header = "Url", Description = "Url do Widget", Length = 200)]
        public String Url { get; set; }

        /// <summary>
        /// Esta propriedade define a largura do widget
        /// </summary>
        [Column(Name = "Width", Header = "Largura", Description = "largura do Widget", Default = 230)]
        public int Width { get; set; }

        /// <summary>
        /// Esta propriedade define em qual coluna o widget será exibido
        /// </summary>
        [Column(Name = "Coluna", Header = "Coluna", Description = "Coluna em que o widget irá se posicionar", Default = 1)]
        public int Coluna { get; set; }

        /// <summary>
        /// Esta propriedade define a posição do widget
        /// </summary>
        [Column(Name = "Position", Header = "Posição", Default = 0)]
        public int Position { get; set; }

        /// <summary>
        /// Esta propriedade define a altura do widget
        /// </summary>
        [Column(Name = "Height", Header = "Altura", Description = "Altura do Widget", Default = 230)]
        public int Height { get; set; }

        /// <summary>
        /// Esta propriedade define o ícone do widget
        /// </summary>
        [Column(Name = "IconeClass", Header = "Classe css do widget", Description = " Classe css do widget", Default = "")]
        public String IconeClass { get; set; }

        /// <summary>
        /// Optional link to a page; null leaves the widget with no page.
        /// </summary>
        [BelongsTo(Name = "cPage", ForeignKey = "cPage", IsNullable = true)]
        public PageVO Page { get; set; }

        /// <summary>
        /// Esta propriedade define a querystring a ser passada por requisição ao backend
        /// </summary>
        [Column(Name = "QueryStringRequested", Header = "QueryStringRequested", Description = "Query strings da url do Widget", IsNullable = true)]
        public String QueryStringRequested { get; set; }

        /// <summary>
        /// Esta propriedade define a Url de configuração do widget
        /// </summary>
        [Column(Name = "UrlConfig", Header = "Url da Configuração", Description = "Url da Configuração do Widget", Length = 200, IsNullable = true)]
        public String UrlConfig { get; set; }

        /// <summary>
        /// Esta propriedade define a largura da configuração do widget
        /// </summary>
        [Column(Name = "WidthConfig", Header = "Largura da Configuração", Description = "largura da Configuração do Widget", Default = 230, IsNullable = true)]
        public int WidthConfig { get; set; }

        /// <summary>
        /// Esta propriedade define a altura da configuração do widget
        /// </summary>
        [Column(Name = "HeightConfig", Header = "Altura da Configuração", Description = "Altura da Configuração do Widget", Default = 230, IsNullable = true)]
        public int HeightConfig { get; set; }

        /// <summary>
        /// Esta propriedade define o nome no componente do widget
        /// </summary>
        [Column(Name = "Componente", IsNullable = true)]
        public String Componente { get; set; }


    }
}
