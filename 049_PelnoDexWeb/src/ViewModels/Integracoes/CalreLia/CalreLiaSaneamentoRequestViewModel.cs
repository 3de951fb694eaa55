/*
 * Grid payload extended with integer counts of product packages: the total, and those selected,
 * pending, found, not found and saneados.
 */
using Newtonsoft.Json;
using PelnoDex.Web.ViewModels.Generic;
using System.Web;

namespace PelnoDex.Web.ViewModels.Integracoes.CalreLia
{
    public class CalreLiaSaneamentoRequestViewModel : UcGridPanelViewModel
    {
        public int ProdutoEmbalagemTotalQtd { get; set; }
        public int SelecionadosQtd { get; set; }
        public int PendentesQtd { get; set; }
        public int EncontradosQtd { get; set; }
        public int NaoEncontradosQtd { get; set; }
        public int SaneadosQtd { get; set; }
    }
}
