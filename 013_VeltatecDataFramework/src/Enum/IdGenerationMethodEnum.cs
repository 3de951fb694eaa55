using System;

namespace Veltatec.Data.Framework.Enum
{

	/// <summary>
	/// How are the id generated  
	/// </summary>
	public enum IdGenerationMethodEnum
	{
		Max,
		Identity
		
	}
}
