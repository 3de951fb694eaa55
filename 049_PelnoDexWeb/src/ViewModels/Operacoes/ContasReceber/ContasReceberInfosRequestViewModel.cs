/*
 * Request carrying the primary keys of contas a receber; PrimaryKeys is not initialized, so it
 * stays null unless supplied.
 */
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.ViewModels.Operacoes.ContasReceber
{
    /// <summary>
    /// View model de informacoes de contasReceber
    /// </summary>
    public class ContasReceberInfosRequestViewModel
    {
        #region PROPRIEDADES
        public List<string> PrimaryKeys { get; set; }

        #endregion PROPRIEDADES
    }
}
