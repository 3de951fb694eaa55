/*
 * Holds a retCabecalho and a Grupo array. The constructor sets both, so a new instance has a
 * header with default fields and zero groups rather than nulls.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class SaneamentoRet
    {
        public retCabecalho cabecalho { get; set; }
        public Grupo[] grupo { get; set; }

        public SaneamentoRet()
        {
            cabecalho = new retCabecalho();
            grupo = new Grupo[0];
        }
    }

    public class retCabecalho
    {
        public string cnpj { get; set; }
        public int crt { get; set; }
        /// <summary>
        /// Int here, but a string in envCabecalho.
        /// </summary>
        public int codFaixa { get; set; }
        public int amb { get; set; }
        public string dthr { get; set; }
        public int prodEnv { get; set; }
        public int prodRet { get; set; }
        public string transacao { get; set; }
        public string mensagem { get; set; }
    }
}
