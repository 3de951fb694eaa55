/*
 * Groups block 0's records 0000, 0001 and 0990, each created by the internal constructor.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
	public class Bloco0 : Bloco
	{
		internal Bloco0()
		{
			Registro0000 = new Registro0000();
			Registro0001 = new Registro0001();
			Registro0990 = new Registro0990();
		}

		public Registro0000 Registro0000 { get; set; }
		public Registro0001 Registro0001 { get; set; }
        /// <summary>
        /// Only this one can't be replaced from outside.
        /// </summary>
        public Registro0990 Registro0990 { get; private set; }
	}
}
