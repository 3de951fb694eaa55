using System;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Veltatec.Business;
using Veltatec.Business.Contracts;
using Veltatec.Business.Facade;
using Veltatec.Data;
using Veltatec.Data.Expressions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Query;
using Veltatec.Data.Utils;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Fluent;
using Ext.Net;
using PelnoDex.Business.JObj.Implementations.Estoque;
using PelnoDex.Core.Delegate;
using PelnoDex.Core.Delegate.Operations;
using PelnoDex.Core.Extensions;
using PelnoDex.Core.Util;
using PelnoDex.Dao.Contracts.Cadastro.Pessoa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Contracts.VO;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Associado;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Produto.Compositions;
using PelnoDex.Domain.Entities.Cadastro.Produto.Variacoes;
using PelnoDex.Domain.Entities.Core.Cadastro;
using PelnoDex.Domain.Entities.Core.Financeiro;
using PelnoDex.Domain.Entities.Core.Sistema;
using PelnoDex.Domain.Entities.Core.Util;
using PelnoDex.Domain.Entities.Estoque;
using PelnoDex.Domain.Entities.Financeiro;
using PelnoDex.Domain.Entities.NotaFiscal;
using PelnoDex.Domain.Entities.View.Nfe;
using PelnoDex.Domain.Entities.View.Produto;
using PelnoDex.Domain.Utils;
using PelnoDex.Service.Contracts.Orcamento;
using PelnoDex.Service.Interface;
using PelnoDex.Web.MVC.Extensions;
using PelnoDex.Web.MVC.Helpers;
using PelnoDex.Web.MVC.Middleware.Ext.Net;
using PelnoDex.Web.Models.Cadastros.Produto;
using PelnoDex.WebUtils;

namespace PelnoDex.Web.MVC.Controllers.Cadastros.Produto
{
    /// <summary>
    /// Listing controller for product groups. The creation endpoint lives under
    /// ProdutoGrupoOperacao in CadastroOperacaoProdutoGrupoController.
    /// </summary>
    [RoutePrefix("Cadastros/Produto/ProdutoGrupo")]
    [Route("{action=Index}")]
    public class CadastroProdutoGrupoController : CadastroController<CadastroProdutoGrupoViewModel, ProdutoGrupoVO>
    {     

        /// <summary>
        /// Same folder as CadastroOperacaoProdutoGrupoController.VIEW_PATH, so both share views.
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
        /// The model binder builds the model from the request, and the model is passed straight to
        /// the default Index view.
        /// </summary>
        public ActionResult Index(CadastroProdutoGrupoViewModel model)
        {
            return View(model);
        }

    }
}
