using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    public class SearchConfig
    {
        /// <summary>
        /// Coluna de expansão automática da Consulta
        /// </summary>
        public Veltatec.Data.Framework.Attributes.ColumnAttribute AutoExpandColumn
        {
            get;
            set;
        }

        /// <summary>
        /// Title da tela de consulta
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// URL para Cadastro do Objeto
        /// </summary>
        public string UrlCadastroOperacao
        {
            get;
            set;
        }

        /// <summary>
        /// Ordenação Default
        /// </summary>
        public List<Veltatec.Data.Framework.SqlCommand.OrderBy> Order
        {
            get;
            set;
        }

        /// <summary>
        /// GridPanel da Consulta
        /// </summary>
        public PGridPanel GridPanel
        {
            get;
            set;
        }

        /// <summary>
        /// Entidade sendo consultada
        /// </summary>
        public Veltatec.Domain.Contracts.Contracts.IEntity EntityInstance
        {
            get;
            set;
        }

        /// <summary>
        /// Quando tivermos um MasterDetail precisaremos da Entity Mestre afim de adicionarmos o ForeignKey no Filtro da Entity de 'Aba'
        /// </summary>
        public Veltatec.Domain.Contracts.Contracts.IEntity FatherEntityInstance
        {
            get;
            set;
        }


        /// <summary>
        /// Filtros da Consulta
        /// </summary>
        public Dictionary<string, Veltatec.Data.Framework.Filtering.Filter> Filters
        {
            get;
            set;
        }

        /// <summary>
        /// Filtros da Consulta
        /// </summary>
        public Dictionary<string, Veltatec.Data.Framework.Filtering.Filter> FiltersByName
        {
            get;
            set;
        }

        public Dictionary<string, Dictionary<string, Filter>> FiltersSetCollection
        {
            get;
            set;
        }

        public HashSet<string> FiltersAll
        {
            get;
            set;
        }

        public Dictionary<string, Veltatec.Data.Framework.Filtering.Filter> FiltersAtLeastOne
        {
            get;
            set;
        }

        /// <summary>
        /// Metadados dos Grids
        /// </summary>
        /// 
        public Controls.Grids.Columns.ColumnMetaDataDictionary ColumnsMetaData
        {
            get;
            set;
        }

        public Dictionary<string, Controls.Grids.Columns.ColumnMetaData> ColumnsMetaDataByName
        {
            get;
            set;
        }

        /// <summary>
        /// Indica se usa o GridColumnConfiguration que seta os headers
        /// </summary>
        public bool HasColumnModel
        {
            get;
            set;
        }

#pragma warning disable CS1591 // Elemento de XML Comment ausente para tipo ou membro acessível publicamente

        public bool IsLockingGridView
        {
            get;
            set;
        }

        public bool IsInitialLoaded
        {
            get;
            set;
        }
#pragma warning restore CS1591 // Elemento de XML Comment ausente para tipo ou membro acessível publicamente

        /// <summary>
        /// Configurações de GridPage por usuário
        /// </summary>
        public Grids.GridConfigPageJsonCollection GridConfigPageToSave
        {
            get;
            set;
        }

        /// <summary>
        /// Configurações de GridPage por usuário
        /// </summary>
        public Grids.GridConfigPageJsonCollection GridConfig
        {
            get;
            set;
        }

#pragma warning disable CS1591 // Elemento de XML Comment ausente para tipo ou membro acessível publicamente

        public HashSet<string> UsuarioGridConfig
        {
            get;
            set;
        }
#pragma warning restore CS1591 // Elemento de XML Comment ausente para tipo ou membro acessível publicamente

        /// <summary>
        /// Campo Primary Key da Entity Mestre
        /// </summary>
        public Expression<Func<object>> PrimaryKeyExpression
        {
            get;
            set;
        }

        /// <summary>
        /// Contem expressoes sem dados na tela porem presente no filtro
        /// </summary>
        public List<Expression<Func<object>>> ExtraExpressions
        {
            get;
            set;
        }

        public bool IsCadastroConsulta
        {
            get;
            set;
        }

        /// <summary>
        /// Quando temos o mesmo AccessPath mais de uma vez na consulta precisamos do CEP para controlar
        /// </summary>
        public Dictionary<string, int> AccessPathCount
        {
            get;
            set;
        }

        public string RowTemplate
        {
            get;
            set;
        }

        public bool UseClientSideRenderer
        {
            get;
            set;
        }

        public string RestUrl
        {
            get;
            set;
        }

        public string GetGridDataFn
        {
            get;
            set;
        }

#pragma warning disable CS1591 // Elemento de XML Comment ausente para tipo ou membro acessível publicamente

        /// <summary>
        /// Configurações de Colunas por usuário
        /// </summary>
        public Grids.GridConfigUsuarioJsonCollection GridConfigUsuario
        {
            get;
            set;
        }
#pragma warning restore CS1591 // Elemento de XML Comment ausente para tipo ou membro acessível publicamente

        /// <summary>
        /// Propriedade utilizada para Guardar a primeira ordenação Default da Consulta se a ordenação for Acencendente e ela NÃO retorna Nulo da Filtragem
        /// o Client-Side Renderer mantem a primeira ordenação Ascendente correta caso CONTRÀRIO fica passando FALSE infinitamente quando a coluna é sempre
        /// NULA e ordenação da mesma é sempre ASC, 03/11/2023 - #139840 - Regra de Negócio para Ordenação Default do Ext.Net com Client-Side Renderer quando a mesma for ASC e sempre NULA na Filtragem
        /// </summary>
        public string DefaultSortAccessPath
        {
            get;
            set;
        }

        public Ext.Net.JsonReader JsonReader
        {
            // Assumes GridPanel, its primary store and its reader are already set. The cast throws
            // InvalidCastException if the reader is not a JsonReader.
            get
            {
                return (Ext.Net.JsonReader)GridPanel.Store.Primary.Reader.Reader;
            }
            set
            {
                // The existing readers are cleared first, so the store holds exactly one reader,
                // the assigned value.
                GridPanel.Store.Primary.Reader.Clear();
                GridPanel.Store.Primary.Reader.Add(value);
            }
        }

        /// <summary>
        /// Filters, FiltersAtLeastOne and FiltersSetCollection are keyed by filter key, while
        /// ColumnsMetaDataByName is keyed by "table.column".
        /// </summary>
        public SearchConfig()
        {
            // Every collection is created here, so callers can add to them without null checks on
            // a new instance.
            Filters = new Dictionary<string, Veltatec.Data.Framework.Filtering.Filter>();
            FiltersByName = new Dictionary<string, Veltatec.Data.Framework.Filtering.Filter>();
            FiltersAll = new HashSet<string>();
            FiltersSetCollection = new Dictionary<string, Dictionary<string, Veltatec.Data.Framework.Filtering.Filter>>();
            FiltersAtLeastOne = new Dictionary<string, Veltatec.Data.Framework.Filtering.Filter>();
            ColumnsMetaData = new Controls.Grids.Columns.ColumnMetaDataDictionary();
            ColumnsMetaDataByName = new Dictionary<string, Controls.Grids.Columns.ColumnMetaData>();
            ExtraExpressions = new List<Expression<Func<object>>>();
            Order = new List<Veltatec.Data.Framework.SqlCommand.OrderBy>();
            // A new search starts marked as initially loaded.
            IsInitialLoaded = true;
            AccessPathCount = new Dictionary<string, int>();
            // GridConfigPageToSave, GridConfigUsuario and UsuarioGridConfig are not created here
            // and stay null until they are assigned.
            GridConfig = new Grids.GridConfigPageJsonCollection();
        }

        /// <summary>
        /// Construtor recebendo entidade principal
        /// </summary>
        /// <param name="entity"></param>
        public SearchConfig(Veltatec.Domain.Contracts.Contracts.IEntity entity) : this()
        {
            EntityInstance = entity;
        }

        /// <summary>
        /// Adiciona dado de coluna
        /// </summary>
        /// <param name="columnMetaData"></param>
        public void AddColumnMetaDataByName(Controls.Grids.Columns.ColumnMetaData columnMetaData)
        {
            try
            {
                // Columns without a ColumnAttribute get no name key and are skipped here.
                if (columnMetaData.ColumnAttribute != null)
                {
                    // For a BelongsTo column the table comes from the access path itself; for any
                    // other column it comes from the declaring path, the part that owns the
                    // property. The key is then "table.column".
                    var tableAttribute  = columnMetaData.ColumnAttribute is Veltatec.Data.Framework.Attributes.BelongsToAttribute ? Veltatec.Data.Framework.Util.ManagedEntityUtils.GetTableAttribute(columnMetaData.AccessPath) : Veltatec.Data.Framework.Util.ManagedEntityUtils.GetTableAttribute(Veltatec.Data.Framework.Util.ManagedEntityUtils.ParseDeclaringPath(columnMetaData.AccessPath));
                    // The sequential order is the count before insertion, so the first column gets
                    // 0, the second 1, and so on. It is assigned even if AddUnique then declines
                    // the key.
                    columnMetaData.SequentialOrder = ColumnsMetaDataByName.Count;
                    ColumnsMetaDataByName.AddUnique(tableAttribute.Name + "." + columnMetaData.ColumnAttribute.ColumnName, columnMetaData);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Método que retorna o ColumnMetadata pelo nome da chave da coluna, se não encontrar, retorna nulo.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>ColumnMetadata ou nulo</returns>
        public Controls.Grids.Columns.ColumnMetaData GetColumnMetaDataByName(string key)
        {
            // Returns null instead of throwing when the key is absent, so callers must check the
            // result.
            if (ColumnsMetaDataByName.ContainsKey(key))
            {
                return ColumnsMetaDataByName[key];
            }
            return null;
        }

        /// <summary>
        /// Faz um processamento que busca todos os objetos pelo CaminhoNavegacao
        /// </summary>
        /// <param name="isAddMainEntity"></param>
        /// <returns></returns>
        public HashSet<string> GetAccessPaths(bool isAddMainEntity = true)
        {
            HashSet<string> accessPaths = new HashSet<string>();
            foreach (var item in ColumnsMetaData)
            {
                if (item.Value.LoadInQuery)
                {
                    // The main entity's own path is compared by the short type name. Any other
                    // path is added, and for lazy columns the declaring path is added too, so the
                    // owning object is loaded along with the lazy member.
                    if (item.Value.AccessPath != EntityInstance.GetType().Name)
                    {
                        accessPaths.Add(item.Value.AccessPath);

                        if (item.Value.Lazy)
                        {
                            accessPaths.Add(Veltatec.Data.Framework.Util.ManagedEntityUtils.ParseDeclaringPath(item.Value.AccessPath));
                        }
                    }
                    else if (isAddMainEntity)
                    {
                        accessPaths.Add(item.Value.AccessPath);
                    }
                }
            }

            // Extra expressions are fields that appear in the filter but are not shown on screen.
            // Their paths are added so the query still loads them. HashSet.Add already ignores
            // duplicates.
            foreach (Expression<Func<object>> item in ExtraExpressions)
            {
                string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(item);
                if (!accessPaths.Contains(accessPath))
                {
                    accessPaths.Add(accessPath);
                }
            }
            return accessPaths;
        }
        /// <summary>
        /// Retorna o caminho de navegação sem o caminho da classe concreta (Java ou .Net)
        /// </summary>
        /// <param name="isAddMainEntity"></param>
        /// <returns></returns>
        public HashSet<string> GetAccessPathsForGrid(bool isAddMainEntity = true)
        {
            Type type = EntityInstance.GetType();
            // The isAddMainEntity argument is not passed on here. GetAccessPaths runs with its
            // default of true, and the main entity's path is then removed by type name.
            HashSet<string> accessPaths = GetAccessPaths();

            if (accessPaths.Contains(type.Name))
            {
                accessPaths.Remove(type.Name);
            }
            return accessPaths;
        }

        /// <summary>
        /// Retorna todos os caminhos de navegação, inclusive o da entidade principal
        /// </summary>
        /// <returns></returns>
        public HashSet<string> GetAllAccessPaths()
        {
            // Unlike GetAccessPaths, this ignores LoadInQuery and always includes the main
            // entity's path, so every column contributes.
            HashSet<string> accessPaths = new HashSet<string>();
            foreach (var item in ColumnsMetaData)
            {
                if (item.Value.AccessPath != EntityInstance.GetType().Name)
                {
                    accessPaths.Add(item.Value.AccessPath);

                    if (item.Value.Lazy)
                    {
                        accessPaths.Add(Veltatec.Data.Framework.Util.ManagedEntityUtils.ParseDeclaringPath(item.Value.AccessPath));
                    }
                }
                else
                {
                    accessPaths.Add(item.Value.AccessPath);
                }
            }

            foreach (Expression<Func<object>> item in ExtraExpressions)
            {
                string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(item);
                if (!accessPaths.Contains(accessPath))
                {
                    accessPaths.Add(accessPath);
                }
            }

            return accessPaths;
        }

        /// <summary>
        /// Retorna um nome único para acesso ao gridpanel
        /// </summary>
        /// <param name="accessPath"></param>
        /// <returns></returns>
        public string GetUniqueGridName(string accessPath)
        {
            // The first request for an access path gets suffix 0 and each later one gets the next
            // number, so the same path used three times yields "path___0", "path___1" and
            // "path___2". The counter lives on this instance, so names are unique only within one
            // SearchConfig.
            if (!AccessPathCount.ContainsKey(accessPath))
            {
                AccessPathCount.Add(accessPath, 0);
                return accessPath + GRID_COUNT_SEPARATOR + AccessPathCount[accessPath].ToString();
            }
            else
            {
                // Once a path is in AccessPathCount, each call increments its count before
                // building the name, so a repeated path never reuses a suffix already handed out.
                AccessPathCount[accessPath] += 1;
                return accessPath + GRID_COUNT_SEPARATOR + AccessPathCount[accessPath].ToString();
            }
        }

        /// <summary>
        /// Separator between the access path and its occurrence count in grid names. Changing it
        /// changes every generated grid name.
        /// </summary>
        public const string GRID_COUNT_SEPARATOR = "___";
        
        /// <summary>
        /// Retorna as expressões usadas
        /// </summary>
        /// <param name="isAddMainEntity"></param>
        /// <returns></returns>
        public IEnumerable<Expression<Func<object>>> GetExpressions(bool isAddMainEntity = true)
        {
            // When isAddMainEntity is false, columns whose expression resolves to the main
            // entity's type name are left out. Extra expressions are always appended, and the
            // sequence is evaluated lazily on enumeration.
            return ColumnsMetaData.Where(x => isAddMainEntity || ExpressionProcessor.GetFullQualifiedAccessPath(x.Value.Expression) != EntityInstance.GetType().Name).Select(x => x.Value.Expression).Concat(ExtraExpressions);
        }

        public void AddFilterAtLeastOne(string key, Filter value)
        {
            // If a filter with this key is already registered, it is flagged in place so both
            // dictionaries refer to the at-least-one rule. Calling this before the filter exists
            // adds it only to FiltersAtLeastOne.
            if (Filters.ContainsKey(key))
            {
                Filters[key].IsAtLeastOne = true;
            }
            // Dictionary.Add throws ArgumentException if the same key is registered twice as
            // at-least-one.
            FiltersAtLeastOne.Add(key, value);
        }
    }
}
