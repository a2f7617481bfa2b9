/*
 * Image utilities built on System.Drawing: a load test for image files, a fit-within-box resize,
 * and a loop that shrinks an image by a fixed percentage until its encoding in the source format
 * is smaller than a byte limit. ResizeFile and ResizeFileTo load a file, hand the image to
 * EncodeToStream, which repeatedly calls ScaleImage, and write the final stream out. Each scaled
 * Bitmap is a new object. EncodeToStream frees the copies it makes itself, but the image passed in
 * is disposed only by the caller. The static helpers cast object arguments back to their
 * System.Drawing or System.IO types.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ImageProcessing
{
	/// <summary>
	/// 图像操作帮助类
	/// </summary>
	public partial class ImageProcessor
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ImageProcessor()
		{
		}

		/// <summary>
		/// 判断是否图片文件
		/// </summary>
		/// <param name="fileName">文件名/文件路径</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsValidImage(string fileName)
		{
			bool result = false;
			try
			{
				// Any exception from loading, such as a missing file or unreadable data, makes the
				// result false; disposing releases the file GDI+ keeps open.
				Image image = new Bitmap(fileName);
				DisposeImage(image);
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// 按比例(宽度或高度)缩放图片
		/// </summary>
		/// <param name="srcImage">要缩放的图片</param>
		/// <param name="maxWidth">限制的宽度</param>
		/// <param name="maxHeight">限制的高度</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Image ResizeImage(Image srcImage, decimal maxWidth, decimal maxHeight)
		{
			// Decimal arithmetic keeps the fractional ratios until the final rounding.
			decimal srcWidth = ToDecimal(srcImage.Width);
			decimal srcHeight = ToDecimal(GetImageHeight(srcImage));
			decimal newWidth = ToDecimal(srcImage.Width);
			decimal newHeight = ToDecimal(GetImageHeight(srcImage));

			// Width is clamped first and height derived from it; for an 800x600 source and a
			// 400x400 box this gives 400x300.
			if (IsGreater(ToDecimal(GetImageWidth(srcImage)), maxWidth))
			{
				newWidth = maxWidth;
				decimal widthRatio = Divide(maxWidth, srcWidth);
				newHeight = Multiply(srcHeight, widthRatio);
			}

			// The second check recomputes width from the original size: a 400x1000 source in a
			// 400x400 box ends up 160x400. Images already inside the box keep their size.
			if (IsGreater(newHeight, maxHeight))
			{
				newHeight = maxHeight;
				decimal heightRatio = maxHeight / srcHeight;
				newWidth = Multiply(srcWidth, heightRatio);
			}

			// Returns a new Bitmap; the source is left for the caller to dispose.
			return new Bitmap(srcImage, RoundToInt(newWidth), RoundToInt(newHeight));
		}

		/// <summary>
		/// 按比例缩放图片直到小于限制大小，并保存
		/// </summary>
		/// <param name="sfName">原始图片路径和名称</param>
		/// <param name="maxLength">限制的大小(字节)</param>
		/// <param name="scalePercent">每次缩放的比率(百分比)</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ResizeFile(string sfName, int maxLength, int scalePercent)
		{
			// Overwriting in place works because ResizeFileTo disposes the loaded image, releasing
			// its file, before opening the destination.
			return ResizeFileTo(sfName, sfName, maxLength, scalePercent);
		}

		/// <summary>
		/// 按比例缩放图片直到小于限制大小，并保存
		/// </summary>
		/// <param name="sfName">原始图片路径和名称</param>
		/// <param name="dfName">保存图片路径和名称</param>
		/// <param name="maxLength">限制的大小(字节)</param>
		/// <param name="scalePercent">每次缩放的比率(百分比)</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ResizeFileTo(string sfName, string dfName, int maxLength, int scalePercent)
		{
			bool result;
			result = true;

			Image image;
			// Image.FromFile holds the file until disposal, so the dispose below must come before
			// FileMode.Create truncates the same path.
			image = (Image)LoadImageFromFile(sfName);
			MemoryStream stream;
			stream = EncodeToStream(image, maxLength, scalePercent);
			image.Dispose();

			FileStream file;
			file = new FileStream(dfName, FileMode.Create);
			try
			{
				// MemoryStream.WriteTo copies the whole buffer whatever its Position, which Save
				// left at the end.
				WriteStreamTo(stream, file);
			}
			finally
			{
				CloseStream(file);
			}
			CloseStream(stream);
			// Always true when reached; failures surface as exceptions instead.
			return result;
		}

		/// <summary>
		/// 按比例反复缩放图片，直到编码后的大小小于限制值
		/// </summary>
		/// <param name="srcImage">要缩放的图片</param>
		/// <param name="maxLength">限制的大小(字节)</param>
		/// <param name="scalePercent">每次缩放的比率(百分比)</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MemoryStream EncodeToStream(System.Drawing.Image srcImage, int maxLength, int scalePercent)
		{
			MemoryStream stream = new MemoryStream();
			// Taken from the caller's image, because each scaled copy is an in-memory Bitmap whose
			// own raw format is not the source's.
			ImageFormat format = (ImageFormat)GetRawFormat(srcImage);
			// Starting at maxLength makes the loop body run at least once, so even a small image
			// is scaled once.
			int length = maxLength;
			Image original = srcImage;
			while (length >= maxLength)
			{
				stream = new MemoryStream();
				Image previous = srcImage;
				srcImage = ScaleImage(srcImage, scalePercent);
				// Each pass's own bitmap is freed once scaled again; the caller's image stays.
				if (previous != original) DisposeImage(previous);
				// With scalePercent 80, a 1000x800 image is tried at 800x640, then 640x512, and so
				// on until the encoded length drops below maxLength.
				srcImage.Save(stream, format);
				length = LongToInt(GetStreamLength(stream));
			}
			// Frees the last scaled copy; its encoded bytes already live in the returned stream.
			DisposeImage(srcImage);
			return stream;
		}

		/// <summary>
		/// 按比例缩放单张图片到指定比率
		/// </summary>
		/// <param name="srcImage">要缩放的图片</param>
		/// <param name="percent">缩放比率(百分比)</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Image ScaleImage(Image srcImage, int percent)
		{
			// Integer math truncates: 333 at 50 percent gives 166. A size that truncates to 0
			// makes the Bitmap constructor throw.
			int width = GetImageWidth(srcImage) * percent / 100;
			int height = GetImageHeight(srcImage) * percent / 100;
			return new Bitmap(srcImage, IntToInt(width), height);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeImage(object image) => ((System.Drawing.Image)image).Dispose();
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static decimal ToDecimal(int value) { return (decimal)value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetImageHeight(object image) => ((Image)image).Height;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetImageWidth(object image) => ((Image)image).Width;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsGreater(decimal left, decimal right) { return left > right; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static decimal Divide(decimal left, decimal right) { return left / right; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static decimal Multiply(decimal left, decimal right) { return left * right; }
		/// <summary>
		/// Convert.ToInt32 rounds decimal halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int RoundToInt(decimal value) { return System.Convert.ToInt32(value); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LoadImageFromFile(object fileName) { return Image.FromFile((string)fileName); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteStreamTo(object source, object target) => ((System.IO.MemoryStream)source).WriteTo((System.IO.Stream)target);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseStream(object stream) => ((System.IO.Stream)stream).Close();
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRawFormat(object image) => ((Image)image).RawFormat;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static long GetStreamLength(object stream) => ((System.IO.Stream)stream).Length;
		/// <summary>
		/// Throws OverflowException when a stream exceeds int.MaxValue bytes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int LongToInt(long value) { return System.Convert.ToInt32(value); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IntToInt(int value) { return System.Convert.ToInt32(value); }
	}
}
