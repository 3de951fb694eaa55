using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Menus that reports and widgets hang from besides those the modules unlock.
        /// </summary>
        private static readonly double[] MENUS_RELATORIOS_WIDGETS = { 3, 192, 193, 207, 208, 218, 220, 225, 276, 314, 356, 359, 378, 409 };

        /// <summary>
        /// The pages are the ones the modules grant (see InitPaginasPorModulo), each once, numbered
        /// in the order of their paths; the page's file name is its title. Columns the rows must fill
        /// (the search config and entity hash, the menu's query string) are empty: no page has a
        /// stored search config, so each is specific (its grid is configured by its own code).
        /// </summary>
        static partial void InitPaginas()
        {
            Paginas = new Dictionary<string, PageVO>();
            PaginasById = new Dictionary<double, PageVO>();
            PaginasByEntityMd5 = new Dictionary<string, PageVO>();

            InitPaginasPorModulo();

            double id = 1;
            foreach (string url in PaginasPorModulo.Values.SelectMany(x => x).Distinct().OrderBy(x => x))
            {
                string titulo = Path.GetFileNameWithoutExtension(url);
                Paginas.AddPagina(url, new PageVO { Id = id++, Url = url, Descricao = titulo, TituloAba = titulo, TituloPage = titulo, SearchConfig = "", EntityMd5 = "", IsSpecific = true });
            }

            IndexarConsultas();
        }

        /// <summary>
        /// The menus are the ids the modules unlock (see InitMenusPorModulo) and those the reports
        /// and widgets point at, ordered by id; the id is the menu's level.
        /// </summary>
        static partial void InitMenus()
        {
            Menus = new Dictionary<double, MenuVO>();
            MenusPorNivel = new Dictionary<string, MenuVO>();

            InitMenusPorModulo();

            foreach (double id in MenusPorModulo.Values.SelectMany(x => x).Concat(MENUS_RELATORIOS_WIDGETS).Distinct().OrderBy(x => x))
            {
                string nivel = id.ToString("0000");
                Menus.AddMenu(id, new MenuVO { Id = id, Nivel = nivel, Descricao = nivel, IsMenu = true, IsSistema = true, QueryString = "" });
            }
        }
    }
}
