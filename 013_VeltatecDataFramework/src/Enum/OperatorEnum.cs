using Veltatec.Data.Framework.Attributes;

namespace Veltatec.Data.Framework.Enum
{
	public enum OperatorEnum
	{
		EQUAL,
		NOT_EQUAL,
		GREATER,
		LESS,
		GREATER_EQUAL, 
		LESS_EQUAL,
		[IsLike]LIKE, 
		[IsLike]LIKE_PREFIX, 
		[IsLike]LIKE_SUFIX, 
		[IsLike]LIKE_ANY, 
		IS_NULL,
		IS_NOT_NULL,
		/// <summary>
		/// Range operators: EQUAL in a name makes that end inclusive; GREATER and LESS alone make
		/// it exclusive.
		/// </summary>
		GREATER_EQUAL_AND_LESS_EQUAL,
		GREATER_AND_LESS,
		GREATER_EQUAL_AND_LESS,
		GREATER_AND_LESS_EQUAL,
		DEFAULT
	};
}
