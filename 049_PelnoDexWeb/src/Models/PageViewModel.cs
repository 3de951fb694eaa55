/*
 * Common base for the page view models; it holds no data of its own.
 */
using System.Web;

namespace PelnoDex.Web.Models
{
    public class PageViewModel
    {
        public PageViewModel() { }
    }
}
