using PelnoDex.Domain.Entities.CalreLia;
using System.Collections.Generic;

namespace PelnoDex.Business.Integracoes.CalreLia
{
    /// <summary>
    /// Representa a resposta do retorno do processamento da regra tributária, juntamente com um dicionário
    /// com os Eans do retorno que devem ser salvos porque são válidos para o processamento das NFs
    /// </summary>
    public class CalreLiaRegraTributariaProcessada
    {
        /// <summary>
        /// Representa o retorno da regra tributária do calreLia
        /// </summary>
        public CalreLiaRegraTributariaVO CalreLiaRegraTributaria { get; set; }

        /// <summary>
        /// Representa a lista de eans que vão ser salvos para esta Regra Tributária e um dicionário que une 
        /// os saneamentos agrupados pelo Código de Barras para que seja possível criar o item para a nota fiscal
        /// referente.
        /// <para>
        /// Key -> Ean(Código de Barras)
        /// Value -> CalreLiaSaneamentoFiscalItemVO
        /// </para>
        /// </summary>
        public IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> EanRetornoValidoDictionary { get; set; }
    }
}
