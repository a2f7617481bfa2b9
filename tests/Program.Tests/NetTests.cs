/*
 * Drives TextHttpClient and FileDownloader against the LocalServer below. xUnit builds a new
 * NetTests for every test, so each test gets its own server, and Dispose closes it. The dead
 * address points at another free port where nothing listens, so connections to it are refused. A
 * result's Position is 1 on success and 0 on failure, and its Label holds either the reply text or
 * an error message. Several tests repeat requests with a 5000 ms timeout, so a reply that held on
 * to its connection would stall the next request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FileDownload;
using WebFetch;
using Xunit;

/// <summary>A small HTTP server on 127.0.0.1 and a free port, answering by path.</summary>
sealed class LocalServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    /// <summary>
    /// Holds 25000 bytes of i*7 wrapped to a byte, enough for several progress reports and easy to
    /// compare after a download.
    /// </summary>
    public static readonly byte[] FileData = Enumerable.Range(0, 25000).Select(i => (byte)(i * 7)).ToArray();

    /// <summary>
    /// Binding to port 0 lets the system pick an unused port. The port is read and released so
    /// HttpListener can claim it.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public LocalServer()
    {
        Url = "http://127.0.0.1:" + FreePort() + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        // A background thread does not keep the test process alive.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext ctx;
            // GetContext throws once Dispose closes the listener, which ends the loop and the
            // thread.
            try { ctx = listener.GetContext(); } catch { return; }
            var req = ctx.Request;
            // The body is read in full before replying so that /echo can return it.
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            byte[] data;
            string type = "text/plain; charset=utf-8";
            switch (req.Url.AbsolutePath)
            {
                case "/text": data = Encoding.UTF8.GetBytes("你好, " + req.HttpMethod); break;
                // Declares ISO-8859-1 but sends UTF-8 bytes, so a test can tell which encoding the
                // client decoded with.
                case "/latin": type = "text/plain; charset=iso-8859-1"; data = Encoding.UTF8.GetBytes("你好"); break;
                case "/echo": data = Encoding.UTF8.GetBytes(req.HttpMethod + "|" + req.ContentType + "|" + body); break;
                case "/files/a.bin": type = "application/octet-stream"; data = FileData; break;
                // A chunked reply carries no Content-Length, which is how the downloader meets an
                // unknown size.
                case "/files/chunked.bin": ctx.Response.SendChunked = true; data = FileData; break;
                // A charset name that no encoding matches, to make decoding fail on the client.
                case "/odd": type = "text/plain; charset=no-such-set"; data = Encoding.UTF8.GetBytes("odd"); break;
                default: ctx.Response.StatusCode = 404; data = new byte[0]; break;
            }
            ctx.Response.ContentType = type;
            // Content-Length is set only for non-chunked replies, since a chunked reply has no
            // declared length.
            if (!ctx.Response.SendChunked) ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}

public class NetTests : IDisposable
{
    readonly LocalServer server = new LocalServer();
    readonly string dead = "http://127.0.0.1:" + LocalServer.FreePort() + "/";

    public void Dispose() => server.Dispose();

    [Fact]
    public void TextHttpClient_gets_and_posts_text()
    {
        var get = new TextHttpClient().Get(server.Url + "text");
        Assert.Equal(1, get.Position);
        Assert.Equal("你好, GET", get.Label);

        var post = new TextHttpClient(Encoding.UTF8).Post(server.Url + "echo", "cz=ret&txt=反馈");
        Assert.Equal(1, post.Position);
        // The client posts a form, so the echoed content type is
        // application/x-www-form-urlencoded, and the UTF-8 body comes back unchanged.
        Assert.Equal("POST|application/x-www-form-urlencoded|cz=ret&txt=反馈", post.Label);
    }

    [Fact]
    public void RepliesFreeTheirConnection()
    {
        // The server check and the update check GET the host before a licence call POSTs to it: each
        // reply must give its connection back, or the POST waits for the timeout.
        var client = new TextHttpClient(Encoding.UTF8) { Timeout = 5000 };
        client.Get(server.Url + "text");
        client.Get(server.Url + "text");
        // A reply in a charset this machine doesn't know fails, and gives its connection back too.
        var plain = new TextHttpClient { Timeout = 5000 };
        Assert.Equal(0, plain.Get(server.Url + "odd").Position);
        Assert.Equal(0, plain.Get(server.Url + "odd").Position);
        Assert.Equal(1, client.Post(server.Url + "echo", "a=1").Position);
        Assert.Equal(1, client.Post(server.Url + "echo", "a=2").Position);
    }

    [Fact]
    public void Get_reads_an_iso_charset_with_the_default_encoding_and_skips_blank_addresses()
    {
        // The default client decodes an ISO charset with Encoding.Default, so the expected text is
        // the UTF-8 bytes read as Encoding.Default. A client given UTF-8 decodes with it whatever
        // charset the reply declares.
        Assert.Equal(Encoding.Default.GetString(Encoding.UTF8.GetBytes("你好")), new TextHttpClient().Get(server.Url + "latin").Label);
        Assert.Equal("你好", new TextHttpClient(Encoding.UTF8).Get(server.Url + "latin").Label);
        // A blank address gives Position 0 and an empty label, with no request made.
        var blank = new TextHttpClient().Get("  ");
        Assert.Equal(0, blank.Position);
        Assert.Equal("", blank.Label);
        Assert.Equal("", new TextHttpClient().Post(" ", "a=1").Label);
    }

    [Fact]
    public void Failures_give_position_0_and_an_error_label()
    {
        var get = new TextHttpClient().Get(dead);
        Assert.Equal(0, get.Position);
        // The GET error label uses an ASCII colon, while the POST labels below use a full-width
        // colon, so the two prefixes differ.
        Assert.StartsWith("错误:", get.Label);

        var post = new TextHttpClient(Encoding.UTF8).Post(dead, "a=1");
        Assert.Equal(0, post.Position);
        Assert.StartsWith("错误：", post.Label);

        // A POST from a client built without an encoding fails with Position 0 even though the
        // server is up.
        var noEncoding = new TextHttpClient().Post(server.Url + "echo", "a=1");
        Assert.Equal(0, noEncoding.Position);
        Assert.StartsWith("错误：", noEncoding.Label);

        var missing = new TextHttpClient().Get(server.Url + "nothing");
        Assert.Equal(0, missing.Position);
        Assert.Contains("404", missing.Label);

        // An address without a scheme throws instead of returning a failed result.
        Assert.ThrowsAny<Exception>(() => new TextHttpClient().Get("no scheme"));
    }

    [Fact]
    public void FileDownloader_reports_progress_and_completion_into_a_folder()
    {
        using (var dir = new TempDir())
        {
            var dl = new FileDownloader();
            Assert.Equal(0, dl.GetPercent());
            dl.SetUrl(server.Url + "files/a.bin");
            long size = 0;
            var progress = new List<long>();
            ActivationOutcomes.TitledModel done = null;
            dl.SizeReported += s => size = s;
            dl.ProgressChanged += (total, got) => { Assert.Equal(25000, total); progress.Add(got); };
            dl.Completed += m => done = (ActivationOutcomes.TitledModel)m;

            // With a folder path ending in "/", the file takes its name from the last segment of
            // the URL, here a.bin.
            var result = dl.DownloadToFolder(dir.Path + "/");

            string file = dir.File("a.bin");
            // Completed receives the same object that DownloadToFolder returns, and its Title is
            // the saved file's full path.
            Assert.Same(result, done);
            Assert.Equal(1, result.Position);
            Assert.Equal(file, result.Title);
            Assert.Equal(LocalServer.FileData, File.ReadAllBytes(file));
            Assert.Equal(25000, size);
            Assert.True(progress.Count >= 3);
            // Progress counts never go down and end at the full 25000 bytes.
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(25000, progress.Last());
            Assert.Equal(100, dl.GetPercent());

            // The same instance downloads again from a count of 0.
            progress.Clear();
            Assert.Equal(1, dl.DownloadToFolder(dir.Path + "/").Position);
            Assert.Equal(25000, progress.Last());
            Assert.Equal(25000, dl.GetDownloadedBytes());
            Assert.Equal(100, dl.GetPercent());

            // A reply without a length reports size -1 and a percent of 0.
            var unsized = new FileDownloader();
            unsized.SetUrl(server.Url + "files/chunked.bin");
            Assert.Equal(1, unsized.DownloadFile(dir.File("c.bin")).Position);
            Assert.Equal(LocalServer.FileData, File.ReadAllBytes(dir.File("c.bin")));
            Assert.Equal(-1, unsized.GetTotalBytes());
            Assert.Equal(0, unsized.GetPercent());
        }
    }

    [Fact]
    public void Failed_download_removes_the_old_file_and_still_completes()
    {
        using (var dir = new TempDir())
        {
            string file = dir.File("x.bin");
            File.WriteAllText(file, "old");
            var dl = new FileDownloader();
            dl.SetUrl(dead + "x.bin");
            bool completed = false;
            dl.Completed += m => completed = true;
            // The download from the dead address fails and deletes the old file, yet Completed is
            // still raised.
            var result = dl.DownloadFile(file);
            Assert.True(completed);
            Assert.Equal(0, result.Position);
            Assert.StartsWith("错误：", result.Label);
            Assert.False(File.Exists(file));

            dl.SetUrl("nofolder");
            // A URL with no file name to take gives this fixed label instead of starting a
            // download.
            Assert.Equal("分析文件名错误.", dl.DownloadToFolder(dir.Path).Label);

            // Downloads into a missing folder fail and give their connections back.
            dl.SetUrl(server.Url + "files/a.bin");
            Assert.StartsWith("错误：", dl.DownloadToFolder(dir.File("none") + "/").Label);
            Assert.StartsWith("错误：", dl.DownloadToFolder(dir.File("none") + "/").Label);
            Assert.Equal(1, new TextHttpClient { Timeout = 5000 }.Get(server.Url + "text").Position);
        }
    }
}
