/*
 * Bundles a Resumo, an array of Detalhe rows and an array of Proddevolvido entries. No constructor
 * runs, so all three members are null until set. Dates stay raw strings and counts are integers.
 */
using System;

namespace Veltatec.CalreLia.Model.Models
{
    public class HISTORICOACESSORet
    {
        public Resumo resumo { get; set; }
        public Detalhe[] detalhes { get; set; }

        /// <summary>
        /// Kept apart from detalhes, and each entry has its own numeric id.
        /// </summary>
        public Proddevolvido[] prodDevolvidos { get; set; }
    }

    public class Resumo
    {
        public string dataPrimeiroConsumo { get; set; }
        public string dataUltimoConsumo { get; set; }
        public int produtosPendentes_Interno { get; set; }
        public int produtosPendentes_EAN { get; set; }
        public int produtosPendentes_Devolvidos { get; set; }
        public string produtosPendentes_DataInicio { get; set; }

 
    }

    public class Detalhe
    {
        public string data { get; set; }
        public string metodo { get; set; }
        public string msg { get; set; }
        public Int32 requisicoes { get; set; }
        public Int32 enviados { get; set; }
        public Int32 retornados { get; set; }
    }

    public class Proddevolvido
    {
        /// <summary>
        /// Int32 here, whereas Produto.id is a string.
        /// </summary>
        public Int32 id { get; set; }
        public string codigo { get; set; }
        public string descricao { get; set; }
        public string dtinclusao { get; set; }
        public string dtdevolucao { get; set; }
        public string motivodevolucao {  get; set; }
    }
}
