/*
 * Draws a captcha image: a white canvas with a vertical alpha gradient in one random colour,
 * semi-transparent vertical noise lines, a silver border, the text centred in a randomly chosen
 * font, then scattered random-colour pixels. Width, Height, LineWidth and Margin are public fields
 * read only when Render runs, so changing them between construction and Render takes effect. Each
 * Render call builds a new Bitmap and disposes every other GDI+ object it created. The static
 * helpers take object arguments and cast them back to their GDI+ types before calling through.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Captcha
{
	/// <summary>
	/// 验证码帮助类
	/// </summary>
	public partial class CaptchaGenerator
	{
		/// <summary>
		/// 验证码Text
		/// </summary>
		public string Text;
		/// <summary>
		/// 验证码宽度
		/// </summary>
		public int Width;
		/// <summary>
		/// 验证码高度
		/// </summary>
		public int Height;
		/// <summary>
		/// 验证码干扰线宽度
		/// </summary>
		public int LineWidth;
		/// <summary>
		/// 验证码边距
		/// </summary>
		public int Margin;
		/// <summary>
		/// 验证码字体种类
		/// </summary>
		private string[] fontNames;

		/// <summary>
		/// Starts from an 80x20 canvas, 3-pixel noise lines, a 2-pixel margin and seven font
		/// families, then keeps the given text.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CaptchaGenerator(string text)
		{
			Text = "";
			Width = 80;
			Height = 20;
			LineWidth = 3;
			Margin = 2;
			fontNames = new string[]
					 {
								"Arial",
								"Courier New",
								"Georgia",
								"Lucida Console",
								"Tahoma",
								"Trebuchet MS",
								"Verdana",
					 };
			Text = text;
		}

		/// <summary>
		/// Same defaults as the one-argument constructor, but with the caller's size; LineWidth and
		/// Margin stay at 3 and 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CaptchaGenerator(string text, int width, int height)
		{
			Text = "";
			Width = 80;
			Height = 20;
			LineWidth = 3;
			Margin = 2;
			fontNames = new string[]
					 {
								"Arial",
								"Courier New",
								"Georgia",
								"Lucida Console",
								"Tahoma",
								"Trebuchet MS",
								"Verdana",
					 };
			Text = text;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// 产生随机字体
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetRandomFont()
		{
			// Seeded from the current millisecond (0 to 999), so calls within the same millisecond
			// pick the same font; the exclusive upper bound gives an index from 0 to 6.
			Random random = new Random(CurrentTime().Millisecond);
			return fontNames[RandomInt(random, 0, fontNames.Length)];
		}

		/// <summary>
		/// 绘制验证码
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Bitmap Render()
		{
			// One unseeded generator feeds every colour and position below except the font choice.
			Random random = new Random();
			Bitmap bitmap = new Bitmap(Width, Height);
			Graphics graphics = (Graphics)CreateGraphics(bitmap);
			SolidBrush background = new SolidBrush(ColorFromArgb(255, 255, 255, 255));
			FillRect(graphics, background, new Rectangle(0, 0, Width, Height));

			// Channels fall in 10 to 149 because the upper bound is exclusive.
			Color lineColor = ColorFromArgb(255, random.Next(10, 150), RandomInt(random, 10, 150), RandomInt(random, 10, 150));
			Pen pen = new Pen(lineColor);
			// Only alpha changes per row, and 100 * y / Height is integer division: with Height
			// 20, row 10 gives 2.55 * 50 / 2 = 63.75, cast to 63, and row 20 gives 127, so the
			// tint rises from transparent at the top to about half opacity at the bottom.
			for (int y = 0; y <= Height; y++)
			{
				lineColor = ColorFromArgb((int)(2.55 * (100 * y / Height) / 2.0), lineColor.R, lineColor.G, lineColor.B);
				SetPenColor(pen, lineColor);
				DrawLine(graphics, pen, 1, y, Width, y);
			}

			// Draws Width / 3 + 1 lines, 27 with the default width of 80.
			for (int i = 0; i <= Width / 3; i++)
			{
				// Random.Next throws when the upper bound is below the lower, so Width must be at
				// least 2 * Margin + LineWidth (7 with defaults).
				int x = random.Next(Margin, Width - (Margin + LineWidth));
				SetPenColor(pen, ColorFromArgb(20, RandomInt(random, 10, 150), RandomInt(random, 10, 150), RandomInt(random, 10, 150)));
				SetPenWidth(pen, LineWidth);
				DrawLine(graphics, pen, x, Margin, x, Height - Margin);
			}

			// Width - 1 and Height - 1 keep the one-pixel outline on the last column and row
			// instead of past the edge.
			using (Pen border = new Pen(Color.Silver)) graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);

			Font font = new Font(GetRandomFont(), 12f);
			SolidBrush brush = new SolidBrush(ColorFromArgb(255, RandomInt(random, 0, 100), RandomInt(random, 0, 100), RandomInt(random, 0, 100)));
			RectangleF rect = new RectangleF(0f, 0f, Width, Height);
			StringFormat format = new StringFormat();
			SetHorizontalAlignment(format, StringAlignment.Center);
			SetVerticalAlignment(format, StringAlignment.Center);
			// The layout rectangle covers the whole bitmap, and both alignments are centred, so
			// the text is centred in both directions.
			DrawText(graphics, Text, font, brush, rect, format);

			// With the default 80x20 canvas this is 1600 / 30 = 53, and the inclusive loop paints
			// 54 pixels.
			int noiseCount = Width * Height / 30;
			for (int i = 0; i <= noiseCount; i++)
			{
				int x = random.Next(Margin, Width - Margin);
				int y = random.Next(Margin, Height - Margin);
				// Next() is never negative, so the top byte used as alpha is 0 to 127 and each
				// speck is at most half opaque.
				SetPixel(bitmap, x, y, ColorFromValue(RandomValue(random)));
			}

			// The bitmap is not disposed here; the caller owns it.
			DisposeFont(font);
			DisposeBrush(brush);
			DisposeBrush(background);
			pen.Dispose();
			format.Dispose();
			graphics.Dispose();
			return bitmap;
		}

		/// <summary>
		/// Each helper casts its object arguments, so passing the wrong type throws
		/// InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DateTime CurrentTime() { return DateTime.Now; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int RandomInt(object random, int minValue, int maxValue) => ((Random)random).Next(minValue, maxValue);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateGraphics(object image) { return Graphics.FromImage((Image)image); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color ColorFromArgb(int alpha, int red, int green, int blue) { return Color.FromArgb(alpha, red, green, blue); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void FillRect(object graphics, object brush, Rectangle rect) => ((Graphics)graphics).FillRectangle((Brush)brush, rect);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPenColor(object pen, Color color) => ((Pen)pen).Color = color;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DrawLine(object graphics, object pen, int x1, int y1, int x2, int y2) => ((Graphics)graphics).DrawLine((Pen)pen, x1, y1, x2, y2);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPenWidth(object pen, float width) => ((System.Drawing.Pen)pen).Width = width;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetHorizontalAlignment(object format, StringAlignment alignment) => ((System.Drawing.StringFormat)format).Alignment = alignment;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetVerticalAlignment(object format, StringAlignment alignment) => ((System.Drawing.StringFormat)format).LineAlignment = alignment;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DrawText(object graphics, object text, object font, object brush, RectangleF rect, object format) => ((Graphics)graphics).DrawString((string)text, (Font)font, (Brush)brush, rect, (StringFormat)format);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int RandomValue(object random) => ((Random)random).Next();
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color ColorFromValue(int argb) { return Color.FromArgb(argb); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPixel(object bitmap, int x, int y, Color color) => ((Bitmap)bitmap).SetPixel(x, y, color);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeFont(object font) => ((System.Drawing.Font)font).Dispose();
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeBrush(object brush) => ((System.Drawing.Brush)brush).Dispose();
	}
}
