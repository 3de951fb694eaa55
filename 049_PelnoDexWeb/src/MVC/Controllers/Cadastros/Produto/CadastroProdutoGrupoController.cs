/*
 * Product-group register controller, routed under Cadastros/Produto/ProdutoGrupo with Index as the
 * default action. Index renders its view with the bound model. Grid rows come from the inherited
 * Read_GridCadastro.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Veltatec.Business;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Kendo.Mvc.UI;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.MVC.Extensions;
using PelnoDex.Web.Models.Cadastros.Produto;

namespace PelnoDex.Web.MVC.Controllers.Cadastros.Produto
{
    [RoutePrefix("Cadastros/Produto/ProdutoGrupo")]
    [Route("{action=Index}")]
    public class CadastroProdutoGrupoController : CadastroController<CadastroProdutoGrupoViewModel, ProdutoGrupoVO>
    {     

        /// <summary>
        /// This is the same string as CadastroOperacaoProdutoGrupoController.VIEW_PATH, so both
        /// controllers report one ViewPath.
        /// </summary>
        public const string VIEW_PATH = "Cadastros/Produto/ProdutoGrupo";
        public override string ViewPath
        {
            get
            {
                return VIEW_PATH;
            }
        }
        public ActionResult Index(CadastroProdutoGrupoViewModel model)
        {
            // View(model) picks the view by action name, so MVC looks for a view named Index.
            return View(model);
        }

    }
}
