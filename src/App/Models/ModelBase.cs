/*
 * Holds a Position number and a Label that starts empty. The two-argument constructor sets both,
 * and two internal static checks return constant values.
 */
using System.Runtime.CompilerServices;

namespace App.Models
{
	public class ModelBase
	{
		public int Position;
		public string Label = "";


		[MethodImpl(MethodImplOptions.NoInlining)]
		public ModelBase()
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public ModelBase(int no, string content)
		{
			Position = no;
			Label = content;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsEnabled() => true;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDisabled() => false;
	}
}
