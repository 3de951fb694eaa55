/*
 * Plain data holders: a Cabecalho with a count and a message, and an array of Produto. Cabecalho
 * and Produto are also used by DescricaoProdutosRetorno and REMOVEDEVOLVIDOSItens.
 */
using System;

namespace Veltatec.CalreLia.Model.Models
{
    public class ALTERADOSRet
    {
        public Cabecalho cabecalho { get; set; }
        public Produto[] produto { get; set; }
    }

    public class Cabecalho
    {
        public string CNPJ { get; set; }
        public string UF { get; set; }
        public Int32 produtosRetornados { get; set; }
        public string mensagem { get; set; }
        
    }

    public class Produto
    {
        public string codigo { get; set;}
        public string id { get; set; }
        public string descricao { get; set; }
        public string ean { get; set; }
        /// <summary>
        /// Dates are kept as raw strings and are not parsed here.
        /// </summary>
        public string dtultcons { get; set; }
        public string dtrev { get; set; }
    }

}
