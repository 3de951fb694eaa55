/*
 * Request carrying the primary keys of notas fiscais próprias; PrimaryKeys is never initialized
 * here, so it stays null unless supplied.
 */
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.ViewModels.Operacoes.NotaFiscal
{
    /// <summary>
    /// View model de informacoes de notaPropria
    /// </summary>
    public class NotaFiscalPropriaInfosRequestViewModel
    {
        #region PROPRIEDADES
        public List<string> PrimaryKeys { get; set; }

        #endregion PROPRIEDADES
    }
}
