namespace Safe.Data.Utils {
	/// <summary>
	/// Classe para mapeamento das informações referente aos databases das empresas.
	/// </summary>
	public class DataBaseArgs {
		#region ServerName
		/// <summary>
		/// Holds the server and database for one company, as filled in by Configure; either may be
		/// null when both the company row and the default were empty.
		/// </summary>
		private string _ServerName;
		/// <summary>
		/// Nome do servidor.
		/// </summary>
		public string ServerName {
			get { return _ServerName; }
			set { _ServerName = value; }
		}
		#endregion

		#region DatabaseName
		private string _DatabaseName;
		/// <summary>
		/// Nome da base de dados.
		/// </summary>
		public string DatabaseName {
			get { return _DatabaseName; }
			set { _DatabaseName = value; }
		}
		#endregion
	}
}
