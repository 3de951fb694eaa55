/*
 * Page model for an edit form over entity type E; the constructor creates a fresh E, so Entity
 * starts non-null.
 */
using PelnoDex.Domain.Contracts;
using System;
using System.Web;

namespace PelnoDex.Web.Models
{
    public class CadastroOperacaoViewModel<E> : PageViewModel where E : PelnoDexEntity, new()
    {
        public virtual E Entity { get; set; }

        public CadastroOperacaoViewModel()
        {
            Entity = Activator.CreateInstance<E>();
        }
    }
}
