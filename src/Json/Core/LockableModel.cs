/*
 * Pairs a success flag with a description. The parameterless constructor leaves Succeeded false
 * and Description empty, while the other stores both arguments as given, null included. Two
 * internal checks return constants.
 */
using System.Runtime.CompilerServices;

namespace Json.Core
{
	public class LockableModel
	{
		public bool Succeeded ;


		public string Description ;


		[MethodImpl(MethodImplOptions.NoInlining)]
		public LockableModel()
		{
			Description = "";
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public LockableModel(bool succeeded, string description)
		{
			Succeeded = succeeded;
			Description = description;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsValid() => true;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsExpired() => false;
	}
}
