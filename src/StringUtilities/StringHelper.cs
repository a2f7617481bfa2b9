/*
 * Static text helpers for four jobs: extracting text between markers, splitting on a separator,
 * replacing every match regardless of case, and slicing or truncating text by characters or
 * GB18030 bytes. TruncateToBytes combines Left with CountGb18030Bytes, and the internal
 * object-typed members forward to string members or to these helpers. Nothing is shared between
 * calls. Marker and separator searches use InvariantCultureIgnoreCase, and replacement uses
 * OrdinalIgnoreCase.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

namespace StringUtilities
{
	public class StringHelper
	{
		/// <summary>
		/// 在大文本中找一个字符串，如果找不到则返回空
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string SubstringBetween(string s, string strStart, string strEnd)
		{
			int start_index;
			int end_index;
			string resultValue;
			// The body runs at most once, and each break leaves with the result; the result is
			// empty when either marker is missing.
			while (true)
			{
				start_index = s.IndexOf(strStart, 0, StringComparison.InvariantCultureIgnoreCase);
				if (start_index < 0)
				{
					resultValue = "";
					break;
				}
				// The end marker is sought only after the whole start marker. Example: s = "a<b>c"
				// with "<" and ">" gives start_index 1 and end_index 3, so the result is
				// Substring(2, 1) = "b".
				end_index = s.IndexOf(strEnd, start_index + strStart.Length, StringComparison.InvariantCultureIgnoreCase);
				if (end_index < 0)
				{
					resultValue = "";
					break;
				}
				resultValue = s.Substring(start_index + strStart.Length, end_index - start_index - strStart.Length);
				break;
			}
			return resultValue;
		}


		/// <summary>
		/// 把要在一段文本中找出指定数据时使用
		/// </summary>
		/// <param name="s">要在其中查找数据的文本 </param>
		/// <param name="strStart">要查找的数据前面的文本。由调用处设定。</param>
		/// <param name="strEnd">要查找的数据后面的文本。由调用处设定。</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string[] SplitBetween(string s, string strStart, string strEnd)
		{
			List<string> arrayList = new List<string>();
			int start_index = 0;
			int end_index = 0;
			string resultValue;
			string[] resultArray;
			while (true)
			{
				start_index = s.IndexOf(strStart, start_index, StringComparison.InvariantCultureIgnoreCase);
				if (start_index < 0)
				{
					break;
				}
				end_index = s.IndexOf(strEnd, start_index + strStart.Length, StringComparison.InvariantCultureIgnoreCase);
				if (end_index < 0)
				{
					break;
				}
				resultValue = s.Substring(start_index + strStart.Length, end_index - start_index - strStart.Length);
				arrayList.Add(resultValue);
				// Resuming at end_index lets an end marker also open the next match. With "|" for
				// both markers, "|a|b|" gives "a" (0 to 2), then "b" (2 to 4), then finds no
				// further end marker.
				start_index = end_index;
			}
			// With no matches, the result is an empty array, not null.
			resultArray = new string[arrayList.Count];
			for (int count = 0; count < resultArray.Length; count++)
			{
				resultArray[count] = arrayList[count];
			}
			return resultArray;
		}


		/// <summary>
		/// 把要在一段文本中分离指定字符串时使用。通常用于分离有固定分隔符的数据
		/// </summary>
		/// <param name="separator">分离字符串</param>
		/// <param name="split_options">分离类型,分离后中间有空字符串是否保留。通常不折叠字符串</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string[] SplitByString(string s, string separator, StringSplitOptions split_options)
		{
			int matchIndex = 0;
			int pieceStart = 0;
			List<string> arrayList;
			string piece = "";
			string[] resultArray;
			// Trimming drops outer whitespace, and the appended separator closes the last piece.
			// Example: "a,,b" with "," yields "a", "", "b" under None, and "a", "b" under
			// RemoveEmptyEntries.
			s = s.Trim() + separator;
			arrayList = new List<string>();
			while (true)
			{
				matchIndex = s.IndexOf(separator, matchIndex, StringComparison.InvariantCultureIgnoreCase);
				if (matchIndex < 0)
				{
					break;
				}
				// Each piece starts after the previous separator, whatever its letter case, so it
				// holds no separator text.
				piece = s.Substring(pieceStart, matchIndex - pieceStart);
				// Pieces are kept only when split_options is exactly None or exactly
				// RemoveEmptyEntries; any other value adds nothing.
				if (split_options == StringSplitOptions.None)
				{
					arrayList.Add(piece);
				}
				if ((split_options == StringSplitOptions.RemoveEmptyEntries) && (piece != ""))
				{
					arrayList.Add(piece);
				}
				pieceStart = matchIndex + separator.Length;
				// Stepping past the whole match lets the next search find the following separator,
				// not one overlapping it; an empty separator, which matches at every index, steps one.
				if (matchIndex + 1 <= s.Length)
				{
					matchIndex += Math.Max(separator.Length, 1);
				}
				else
				{
					matchIndex = -1;
				}
			}
			resultArray = new string[arrayList.Count];
			for (int i = 0; i < resultArray.Length; i++)
			{
				resultArray[i] = arrayList[i];
			}
			return resultArray;
		}


		/// <summary>
		/// 不区分大小写地替换字符串中所有出现的被替换字符串
		/// </summary>
		/// <param name="s"> 搜索区域</param>
		/// <param name="strBeReplace">被替换的字符串</param>
		/// <param name="strReplace">用来替换的字符串</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReplaceAllIgnoreCase(string s, string strBeReplace, string strReplace)
		{
			string resultStr = s;
			int bIndex;
			string match;
			// This check is case-sensitive, so replacing "a" with "A" still runs the loop.
			if (strBeReplace == strReplace)
			{
				return resultStr;
			}
			// An empty target matches at every index, so the loop below could never end; an error
			// text is returned instead of a result.
			if (strBeReplace.Length == 0)
			{
				return "strReplace_Error:要替换的字符是替换为的字符的一部分,不能替换,请避免无限循环。";
			}
			bIndex = 0;
			while (bIndex > -1)
			{
				bIndex = resultStr.IndexOf(strBeReplace, bIndex, StringComparison.OrdinalIgnoreCase);
				if (bIndex <= -1)
				{
					break;
				}
				// Only this match is replaced and the search goes on after the replacement, so a
				// replacement that holds the target is never matched again.
				match = resultStr.Substring(bIndex, strBeReplace.Length);
				resultStr = resultStr.Remove(bIndex, match.Length).Insert(bIndex, strReplace);
				// Example: s = "aAb", replacing "a" with "xa", gives "xaAb" and resumes at 2. The
				// match "A" there gives "xaxab" and resumes at 4, where nothing more matches.
				bIndex += strReplace.Length;
			}
			return resultStr;
		}


		/// <summary>
		/// 取字符串最左侧的指定长度
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Left(string s, int len)
		{
			string tResultStr = "";
			// A negative length yields ""; a length at or beyond s.Length returns s itself.
			if (len < 0)
			{
				return tResultStr;
			}
			if (s.Length > len)
			{
				tResultStr = s.Substring(0, len);
			}
			else
			{
				tResultStr = s;
			}
			return tResultStr;
		}


		/// <summary>
		/// 取字符串最右侧的指定长度
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Right(string s, int len)
		{
			string tResultStr = "";
			if (len < 0)
			{
				return tResultStr;
			}
			// Example: Right("hello", 3) takes Substring(2, 3) = "llo". Negative and oversized
			// lengths behave as in Left.
			if (s.Length > len)
			{
				tResultStr = s.Substring(s.Length - len, len);
			}
			else
			{
				tResultStr = s;
			}
			return tResultStr;
		}


		/// <summary>
		/// 计算这个字符串有几个字节.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CountGb18030Bytes(string s) => Encoding.GetEncoding("GB18030").GetBytes(s).Length;


		/// <summary>
		/// 截取限定长度的字符串。汉字占两个字节
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string TruncateToBytes(string s, int num)
		{
			string resultString = "";
			if (num < 0)
			{
				return resultString;
			}
			// Encoding.GetEncoding must resolve GB18030, which on .NET Core requires a registered
			// code-pages provider; otherwise it throws. Text that already fits is returned whole.
			if (CountGb18030Bytes(s) <= num)
			{
				return s;
			}
			// Every character takes at least one byte, so at most num characters can fit, and
			// Left(s, num) bounds the search.
			string leftStr = Left(s, num);
			string subStr = "";
			int strLen = leftStr.Length;
			// Characters are dropped from the end until the text fits. Length 0 gives "", which
			// has zero bytes, so a result is always set. Example: "汉字ab" (6 bytes) with num 3
			// tries "汉字a" (5) and "汉字" (4), then returns "汉" (2).
			while (strLen >= 0)
			{
				subStr = leftStr.Substring(0, strLen);
				if (CountGb18030Bytes(subStr) <= num)
				{
					resultString = subStr;
					break;
				}
				strLen--;
			}
			return resultString;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public StringHelper()
		{
		}


		/// <summary>
		/// These internal members cast object arguments to string or List&lt;string&gt; and call
		/// the matching member; a wrong type throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetLength(object text) => ((string) text).Length;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int IndexOfFrom(object text, object value, int startIndex, StringComparison comparison) => ((string) text).IndexOf((string) value, startIndex, comparison);


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SubstringOf(object text, int startIndex, int length) => ((string) text).Substring(startIndex, length);


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue() => true;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse() => false;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetListCount(object list) => ((List<string>) list).Count;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TrimText(object text) => ((string) text).Trim();


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatText(object first, object second) => (string) first + (string) second;


		/// <summary>
		/// String.Replace is ordinal and case-sensitive, unlike ReplaceAllIgnoreCase.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object text, object oldValue, object newValue) => ((string) text).Replace((string) oldValue, (string) newValue);


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNotEqual(object first, object second) => (string) first != (string) second;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsEqual(object first, object second) => (string) first == (string) second;


		/// <summary>
		/// Case handling follows the comparison argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int IndexOfIgnoreCase(object text, object value, StringComparison comparison) => ((string) text).IndexOf((string) value, comparison);


		/// <summary>
		/// GetByteCount and LeftText forward to CountGb18030Bytes and Left, so their rules apply.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetByteCount(object text) => CountGb18030Bytes((string) text);


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LeftText(object text, int length) => Left((string) text, length);
	}
}
