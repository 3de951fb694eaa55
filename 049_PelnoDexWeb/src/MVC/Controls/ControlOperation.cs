using System.Collections.Generic;

namespace PelnoDex.Web.MVC.Controls
{
    //Ao enviar uma requisição para Controller.Action ele retorna tbm as operações que deverão ser feitas
    //Retorna na mesma requisição ao inves de realizar várias
    public class ControlOperation
    {
        /// <summary>
        /// Serialized through its Id only, because Type is ignored.
        /// </summary>
        public ControlHolder Control { get; set; }

        public string Handler { get; set; }
        
        public List<object> Values { get; set; }
    }
}
