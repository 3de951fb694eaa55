using System;
using System.Web.Mvc;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Kendo.Mvc.UI;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.MVC.Extensions;
using PelnoDex.Web.Models.Cadastros.Produto;

namespace PelnoDex.Web.MVC.Controllers
{
    /// <summary>
    /// Both attribute routes map this controller under its own prefix, and an empty action segment
    /// falls back to Index.
    /// </summary>
    [RoutePrefix("Cadastros/Produto/ProdutoGrupoOperacao")]
    [Route("{action=Index}")]
    public class CadastroOperacaoProdutoGrupoController : CadastroOperacaoController<CadastroOperacaoProdutoGrupoViewModel, ProdutoGrupoVO>
    {
        /// <summary>
        /// Shares the same view folder as the product group listing controller, so both resolve
        /// views from one place.
        /// </summary>
        public const string VIEW_PATH = "Cadastros/Produto/ProdutoGrupo";
        public override string ViewPath
        {
            get
            {
                return VIEW_PATH;
            }
        }

        /// <summary>
        /// Renders the view named ProdutoGrupoOperacao explicitly rather than one named after the
        /// action.
        /// </summary>
        public ActionResult Index()
        {
            return View("ProdutoGrupoOperacao");
        }

        /// <summary>
        /// Builds a new group from the posted description, saves it, and returns the controller's
        /// MainViewModel with the generated Id filled in. Any exception is returned as an
        /// VeltatecResult instead of propagating.
        /// </summary>
        public override ActionResult Create(CadastroOperacaoProdutoGrupoViewModel viewModel)
        {
            try
            {

                ProdutoGrupoVO entity = new ProdutoGrupoVO();
                entity.Descricao = viewModel.TxtDescricao.Value;
                entity.SaveSingleOperation();
                // Runs after the save so that entity.Id holds the value assigned on saving.
                MainViewModel.TxtId.SetValue(entity.Id);

                return new VeltatecResult { Model = MainViewModel };
            }
            catch (Exception ex)
            {
                return VeltatecResult.Exception(ex);
            }
        }
    }
}
