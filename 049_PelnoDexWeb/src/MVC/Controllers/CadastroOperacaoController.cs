/*
 * Abstract base for register-operation controllers. Each subclass implements Create, and the
 * constructor gives every instance a new MainViewModel of type T.
 */
using System.Web.Mvc;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Models;
namespace PelnoDex.Web.MVC.Controllers
{
    public abstract class CadastroOperacaoController<T, E> : BaseController where T : CadastroOperacaoViewModel<E>, new() where E : PelnoDexEntity, new()
    {
        public abstract ActionResult Create(T viewModel);
        public T MainViewModel { get; set; }
        public CadastroOperacaoController() : base()
        {
            MainViewModel = new T();
        }
    }
}
