/*
 * Downloads a file over HTTP to a local path and keeps byte counts in fields that the getters and
 * GetPercent read while a download runs. SetUrl must be called before DownloadFile or
 * DownloadToFolder. DownloadToFolder takes a file name from the URL and passes the full path to
 * DownloadFile. DownloadFile raises SizeReported once with the response length, ProgressChanged
 * after each chunk, and Completed with the result object after success or a caught failure.
 */
using System;
using System.Net;
using System.IO;
using System.Web;

namespace FileDownload
{
	/// <summary>
	/// HTTP下载文件类
	/// </summary>
    public class FileDownloader
    {
        //大文件的长度 
        long _LargeFileSize = 0;

        public long GetTotalBytes()
        {
            return _LargeFileSize;
        }

        //当前下载的文件大小
        long _currFileLength = 0;

        public long GetDownloadedBytes()
        {
            return _currFileLength;
        }

        public int GetPercent()
        {
            // Multiplied in long before dividing, e.g. 5120 of 10240 bytes gives 50. Before a
            // download, or with no length given (-1), there is no total, and it gives 0.
            if (_LargeFileSize <= 0) return 0;
            return Convert.ToInt32(_currFileLength * 100 / _LargeFileSize);
        }

        public delegate void SizeHandler(long size);
        //文件开始下载前触发事件
        public event SizeHandler SizeReported;
        public delegate void ProgressHandler(long filebyte, long downbyte);
        //下载过程中触发的事件
        public event ProgressHandler ProgressChanged;
        public delegate void CompletedHandler(App.Models.ModelBase state);
        //下载完成后触发的事件
        public event CompletedHandler Completed;

        string _url = "";

        public string GetUrl()
        {
            return _url;
        }

        public void SetUrl(string url)
        {
            _url = url;
        }

        public ActivationOutcomes.TitledModel DownloadFile(string sLocalFile)
        {
            ActivationOutcomes.TitledModel dwnobj = new ActivationOutcomes.TitledModel();
            dwnobj.Title = sLocalFile;
            // Resets the count so a reused instance reports progress from zero.
            _currFileLength = 0;
            HttpWebResponse rp = null;
            Stream resStream = null, fileStream = null;
            byte[] bufArray;
            int size;
            try
            {
                // Any existing file is removed before the request is made, so it is gone even if
                // the request then fails.
                if (File.Exists(sLocalFile))
                {
                    File.Delete(sLocalFile);
                }

                rp = (HttpWebResponse)WebRequest.Create(_url).GetResponse();

                // The response gives -1 here when it carries no length.
                _LargeFileSize = rp.ContentLength;

                if (SizeReported != null) SizeReported(_LargeFileSize);

                resStream = rp.GetResponseStream();
                fileStream = new FileStream(sLocalFile, FileMode.Create);

                bufArray = new byte[10240];
                size = resStream.Read(bufArray, 0, bufArray.Length);

                // Read returns 0 only at end of stream. Each pass handles up to 10240 bytes and
                // reports progress before writing that chunk.
                while (size > 0)
                {
                    _currFileLength = size + _currFileLength;
                    if (ProgressChanged != null) ProgressChanged(_LargeFileSize, _currFileLength);
                    fileStream.Write(bufArray, 0, size);
                    size = resStream.Read(bufArray, 0, bufArray.Length);

                }

                fileStream.Close();
                resStream.Close();
                // Position 1 marks success. On failure it keeps its default and Label holds the
                // exception message instead.
                dwnobj.Position = 1;
            }
            catch (Exception e)
            {
                dwnobj.Label = "错误：" + e.Message;
            }
            finally
            {
                if (fileStream != null) fileStream.Close();
                if (resStream != null) resStream.Close();
                if (rp != null) rp.Close();
            }
            //下载当前文件完成后触发事件


            if (Completed != null) Completed(dwnobj);
            return dwnobj;
        }//end function
        //===============
        //分析文件名，然后下载
        public ActivationOutcomes.TitledModel DownloadToFolder(string outdir)
        {
            ActivationOutcomes.TitledModel dobj = new ActivationOutcomes.TitledModel();
            // For a URL ending in "files/report.zip", the name is "report.zip". outdir is joined
            // by plain concatenation, so it needs its own trailing separator.
            int pos = _url.LastIndexOf("/");
            if (pos > -1)
            {
                string localFileName = _url.Substring(pos + 1, _url.Length - pos - 1);
                dobj = this.DownloadFile(outdir + localFileName);
            }
            else dobj.Label = "分析文件名错误.";
            return dobj;
        }
    }
}
