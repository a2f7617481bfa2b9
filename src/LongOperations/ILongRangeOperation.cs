/*
 * Declares one method that takes a move step and a position as longs.
 */
namespace LongOperations {
	public interface ILongRangeOperation {
		void SetRange(long moveStep, long pos);
	}
}
