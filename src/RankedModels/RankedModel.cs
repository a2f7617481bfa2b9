/*
 * Extends ModelBase with an integer Level. The three-argument constructor passes number and label
 * to the base first, and two internal static checks return constants.
 */
using System.Runtime.CompilerServices;

namespace RankedModels
{
	public class RankedModel : App.Models.ModelBase
	{
		public int Level;


		[MethodImpl(MethodImplOptions.NoInlining)]
		public RankedModel()
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public RankedModel(int no, string content, int level) : base(no, content) => Level = level;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsRanked() => true;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsUnranked() => false;
	}
}
