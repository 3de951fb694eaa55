using PelnoDex.Domain.Entities.Sistema;
using System.CodeDom.Compiler;

namespace PelnoDex.Web.WebReference
{
    [GeneratedCode("System.Web.Services", "4.7.2053.0")]
    public delegate void IsLiberadoCompletedEventHandler(object sender, IsLiberadoCompletedEventArgs e);
}
