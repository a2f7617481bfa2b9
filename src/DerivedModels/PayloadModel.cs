/*
 * Extends ModelBase with an untyped Payload. The parameterless constructor leaves Payload null and
 * Label empty, and two internal static checks return constants.
 */
using System.Runtime.CompilerServices;
using App.Models;

namespace DerivedModels
{
	public class PayloadModel : ModelBase
	{
		public object Payload;


		[MethodImpl(MethodImplOptions.NoInlining)]
		public PayloadModel()
		{
		}


		/// <summary>
		/// The number and label go through ModelBase's constructor before the payload is stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PayloadModel(int no, string content, object payload) : base(no, content) => Payload = payload;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsActive() => true;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsInactive() => false;
	}
}
