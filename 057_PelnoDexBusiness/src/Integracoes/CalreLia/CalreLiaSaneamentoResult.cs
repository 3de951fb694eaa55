/*
 * Carries the outcome of one sanitation return: the raw SaneamentoRet, how many products were sent
 * and found, the returned items grouped by EAN, the tax rules processed, and two string-keyed
 * dictionaries of CalreLiaRegraTributariaVO.
 */
using PelnoDex.Domain.Entities.CalreLia;
using System.Collections.Generic;
using Veltatec.CalreLia.Model.Models;

namespace PelnoDex.Business.Integracoes.CalreLia
{
    /// <summary>
    /// Resultado de um retorno do saneamento já separado por regra tributária e por EAN.
    /// </summary>
    public class CalreLiaSaneamentoResult
    {
        public IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> EanSanemaentoItemDictionary { get; set; }

        public int QtdProdutosEnviados { get; set; }

        public int QtdProdutosEncontrados { get; set; }

        public SaneamentoRet SaneamentoRet { get; set; }

        public List<CalreLiaRegraTributariaProcessada> RegrasTributariasProcessadas { get; set; }

        public Dictionary<string, CalreLiaRegraTributariaVO> CalreLiaRegraTributariaDictionary { get; set; }

        public Dictionary<string, CalreLiaRegraTributariaVO> EanRegraDicitonary { get; set; }
    }
}
