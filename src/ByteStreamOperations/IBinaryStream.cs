/*
 * Declares members to load a Stream, reset or clear state, and read per-key bytes and a uint
 * state.
 */
using System.IO;

namespace ByteStreamOperations
{
    interface IBinaryStream
	{
		void LoadStream(Stream s);
		void Reset();
		void Clear();
		byte GetByte(int key);
		uint Transform(int key, uint encrypted, uint unencrypted);
		uint GetState();
	}
}
