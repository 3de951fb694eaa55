using System.Web.Mvc;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Kendo.Mvc.UI;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Models;

namespace PelnoDex.Web.MVC.Controllers
{
    /// <summary>
    /// Generic listing controller. T is the grid model for entity E, and every derived controller
    /// inherits the grid read action.
    /// </summary>
    public class CadastroController<T,E>: BaseController where T : GridViewModel<E>,new() where E : PelnoDexEntity , new()
    {
        /// <summary>
        /// Kendo grid data source endpoint. The DataSourceRequest attribute binds the paging,
        /// sorting and filtering sent by the grid, and filterText is passed along with the model to
        /// GridHelper.
        /// </summary>
        public ActionResult Read_GridCadastro([DataSourceRequest] DataSourceRequest request, T model, string filterText)
        {
            return GridHelper.Read<E>(request, model, filterText);
        }

    }
    
}
