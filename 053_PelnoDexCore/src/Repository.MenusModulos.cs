/*
 * Lists the numeric menu ids each module grants, passing each id to AddUniqueMenu together with a
 * caller-supplied HashSet<double>. Every method is private and only writes into the set it
 * receives, so one set can collect the menus of several modules when the caller runs more than one
 * method on it. The order of calls, within a method or across methods, does not change a set's
 * contents. Ids are stored as double, so equality is an exact comparison of whole-number literals.
 */
using System.Collections.Generic;

namespace PelnoDex.Core
{
	public static partial class Repository
	{
		#region InitMenus Módulos

		#region InitMenusModuloFinanceiro
		/// <summary>
		/// Financial module, the largest list. Some ids are out of order (209 before 208, 180 after
		/// 240), which does not matter for a set; search the whole list before adding an id, since
		/// a repeat adds nothing.
		/// </summary>
		private static void InitMenusModuloFinanceiro(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 3d);
			AddUniqueMenu(menusPorModulo, 31d);
			AddUniqueMenu(menusPorModulo, 32d);
			AddUniqueMenu(menusPorModulo, 34d);
			AddUniqueMenu(menusPorModulo, 35d);
			AddUniqueMenu(menusPorModulo, 49d);
			AddUniqueMenu(menusPorModulo, 52d);
			AddUniqueMenu(menusPorModulo, 53d);
			AddUniqueMenu(menusPorModulo, 54d);
			AddUniqueMenu(menusPorModulo, 56d);
			AddUniqueMenu(menusPorModulo, 63d);
			AddUniqueMenu(menusPorModulo, 64d);
			AddUniqueMenu(menusPorModulo, 67d);
			AddUniqueMenu(menusPorModulo, 101d);
			AddUniqueMenu(menusPorModulo, 179d);
			AddUniqueMenu(menusPorModulo, 192d);
			AddUniqueMenu(menusPorModulo, 193d);
			AddUniqueMenu(menusPorModulo, 194d);
			AddUniqueMenu(menusPorModulo, 198d);
			AddUniqueMenu(menusPorModulo, 199d);
			AddUniqueMenu(menusPorModulo, 207d);
			AddUniqueMenu(menusPorModulo, 209d);
			AddUniqueMenu(menusPorModulo, 208d);
			AddUniqueMenu(menusPorModulo, 210d);
			AddUniqueMenu(menusPorModulo, 211d);
			AddUniqueMenu(menusPorModulo, 213d);
			AddUniqueMenu(menusPorModulo, 214d);
			AddUniqueMenu(menusPorModulo, 215d);
			AddUniqueMenu(menusPorModulo, 216d);
			AddUniqueMenu(menusPorModulo, 217d);
			AddUniqueMenu(menusPorModulo, 218d);
			AddUniqueMenu(menusPorModulo, 219d);
			AddUniqueMenu(menusPorModulo, 220d);
			AddUniqueMenu(menusPorModulo, 221d);
			AddUniqueMenu(menusPorModulo, 222d);
			AddUniqueMenu(menusPorModulo, 223d);
			AddUniqueMenu(menusPorModulo, 224d);
			AddUniqueMenu(menusPorModulo, 225d);
			AddUniqueMenu(menusPorModulo, 226d);
			AddUniqueMenu(menusPorModulo, 240d);
			AddUniqueMenu(menusPorModulo, 180d);
			AddUniqueMenu(menusPorModulo, 315d);
			AddUniqueMenu(menusPorModulo, 316d);
			AddUniqueMenu(menusPorModulo, 317d);
			AddUniqueMenu(menusPorModulo, 337d);
			AddUniqueMenu(menusPorModulo, 338d);
			AddUniqueMenu(menusPorModulo, 385d);
			AddUniqueMenu(menusPorModulo, 387d);
			AddUniqueMenu(menusPorModulo, 388d);
			AddUniqueMenu(menusPorModulo, 389d);
			AddUniqueMenu(menusPorModulo, 390d);
			AddUniqueMenu(menusPorModulo, 405d);
			AddUniqueMenu(menusPorModulo, 411d);
			AddUniqueMenu(menusPorModulo, 412d);
			AddUniqueMenu(menusPorModulo, 423d);
			AddUniqueMenu(menusPorModulo, 424d);
			AddUniqueMenu(menusPorModulo, 446d);
			AddUniqueMenu(menusPorModulo, 449d);
			AddUniqueMenu(menusPorModulo, 464d);
		}
		#endregion

