/*
 * Maps one row of the page table TbSys_Page to an entity through the column attributes on its
 * properties. It holds the page's text, URL, titles, serialized search, filter and grid settings,
 * and a few flags. Four properties have no Column attribute and sit beside the mapped ones. It
 * also overrides DefaultText and DefaultTextExpressions so that Descricao, and the Id plus
 * Descricao pair, are what represent a page as text.
 */
using Veltatec.Data.Framework.Attributes;
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using System.Data;

namespace PelnoDex.Domain.Entities.Sistema
{
    [Table(Name = "TbSys_Page", Description = "Tabela de Pages")]
    public class PageVO : PelnoDexEntity
    {
        /// <summary>
        /// Id is nullable, so a page that has not yet received its incremental key holds null here.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cPage", Header = "Código", Description = "Código da Page")]
        public Nullable<Double> Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Page", Length = 200)]  
        public string Descricao { get; set; }

        [Column(Name = "Url", Header = "Url", Description = "Url da Page", Length = 512)]
        public string Url { get; set; }
        
        /// <summary>
        /// Mapped as AnsiString with no Length, unlike the length-limited text columns around it.
        /// </summary>
        [Column(Name = "SearchConfig", Header = "Search Config", Description = "Dev Only", DbType = DbType.AnsiString)]
        public string SearchConfig { get; set; }
        [Column(Name = "EntityMd5", Header = "Entity MD5", Description = "Dev Only", Length = 256, Default = "")]
        public string EntityMd5 { get; set; }

       
        /// <summary>
        /// Both titles are declared non-nullable with an empty-string default.
        /// </summary>
        [Column(Name = "TituloAba", Header = "Título da Aba", Description = "Título da Aba", IsNullable = false, Length = 100, Default = "")]
        public string TituloAba { get; set; }

        [Column(Name = "TituloPage", Header = "Título da Página", Description = "Título da Página", IsNullable = false, Length = 100, Default = "")]
        public string TituloPage { get; set; }
        
        
        /// <summary>
        /// FilterConfig and GridConfig use IsMax instead of a fixed Length.
        /// </summary>
        [Column(Name = "FilterConfig", Header = "Config", IsNullable = true, IsMax = true)]
        public string FilterConfig { get; set; }

        [Column(Name = "GridConfig", Header = "Config", IsNullable = true, IsMax = true)]
        public string GridConfig { get; set; }

        /// <summary>
        /// This is a plain numeric column, not a BelongsTo reference, so no related entity is
        /// loaded through it.
        /// </summary>
        [Column(Name = "cMenuPreference", Header = "Código Menu Preferências", Description = "Código das Preferências", IsNullable = true)]
        public Nullable<Double> MenuPreference {get; set; }

        [Column(Name = "IsNotAutoLoad", Header = "IsNotAutoLoad?", Description = "IsNotAutoLoad?", Default = false)]
        public Boolean IsNotAutoLoad { set; get; }

        [Column(Name = "IsSpecific", Header = "IsSpecific?", Default = false)]
        public Boolean IsSpecific { get; set; }

        [Column(Name = "IsImpressao", Default = false)]
        public Boolean IsImpressao { get; set; }

        /// <summary>
        /// This and the next three properties carry no Column attribute, so none of them is among
        /// the table's declared columns.
        /// </summary>
        public Type EntityTypeConsulta { get; set; }

        public Type ConsultaClassType { get; set; }

        public string DropDownTemplate { get; set; }

        public bool IsSearchFieldOnly { get; set; }

        public override string DefaultText {
            // Falls back to the base text only when Descricao is null; an empty string is returned
            // as is.
            get { return Descricao ?? base.DefaultText; }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this instance, so Id and Descricao are read when an
                // expression is evaluated, not when the list is built.
                PageVO entityInstance = this;
                return ExpressionList.New(
                     () => entityInstance.Id,
                     () => entityInstance.Descricao
                );
            }
        }

    }
}
