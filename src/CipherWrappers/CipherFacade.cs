/*
 * Static entry points that hand text to Hashing.HashService.Hash or to Crypto.SymmetricCipher's
 * Encrypt and Decrypt. Each call creates a new service or cipher, and no state is kept between
 * calls. The Default variants pass a fixed mode string, while the others pass the caller's mode.
 * By what the code calls, CodecDefault and CodecWithSalt encrypt, and CodecWithKey and CodecWithIv
 * decrypt.
 */
using System.Runtime.CompilerServices;

namespace CipherWrappers
{
	public class CipherFacade
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CipherDefault(string text) => new Hashing.HashService().Hash(text, "TY");


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CipherWithKey(string text, string mode) => new Hashing.HashService().Hash(text, mode);


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CodecDefault(string text, string key) => new Crypto.SymmetricCipher().Encrypt(text, key, "TY");


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CodecWithKey(string text, string key) => new Crypto.SymmetricCipher().Decrypt(text, key, "TY");


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CodecWithSalt(string text, string key, string mode) => new Crypto.SymmetricCipher().Encrypt(text, key, mode);


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CodecWithIv(string text, string key, string mode) => new Crypto.SymmetricCipher().Decrypt(text, key, mode);


		[MethodImpl(MethodImplOptions.NoInlining)]
		public CipherFacade()
		{
		}


		/// <summary>
		/// CipherInvoke, CodecInvoke and CodecInvokeThree take an existing instance as object and
		/// cast every argument, so a wrong runtime type throws InvalidCastException. CodecInvoke
		/// decrypts and CodecInvokeThree encrypts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CipherInvoke(object hashService, object text, object key) => ((Hashing.HashService) hashService).Hash((string) text, (string) key);


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsAvailable() => true;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsUnavailable() => false;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CodecInvoke(object cipher, object text, object key, object extra) => ((Crypto.SymmetricCipher) cipher).Decrypt((string) text, (string) key, (string) extra);


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CodecInvokeThree(object cipher, object text, object key, object extra) => ((Crypto.SymmetricCipher) cipher).Encrypt((string) text, (string) key, (string) extra);
	}
}
