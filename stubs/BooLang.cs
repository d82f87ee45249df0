// Stand-in of the part of Unity's runtime library Boo.Lang that the project's scripts call.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// Boo's equality: same reference, both null, or Equals (so a destroyed UnityEngine.Object
		// equals null, as its Equals says).
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs))
				return true;
			if (lhs == null)
				return rhs.Equals(lhs);
			return lhs.Equals(rhs);
		}

		public static string op_Addition(string lhs, object rhs)
		{
			return lhs + rhs;
		}
	}
}
