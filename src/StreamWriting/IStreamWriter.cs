/*
 * Declares one method that is handed a Stream to write.
 */
using System.IO;
namespace StreamWriting {
	public interface IStreamWriter {
		void WriteStream(System.IO.Stream strm);
	}
}
