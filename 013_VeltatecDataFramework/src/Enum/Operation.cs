/*
 * Two write kinds: Insert is 0 and Update is 1.
 */
using System;

namespace Veltatec.Data.Framework.Enum
{
	public enum Operation
	{
		Insert,
		Update
	}
}
