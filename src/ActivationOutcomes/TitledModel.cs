/*
 * Extends ModelBase with a Title that starts empty; the two internal static checks return constant
 * true and false.
 */
using System.Runtime.CompilerServices;

namespace ActivationOutcomes
{
	public class TitledModel : App.Models.ModelBase
	{
		public string Title = "";


		[MethodImpl(MethodImplOptions.NoInlining)]
		public TitledModel()
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsVisible() => true;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsHidden() => false;
	}
}
