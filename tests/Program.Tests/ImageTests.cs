/*
 * Tests the captcha renderer and ImageProcessor's checks and resizing, using bitmaps built in
 * memory or written to a temporary folder. NoisyPng gives the file-based tests a PNG of seeded
 * random pixels. The seed makes every run produce the same bytes. Random noise barely compresses,
 * so a file's size follows its pixel count.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Captcha;
using ImageProcessing;
using Xunit;

public class ImageTests
{
    static string NoisyPng(string path, int size)
    {
        var rnd = new Random(1);
        using (var bmp = new Bitmap(size, size))
        {
            for (int x = 0; x < size; x++)
                for (int y = 0; y < size; y++)
                    bmp.SetPixel(x, y, Color.FromArgb(rnd.Next(256), rnd.Next(256), rnd.Next(256)));
            bmp.Save(path, ImageFormat.Png);
        }
        return path;
    }

    [Fact]
    public void Captcha_renders_a_bordered_bitmap_of_the_given_size()
    {
        using (var bmp = new CaptchaGenerator("AB12").Render())
        {
            Assert.Equal(new Size(80, 20), bmp.Size);
            // The default 80x20 bitmap has a silver border: pixel (0,10) lies on the left edge and
            // (79,19) on the bottom-right corner.
            Assert.Equal(Color.Silver.ToArgb(), bmp.GetPixel(0, 10).ToArgb());
            Assert.Equal(Color.Silver.ToArgb(), bmp.GetPixel(79, 19).ToArgb());
        }
        using (var bmp = new CaptchaGenerator("XY", 120, 40).Render())
            Assert.Equal(new Size(120, 40), bmp.Size);
        // A width of 6 is refused when Render runs, not in the constructor.
        Assert.Throws<ArgumentOutOfRangeException>(() => new CaptchaGenerator("X", 6, 20).Render());
    }

    [Fact]
    public void IsValidImage_accepts_only_decodable_files()
    {
        using (var dir = new TempDir())
        {
            var p = new ImageProcessor();
            Assert.True(p.IsValidImage(NoisyPng(dir.File("a.png"), 8)));
            File.WriteAllText(dir.File("b.png"), "not an image");
            Assert.False(p.IsValidImage(dir.File("b.png")));
            // A missing file gives false rather than an exception.
            Assert.False(p.IsValidImage(dir.File("none.png")));
        }
    }

    /// <summary>
    /// Each row is traced from the 1600x1200 (4:3) source. A height limit of 500 gives a width of
    /// 1600*500/1200 = 666.7, rounded to 667. A width limit of 800 halves both sides to 800x600. A
    /// height limit of 300 quarters them to 400x300. Limits of 2000 leave 1600x1200, so the image
    /// is never enlarged.
    /// </summary>
    [Theory]
    [InlineData(800, 500, 667, 500)]
    [InlineData(800, 10000, 800, 600)]
    [InlineData(10000, 300, 400, 300)]
    [InlineData(2000, 2000, 1600, 1200)]
    public void ResizeImage_keeps_the_aspect_within_both_limits(int maxW, int maxH, int w, int h)
    {
        using (var src = new Bitmap(1600, 1200))
        using (var img = new ImageProcessor().ResizeImage(src, maxW, maxH))
            Assert.Equal(new Size(w, h), img.Size);
    }

    [Fact]
    public void ResizeFileTo_scales_until_under_the_byte_limit()
    {
        using (var dir = new TempDir())
        {
            var p = new ImageProcessor();
            string src = NoisyPng(dir.File("src.png"), 100);
            long before = new FileInfo(src).Length;
            // The byte limit is a third of the source's length, and the starting width is 80.
            Assert.True(p.ResizeFileTo(src, dir.File("out.png"), (int)(before / 3), 80));
            Assert.InRange(new FileInfo(dir.File("out.png")).Length, 1, before / 3 - 1);
            using (var img = Image.FromFile(dir.File("out.png")))
            {
                Assert.Equal(ImageFormat.Png.Guid, img.RawFormat.Guid);
                // The accepted widths are 80 shrunk step by step by 0.8 with the fraction dropped:
                // 80, 64, 51.2 to 51, 40.8 to 40, 32, 25.6 to 25.
                Assert.Contains(img.Width, new[] { 80, 64, 51, 40, 32, 25 });
            }
            // With a limit of twice the source length, the first width of 50 already fits, and
            // ResizeFile writes the result back over src.
            Assert.True(p.ResizeFile(src, (int)before * 2, 50));
            using (var img = Image.FromFile(src))
                Assert.Equal(50, img.Width);
        }
    }
}
