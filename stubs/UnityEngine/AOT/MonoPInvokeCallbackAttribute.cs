// Stand-in for AOT.MonoPInvokeCallbackAttribute: marks a static method that native code calls back through a delegate of the
// given type (needed by ahead-of-time compilers; here the delegate is called as any other).
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { this.type = type; }
		public Type type { get; private set; }
	}
}
