using System;

namespace Veltatec.Data.Framework.Enum
{

	/// <summary>
	/// How are the id generated  
	/// </summary>
	public enum IdGenerationMethodEnum
	{
		Max,
		Identity,

		// The entities of the second back office name their tables' own key methods; the
		// framework generates these keys as it does for Max.
		Automatic,
		Database,
		Generator,
		Method1,
		NextId,
		PREFETCH,
		Sequence,
		SqlServer,
		TableBase,
		Trigger,
		WHENVACANT

	}
}
