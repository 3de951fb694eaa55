/*
 * Keeps one list of control operations for each web request in HttpContext.Current.Items. The list
 * is created on first access, so every later call in the same request adds to and reads that same
 * list.
 */
using System.Collections.Generic;

namespace PelnoDex.Web.MVC.Controls
{
    public static class ControlHandler
    {
        public const string CONTROLSOPERATION = "CONTROLSOPERATION";

        public static IList<ControlOperation> GetOperations()
        {
            //Pesquisa nos itens da requisição web atual
            IList<ControlOperation> operations = (IList<ControlOperation>)System.Web.HttpContext.Current.Items[CONTROLSOPERATION];

            if (operations == null)
            {
                operations = new List<ControlOperation>();
                System.Web.HttpContext.Current.Items.Add(CONTROLSOPERATION, operations);
            }

            return operations;
        }
    }
}