		#region InitMenusModuloBoleto
		/// <summary>
		/// Boleto module grants a single menu, 197.
		/// </summary>
		private static void InitMenusModuloBoleto(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 197d);
		}
		#endregion

		#region InitMenusModuloCalsalio
		/// <summary>
		/// Calsalio module: sixteen ids, mostly between 243 and 281, plus 229 and 346.
		/// </summary>
		private static void InitMenusModuloCalsalio(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 229d);
			AddUniqueMenu(menusPorModulo, 243d);
			AddUniqueMenu(menusPorModulo, 244d);
			AddUniqueMenu(menusPorModulo, 245d);
			AddUniqueMenu(menusPorModulo, 246d);
			AddUniqueMenu(menusPorModulo, 251d);
			AddUniqueMenu(menusPorModulo, 252d);
			AddUniqueMenu(menusPorModulo, 256d);
			AddUniqueMenu(menusPorModulo, 274d);
			AddUniqueMenu(menusPorModulo, 275d);
			AddUniqueMenu(menusPorModulo, 276d);
			AddUniqueMenu(menusPorModulo, 277d);
			AddUniqueMenu(menusPorModulo, 278d);
			AddUniqueMenu(menusPorModulo, 279d);
			AddUniqueMenu(menusPorModulo, 281d);
			AddUniqueMenu(menusPorModulo, 346d);
		}
		#endregion
			 
		#region InitMenusModuloDeveloper
		/// <summary>
		/// Developer module: six ids, 356 to 359 in sequence plus 379 and 420.
		/// </summary>
		private static void InitMenusModuloDeveloper(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 356d);
			AddUniqueMenu(menusPorModulo, 357d);
			AddUniqueMenu(menusPorModulo, 358d);
			AddUniqueMenu(menusPorModulo, 359d);
			AddUniqueMenu(menusPorModulo, 379d);
			AddUniqueMenu(menusPorModulo, 420d);				
		}
		#endregion

		#region InitMenusModuloGED
		/// <summary>
		/// GED module grants one id, 1112, the only four-digit id in this file.
		/// </summary>
		private static void InitMenusModuloGED(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 1112d);
		}
		#endregion

		#region InitMenusModuloFiscalizador
		/// <summary>
		/// Fiscalizador module: ten ids, of which 14 is the only one below 300.
		/// </summary>
		private static void InitMenusModuloFiscalizador(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 14d);
			AddUniqueMenu(menusPorModulo, 365d);
			AddUniqueMenu(menusPorModulo, 369d);
			AddUniqueMenu(menusPorModulo, 370d);
			AddUniqueMenu(menusPorModulo, 371d);
			AddUniqueMenu(menusPorModulo, 372d);
			AddUniqueMenu(menusPorModulo, 373d);
			AddUniqueMenu(menusPorModulo, 375d);
			AddUniqueMenu(menusPorModulo, 384d);	
			AddUniqueMenu(menusPorModulo, 448d);	
		}
		#endregion
			
		#region InitMenusModuloRestaurante
		/// <summary>
		/// Restaurant module: twelve ids, starting with 1 and 71.
		/// </summary>
		private static void InitMenusModuloRestaurante(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 1d);
			AddUniqueMenu(menusPorModulo, 71d);
			AddUniqueMenu(menusPorModulo, 386d);
			AddUniqueMenu(menusPorModulo, 391d);
			AddUniqueMenu(menusPorModulo, 407d);
			AddUniqueMenu(menusPorModulo, 408d);
			AddUniqueMenu(menusPorModulo, 409d);
			AddUniqueMenu(menusPorModulo, 422d);
			AddUniqueMenu(menusPorModulo, 440d);
			AddUniqueMenu(menusPorModulo, 442d);
			AddUniqueMenu(menusPorModulo, 443d);
			AddUniqueMenu(menusPorModulo, 453d);
		}
		#endregion

		#region InitMenusModuloPostoCombustivel
		/// <summary>
		/// Fuel station module: six ids, 326 to 329, 335 and 360.
		/// </summary>
		private static void InitMenusModuloPostoCombustivel(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 326d);
			AddUniqueMenu(menusPorModulo, 327d);
			AddUniqueMenu(menusPorModulo, 328d);
			AddUniqueMenu(menusPorModulo, 329d);
			AddUniqueMenu(menusPorModulo, 335d);
			AddUniqueMenu(menusPorModulo, 360d);
		}
		#endregion

		#region InitMenusModuloSpedIcmsIpi
		/// <summary>
		/// SPED ICMS/IPI module. Ids 314, 392 and 406 also appear in the SPED PIS/COFINS list; a
		/// HashSet never holds the same value twice, so filling one set from both methods leaves a
		/// single copy of each.
		/// </summary>
		private static void InitMenusModuloSpedIcmsIpi(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 271d);
			AddUniqueMenu(menusPorModulo, 272d);
			AddUniqueMenu(menusPorModulo, 314d);
			AddUniqueMenu(menusPorModulo, 392d);
			AddUniqueMenu(menusPorModulo, 406d);
		}
		#endregion

		#region InitMenusModuloSpedPisCofins
		/// <summary>
		/// SPED PIS/COFINS module: seven ids, three shared with the ICMS/IPI list; 345, 397, 398
		/// and 400 appear only here among these methods.
		/// </summary>
		private static void InitMenusModuloSpedPisCofins(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 314d);
			AddUniqueMenu(menusPorModulo, 345d);
			AddUniqueMenu(menusPorModulo, 392d);
			AddUniqueMenu(menusPorModulo, 397d);
			AddUniqueMenu(menusPorModulo, 398d);
			AddUniqueMenu(menusPorModulo, 400d);
			AddUniqueMenu(menusPorModulo, 406d);
		}
		#endregion
				
		#region InitMenusModuloEtiquetaInstantanea
		/// <summary>
		/// Instant label module adds no ids, so calling it leaves the set unchanged.
		/// </summary>
		private static void InitMenusModuloEtiquetaInstantanea(HashSet<double> menusPorModulo)
		{
		}
		#endregion
			
		#region InitMenusModuloCalreLia
		/// <summary>
		/// CalreLia module grants one id, 465, higher than every other id here except GED's 1112.
		/// </summary>
		private static void InitMenusModuloCalreLia(HashSet<double> menusPorModulo)
		{
			AddUniqueMenu(menusPorModulo, 465d);				
		}
		#endregion

		#endregion
	}
}
