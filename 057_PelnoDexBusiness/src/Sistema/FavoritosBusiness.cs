/*
 * Keeps a per-user usage counter for menus and for reports. Each method looks up the counter row
 * for the given user and item. If there is no row, it creates one with the count set to 1. If a
 * row exists, it increments the count and saves only the counter column. The menu path first
 * checks that the menu exists in the database. Both methods use EntityUtils without an explicit
 * entity manager.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;

namespace PelnoDex.Business.Sistema
{
    public static class FavoritosBusiness
    {
        public static void ComputarFavoritos(UsuarioVO usuario, MenuVO menu)
        {
            try
            {
                // A null menu is ignored, and nothing is counted.
                if (menu == null) { return; }

                var menuCheck = new MenuVO();

                // Loads only the Id of the stored menu with the same Id, so no counter is ever
                // created for a menu that is not in the database.
                menuCheck = EntityUtils.GetEntityByCriteria(menuCheck,
                    ExpressionList.New(() => menuCheck.Id),
                    DetachedCriteria.New(()=> menuCheck.Id == menu.Id));

                if (menuCheck == null) { return; }

                var favorito = new FavoritoVO();

                // Fetches only Contador for this user and menu pair; a null result means the pair
                // has never been counted.
                favorito = EntityUtils.GetEntityByCriteria(favorito,
                    ExpressionList.New(() => favorito.Contador),
                    DetachedCriteria.New(() => favorito.Usuario.Id == usuario.Id, () => favorito.Menu.Id == menu.Id));

                if (favorito == null)
                {
                    // A first use starts the count at 1, and the whole entity is saved so that the
                    // Menu and Usuario references are stored with it.
                    favorito = new FavoritoVO();
                    favorito.Menu = menu;
                    favorito.Usuario = usuario;
                    favorito.Contador = 1;
                    EntityUtils.SaveSingleOperation(favorito);
                }
                else 
                {
                    // Increments the loaded value and writes back only Contador, so a stored 4
                    // becomes 5 without rewriting the other columns.
                    favorito.Contador++;
                    EntityUtils.SaveSingleOperation(favorito, () => favorito.Contador);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Counts the same way as for menus, but there is no null guard and no existence check on
        /// the report before it is counted.
        /// </summary>
        public static void ComputarFavoritosRelatorio(UsuarioVO usuario, RelatorioVO relatorio)
        {
            try
            {
                var favoritoRelatorio = new FavoritoRelatorioVO();

                favoritoRelatorio = EntityUtils.GetEntityByCriteria(favoritoRelatorio,
                    ExpressionList.New(() => favoritoRelatorio.Contador),
                    DetachedCriteria.New(() => favoritoRelatorio.Usuario.Id == usuario.Id, () => favoritoRelatorio.Relatorio.Id == relatorio.Id));

                if (favoritoRelatorio == null)
                {
                    favoritoRelatorio = new FavoritoRelatorioVO();
                    favoritoRelatorio.Relatorio = relatorio;
                    favoritoRelatorio.Usuario = usuario;
                    favoritoRelatorio.Contador = 1;
                    EntityUtils.SaveSingleOperation(favoritoRelatorio);
                }
                else
                {
                    favoritoRelatorio.Contador++;
                    EntityUtils.SaveSingleOperation(favoritoRelatorio, () => favoritoRelatorio.Contador);
                }
            }
            catch { throw; }
        }
    }
}
