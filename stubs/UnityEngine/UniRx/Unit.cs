// Stand-in for UniRx.Unit: the value of a notification that carries nothing (what a coroutine observable emits).
using System;

namespace UniRx
{
	public struct Unit : IEquatable<Unit>
	{
		public static readonly Unit Default = new Unit();

		public bool Equals(Unit other) { return true; }
		public override bool Equals(object obj) { return obj is Unit; }
		public override int GetHashCode() { return 0; }
		public override string ToString() { return "()"; }
	}
}
