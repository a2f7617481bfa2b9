/*
 * Decides whether a product key string is genuine by joining its fields into one hyphenated
 * payload and comparing MD5-derived codes with the key's own signature and checksum fields.
 * IsValid hashes the payload, keeps the first eight hex digits as the expected signature, then
 * hashes that signature the same way to get the expected checksum. ComputeHash wraps the encoded
 * text in three fixed leading and three fixed trailing bytes before hashing, and changes that
 * frame if the salt fails its checks. Small wrappers do each cast, string and parse step, and tiny
 * arithmetic methods supply the constants.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using ProductKeys;

namespace ProductKeys{
	internal class ProductKeyValidator
	{
		/// <summary>
		/// Returns true only when the key's signature field equals the recomputed signature and its
		/// checksum field equals the hash of that signature; the first mismatch returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsValid(string s) {
			bool valid = false;
			ProductKey key = new ProductKey(s);
			string separator = "-";
			// Field order fixes the hashed text: product code, edition, version, region, channel,
			// language, customer id, serial number, joined by single hyphens, e.g.
			// "P-E-V-R-C-L-ID-SN".
			string head = string.Concat(new string[] { (string)GetHead(key), "-", (string)GetMiddle(key), "-", (string)GetTail(key) });
			string checksums = string.Concat(new string[] { separator, (string)GetChecksumA(key), "-", (string)GetChecksumB(key), "-", (string)GetChecksumC(key) });
			// Starts with the separator so the customer part follows the checksums with a hyphen.
			string customer = (string)ConcatFour(separator, GetSeed(key), "-", key.GetSerialNumber());
			string payload = (string)ConcatThree(head, checksums, customer);
			string a = "a";
			string three = "3";
			string b = "b";
			string d = "d";
			string seven = "7";
			string c = "c";
			string e = "e";
			string f = "f";
			string nine = "9";
			// Yields a ten-character salt once the hyphens are removed; its digits at positions 2,
			// 5 and 8 sum to 19 and it has 'c', 'f' and 'a' at positions 4, 7 and 9, which is what
			// ComputeHash checks.
			string salt = string.Concat(new string[] { a, separator, b, seven, separator, e, c, nine, separator, d, f, three, separator, a });
			// The salt is only checked by ComputeHash and is not added to the hashed bytes.
			string hash = ComputeHash(payload, (string)ReplaceText(salt, separator, ""));
			hash = (string)ToUpperText(hash);
			hash = (string)SubstringText(hash, 0, 8);
			// EncodeHash turns digits into letters and leaves lowercase a-f, upper-casing gives
			// A-F, and DecodeHash turns the letters back into digits, so the signature is the
			// digest's first eight hex digits (four bytes) in uppercase.
			string signature = DecodeHash(hash);
			// The checksum hashes only the eight-digit signature, so it depends on the payload
			// through that signature alone.
			string checkHash = ComputeHash(signature, (string)ReplaceText(salt, separator, ""));
			checkHash = checkHash.ToUpper();
			checkHash = (string)SubstringText(checkHash, 0, 8);
			string checksum = DecodeHash(checkHash);
			if(!AreEqual(key.GetSignature(), signature)){return valid;}
			if(!((string)GetTokenA(key) == checksum)){return valid;}
			valid = true;
			return valid;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ComputeHash(string s, string salt) => ComputeHash(s, salt, System.Text.Encoding.Default);

		/// <summary>
		/// Hashes the framed bytes with MD5 and formats the digest as 32 lowercase hex characters
		/// before EncodeHash.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ComputeHash(string s, string salt, System.Text.Encoding encoding) {
			bool tampered = false;
			// A salt shorter than 10 characters makes a Substring call below throw, and a
			// non-digit at position 2, 5 or 8 makes ParseInt throw; only a longer salt is flagged
			// quietly.
			if(GetTextLength(salt) != 10) tampered = true;
			int first = ParseInt(salt.Substring(2, 1));
			int second = ParseInt((string)SubstringText(salt, 5, 1));
			int third = ParseInt(salt.Substring(8, 1));
			if(first + second + third != 19) tampered = true;
			if(AreNotEqual(salt.Substring(7, 1), "f")) tampered = true;
			if(AreNotEqual((string)SubstringText(salt, 9, 1), "a")) tampered = true;
			if((string)SubstringText(salt, 4, 1) != "c") tampered = true;
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] data = (byte[])GetUtf8Bytes(encoding, s);
			byte[] buffer = CreateBuffer(data);
			WriteHeader(buffer);
			WriteTrailer(buffer);
			CopyPayload(buffer, data);
			byte[] digest = new byte[0];
			// A failed check overwrites the third header byte with 10, so the digest differs from
			// the one an intact salt gives.
			if(tampered) SetByte(buffer, 2, 10);
			digest = md5.ComputeHash(buffer);
			StringBuilder builder = new StringBuilder(32);
			// PadLeft keeps each byte at two digits, e.g. 10 formats as "a" and becomes "0a".
			for(int i = 0; i < digest.Length; i++){
				AppendText(builder, digest[i].ToString("x").PadLeft(2, '0'));
			}
			return EncodeHash(builder.ToString());
		}

		/// <summary>
		/// Five() + One() is 6: three header bytes plus three trailer bytes around the data.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] CreateBuffer(byte[] s) => new byte[s.Length + Five() + One()];

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetByte(byte[] s, int index, byte value) {
			s[index]  = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteHeader(byte[] s) {
			// Index 5-7-1+3 = 0 gets 100+5+10 = 115; indexes 1 and 2 get 101 and 97.
			SetByte(s, Five() - Seven() - One() + Three(), Convert.ToByte(Hundred() + Five() + Ten()));
			SetByte(s, One(), ToByte(Hundred() + One()));
			SetByte(s, Seven() - Five(), Convert.ToByte(Hundred() - Three()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteTrailer(byte[] s) {
			// The last three slots get 115, 102 and 116; the payload ends at index length-4, so
			// they are not overwritten.
			SetByte(s, s.Length - Three(), Convert.ToByte(Hundred() + Five() * Five() - Ten()));
			SetByte(s, s.Length - (One() + One()), ToByte(Hundred() + Three() - One()));
			SetByte(s, s.Length - One(), Convert.ToByte(Hundred() + Ten() + Three() + Three()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CopyPayload(byte[] s, byte[] data) {
			for(int i = 0; i < data.Length; i++){
				// Offset 5-1*2 = 3 puts data byte i at i+3; e.g. two data bytes fill indexes 3 and
				// 4 of an 8-byte buffer.
				s[i + Five() - One() * 2] = data[i];
			}
		}

		/// <summary>
		/// 'e' has code 101, whose third digit gives 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int One() => ParseInt(Convert.ToInt32(ParseChar("e")).ToString().Substring(2, 1));

		/// <summary>
		/// '%' has code 37, whose first digit gives 3.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int Three() => Convert.ToInt32((string)SubstringText(Convert.ToInt32(ParseChar("%")).ToString(), 0, 1));

		/// <summary>
		/// 'i' has code 105, whose third digit gives 5.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int Five() => ParseInt(SubstringText(CharToInt(char.Parse("i")).ToString(), 2, 1));

		/// <summary>
		/// Gives 5+3-1 = 7; Ten gives 3+7 = 10 and Hundred gives (3+1)*5*5 = 100.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int Seven() => 0 + Five() + Three() - One();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int Ten() => 0 + Three() + Seven();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int Hundred() => (0 + (Three() + One())) * Five() * Five();

		/// <summary>
		/// Removes commas and swaps each decimal digit for its own uppercase letter; lowercase a-f
		/// from ComputeHash pass through unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string EncodeHash(string s) => (string)ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(((string)ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(s, ",", ""), "0", "X"), "1", "P"), "2", "O"), "3", "U")).Replace("4", "T"), "5", "V"), "6", "K"), "7", "W"), "8", "Q"), "9", "L"), "A", "R"), "B", "M"), "C", "S"), "D", "N"), "E", "Z"), "F", "Y");

		/// <summary>
		/// Maps the ten digit letters back to digits, e.g. "XPa" upper-cased to "XPA" decodes to
		/// "01A".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string DecodeHash(string s) => (string)ReplaceText(((string)ReplaceText(ReplaceText(ReplaceText(((string)ReplaceText(ReplaceText(((string)ReplaceText(((string)ReplaceText(s, "X", "0")).Replace("P", "1").Replace("O", "2"), "U", "3")).Replace("T", "4").Replace("V", "5").Replace("K", "6").Replace("W", "7"), "Q", "8"), "L", "9")).Replace("R", "A"), "M", "B"), "S", "C"), "N", "D")).Replace("Z", "E"), "Y", "F");

		/// <summary>
		/// Each ProductKey accessor casts its argument, so any other type throws
		/// InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetHead(object s) => ((ProductKey)s).ProductCode;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMiddle(object s) => ((ProductKey)s).GetEdition();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTail(object s) => ((ProductKey)s).GetVersion();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChecksumA(object s) => ((ProductKey)s).GetRegion();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChecksumB(object s) => ((ProductKey)s).GetChannel();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChecksumC(object s) => ((ProductKey)s).GetLanguage();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSeed(object s) => ((ProductKey)s).GetCustomerId();

		/// <summary>
		/// A null part concatenates as empty; a non-string part throws on the cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object s, object second, object third, object fourth) {
			return (string)(s) + (string)(second) + (string)(third) + (string)(fourth);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThree(object s, object second, object third) {
			return (string)(s) + (string)(second) + (string)(third);
		}

		/// <summary>
		/// A null source string throws NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object s, object oldValue, object newValue) => ((string)s).Replace((string)(oldValue), (string)(newValue));

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToUpperText(object s) => ((string)s).ToUpper();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SubstringText(object s, int start, int length) => ((string)s).Substring(start, length);

		/// <summary>
		/// Ordinal comparison by ==; two nulls compare equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreEqual(object s, object other) {
			return (string)(s) == (string)(other);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTokenA(object s) => ((ProductKey)s).GetChecksum();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetTextLength(object s) => ((string)s).Length;

		/// <summary>
		/// Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ParseInt(object s) {
			return Convert.ToInt32((string)s);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreNotEqual(object s, object other) {
			return (string)(s) != (string)(other);
		}

		/// <summary>
		/// Encodes with whatever Encoding is passed; ComputeHash's short overload passes
		/// Encoding.Default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUtf8Bytes(object s, object text) => ((Encoding)s).GetBytes((string)(text));

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendText(object s, object text) => ((StringBuilder)s).Append((string)(text));

		/// <summary>
		/// Values outside 0-255 throw OverflowException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static byte ToByte(int s) {
			return Convert.ToByte(s);
		}

		/// <summary>
		/// char.Parse throws unless the string has exactly one character.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static char ParseChar(object s) {
			return char.Parse((string)(s));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CharToInt(char s) {
			return Convert.ToInt32(s);
		}
	}
}
