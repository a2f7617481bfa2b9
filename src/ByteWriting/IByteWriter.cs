/*
 * Declares a single operation that takes a byte array to write.
 */
namespace ByteWriting {
	public interface IByteWriter {
		void WriteBytes(byte[] data);
	}
}
