/*
 * Lists comparison operators: eighteen base members valued 0 to 17, then aliases that reuse those
 * values. Because aliases share values, Enum.ToString on a shared value may return any of its
 * names. An attribute looked up through that name's field can therefore miss IsLike, which only
 * the base LIKE members carry.
 */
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
		GREATER_EQUAL_AND_LESS_EQUAL,
		GREATER_AND_LESS,
		GREATER_EQUAL_AND_LESS,
		GREATER_AND_LESS_EQUAL,
		/// <summary>
		/// DEFAULT is 16.
		/// </summary>
		DEFAULT,
		/// <summary>
		/// Outside the range: below its start or above its end.
		/// </summary>
		NOT_GREATER_EQUAL_AND_LESS_EQUAL,
		/// <summary>
		/// Both aliases equal 17, the value of the member above.
		/// </summary>
		NotBetween = NOT_GREATER_EQUAL_AND_LESS_EQUAL,
		DateNotBetween = NOT_GREATER_EQUAL_AND_LESS_EQUAL,

		// Other spellings that the pages use for the operators above.
		Equal = EQUAL,
		EqualsTo = EQUAL,
		IsEqual = EQUAL,
		IsEqualTo = EQUAL,
		Igual = EQUAL,
		IgualA = EQUAL,
		Compare = EQUAL,
		NotEqual = NOT_EQUAL,
		NotEqualTo = NOT_EQUAL,
		DIFFERENT = NOT_EQUAL,
		Maior = GREATER,
		GreaterOrEqual = GREATER_EQUAL,
		GreaterThanOrEqual = GREATER_EQUAL,
		EqualOrGreaterThan = GREATER_EQUAL,
		IsGreaterThanEqualsTo = GREATER_EQUAL,
		MAIOR_IGUAL = GREATER_EQUAL,
		/// <summary>
		/// Like and the other alias words here equal LIKE_ANY, which is 9, not LIKE, which is 6.
		/// </summary>
		Like = LIKE_ANY,
		ILike = LIKE_ANY,
		Contains = LIKE_ANY,
		Contem = LIKE_ANY,
		Contendo = LIKE_ANY,
		ContainingTo = LIKE_ANY,
		/// <summary>
		/// StartsWith, LLike and QLikeBegin equal LIKE_PREFIX, which is 7.
		/// </summary>
		StartsWith = LIKE_PREFIX,
		LLike = LIKE_PREFIX,
		QLikeBegin = LIKE_PREFIX,
		/// <summary>
		/// Every range alias from here down equals 12, the value of GREATER_EQUAL_AND_LESS_EQUAL.
		/// </summary>
		Between = GREATER_EQUAL_AND_LESS_EQUAL,
		BetweenInclusive = GREATER_EQUAL_AND_LESS_EQUAL,
		BetweenDate = GREATER_EQUAL_AND_LESS_EQUAL,
		BetweenDates = GREATER_EQUAL_AND_LESS_EQUAL,
		BetweenDateStart = GREATER_EQUAL_AND_LESS_EQUAL,
		DateBetween = GREATER_EQUAL_AND_LESS_EQUAL,
		DateTimeBetweenFirstAndLastDay = GREATER_EQUAL_AND_LESS_EQUAL,
		GreaterThanOrEqual_LessThanOrEqual = GREATER_EQUAL_AND_LESS_EQUAL,
		MoreEqualLess = GREATER_EQUAL_AND_LESS_EQUAL,
		Entre = GREATER_EQUAL_AND_LESS_EQUAL,
		Range = GREATER_EQUAL_AND_LESS_EQUAL,
		RANGE_DATE = GREATER_EQUAL_AND_LESS_EQUAL,
		QBetween = GREATER_EQUAL_AND_LESS_EQUAL,
		Date = GREATER_EQUAL_AND_LESS_EQUAL,
		Tempo = GREATER_EQUAL_AND_LESS_EQUAL,
		Contained = GREATER_EQUAL_AND_LESS_EQUAL
	};
}
