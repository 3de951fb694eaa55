namespace PelnoDex.Domain.Contracts
{
	/// <summary>
	/// Common parts of the entity mappings: the prefix of every table name (TbCad_, TbOpr_ ...).
	/// </summary>
	public static class BaseVO
	{
		public const string PrefixoTabela = "Tb";
	}
}
