/*
 * Extends IBinaryStream with a four-uint state setter, a computation over a uint array, and an
 * update step.
 */
namespace UnsignedOperations {
	internal interface IUnsignedBlockProcessor : ByteStreamOperations.IBinaryStream {
		void SetState(uint p0, uint p1, uint p2, uint p3);
		uint ComputeValue(uint[] p0);
		void Update(uint p0);
	}
}
