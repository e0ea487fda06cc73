// Stand-in for Poly2Tri's FixedArray3: the three corners of a triangle, enumerable in order.
using System.Collections;
using System.Collections.Generic;

namespace Poly2Tri
{
	public struct FixedArray3<T> : IEnumerable<T> where T : class
	{
		public T _0;
		public T _1;
		public T _2;

		public IEnumerator<T> GetEnumerator()
		{
			yield return _0;
			yield return _1;
			yield return _2;
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
