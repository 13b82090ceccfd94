/*
 * Orders keys by CompareTo but reports equal keys as greater, so it never returns 0.
 */
using System;
using System.Collections.Generic;

namespace CoreUtil
{
	public class DuplicateKeyComparer<TKey>
			:IComparer<TKey> where TKey : IComparable
	{
		public int Compare(TKey x, TKey y)
		{
			int result = x.CompareTo(y);

			if(result == 0)
				return 1;
			else
				return result;
		}
	}
}
