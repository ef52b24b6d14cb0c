/*
 * Static helpers that normalise trailing path separators, force-delete and copy local files and
 * folders, and check or download files over HTTP with the caller's default credentials. Deletions
 * reset attributes to Normal first so that read-only entries can be removed, and the folder
 * helpers call themselves once per subfolder. DownloadFile2 streams the response into a temporary
 * file through CopyStreamToDisk2, then replaces the target and stamps it with the server's
 * modification time. CheckLastModify2 sends a conditional HEAD request so a caller can decide
 * beforehand whether that download is needed. Many failures are rethrown wrapped in SoftException.
 */
using System;
using System.IO;
using System.Net;
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
    /// <summary>
    /// 本地及Web文件、文件夹操作类。
    /// </summary>
    [CodeHistory("2009-10-1", "王明")]
	[CodeHistory("2011-5-18", "王明", "增加了ExclusiveCopyFile操作。")]
    [CodeHistory("2011-6-15", "王明", "增加了有关Web访问的操作。")]
	[CodeHistory("2011-6-16", "王明", "针对有时GetResponseHeader('Last-Modified'))无法获取到时间的问题，进行了修正。")]
	public static class DirectoryFile
    {
	    #region 路径操作
        /// <summary>
        /// 取得有效路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetValidPath(string path)
        {
            // Delegates to GetBackslashPath, so a valid path here only means one that ends in a
            // backslash; forward slashes are left alone, e.g. "C:/data" becomes "C:/data\".
            return GetBackslashPath(path);
        }

        /// <summary>
        /// 取得以“\”分割的路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetBackslashPath(string path)
        {
            // A backslash is added only when the path does not already end with one, so calling
            // this twice gives the same result; an empty string becomes "\" and a null path throws
            // from EndsWith.
            if (path.EndsWith(@"\")) return path;
            return path + @"\";
        }

        /// <summary>
        /// 取得以“/”分割的路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetSolidusPath(string path)
        {
            if (path.EndsWith("/")) return path;
            return path + "/";
        }

        /// <summary>
        /// 取得消除末尾斜线的路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetNoBiasPath(string path)
        {
            // Strips every trailing separator of either kind by recursing one character at a time,
            // e.g. "C:\data\/" loses "/" and then "\" to give "C:\data"; an empty string comes
            // back unchanged and a path made only of slashes ends up empty.
            if (path.EndsWith(@"\"))
            {
                return GetNoBiasPath(path.Substring(0, path.Length - 1));
            }
            if (path.EndsWith(@"/"))
            {
                return GetNoBiasPath(path.Substring(0, path.Length - 1));
            }
            return path;
        }
	    #endregion

        #region 文件操作
        #region 删除操作
        /// <summary>
        /// 删除文件夹（先删除里面的子文件夹和文件）
        /// </summary>
        /// <param name="dir">文件夹绝对地址</param>
        public static void HardDelDirectory(string dir)
        {
            // Resets the attributes of the folder and its direct files, recurses into each
            // subfolder to do the same, and only then deletes, so read-only files at any depth do
            // not block Delete(true).
            try
            {
                // 如果该文件夹不存在，则直接返回。
                if (!Directory.Exists(dir)) return;

                DirectoryInfo d = new DirectoryInfo(dir);
                d.Attributes = FileAttributes.Normal;

                FileInfo[] fis = d.GetFiles();
                foreach (FileInfo fi in fis)
                {
                    fi.Attributes = FileAttributes.Normal;
                }
                
                DirectoryInfo[] dis = d.GetDirectories();
                foreach (DirectoryInfo di in dis)
                {
                    HardDelDirectory(Path.Combine(dir, di.Name));       //递归删除子文件夹
                }
                // The recursive calls have already removed every subfolder, so this removes the
                // cleared files of this level and the folder itself.
                d.Delete(true);                                         //删除文件夹
            }
            catch (Exception ee)
            {
                // A failure already wrapped by a deeper recursive call is wrapped again here, so
                // an error deep in the tree arrives nested once per folder level.
                throw new SoftException(ee, "删除文件" + dir + "出错！");
            }                
        }
        
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="file">文件绝对路径</param>
        public static void HardDeleteFile(string file)
        {
            // A missing file is not an error and the method returns silently; attributes are reset
            // first so that a read-only file can still be deleted.
            try
            {
                if (File.Exists(file))
                {
                    FileInfo fileInfo = new FileInfo(file);
                    fileInfo.Attributes = FileAttributes.Normal;
                    fileInfo.Delete();
                }
            }
            catch (Exception ee)
            {
                throw new SoftException(ee, "删除文件" + file + "出错！");
            }
        }
        #endregion

        #region 获取文件大小
        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static long GetFileSize(string fileName)
        {
            // A missing file reports 0, the same as an existing empty file, so the result cannot
            // tell the two apart.
            if (!File.Exists(fileName))
            {
                return 0;
            }
            FileInfo info = new FileInfo(fileName);
            return info.Length;
        }
        #endregion

        #region 文件拷贝
        /// <summary>
        /// 将源文件夹中的所有文件，全部复制到目标文件夹中
        /// </summary>
        /// <param name="source">源文件夹</param>
        /// <param name="destination">目标文件夹</param>
        public static void CopyDirectoryFull(string source, string destination)
        {
            // Both paths get a trailing backslash so that file and folder names can be appended
            // below by plain concatenation.
            source = GetBackslashPath(source);
            destination = GetBackslashPath(destination);

            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            // A missing source folder is created rather than reported, so the copy then finds
            // nothing and leaves only an empty destination folder.
            if (!Directory.Exists(source))
            {
                Directory.CreateDirectory(source);
            }

            DirectoryInfo dir = new DirectoryInfo(source);
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                try
                {
                    // Existing destination files are overwritten; the first failing file aborts
                    // the whole copy and leaves the files already copied in place.
                    file.CopyTo(destination + file.Name, true);
                }
                catch (Exception ee)
                {
                    throw new SoftException(ee, "调试信息：文件" + file.FullName + "复制到" + destination + file.Name + "失败！");
                }
            }
            DirectoryInfo[] ds = dir.GetDirectories();

            foreach (DirectoryInfo dd in ds)
            {
                // Each recursive call creates its matching destination subfolder through the
                // existence check at the top.
                CopyDirectoryFull(source + dd.Name + @"\", destination + dd.Name + @"\");
            }
        }
        
        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        public static void CopyFile(string source, string destination)
        {
            // The destination folder and any missing parents are created first because File.Copy
            // does not create folders; an existing destination file is overwritten.
            string dir = GetBackslashPath(Path.GetDirectoryName(destination));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.Copy(source, destination, true);
        }

        /// <summary>
        /// 采用独占模式拷贝单个文件
        /// </summary>
        /// <param name="source">源文件</param>
        /// <param name="destination">目标文件</param>
        public static void ExclusiveCopyFile(string source, string destination)
        {
            // Attributes are reset unless they are exactly Normal, because the source is opened
            // below with write access, which a read-only file would refuse.
            FileInfo fileInfo = new FileInfo(source);
            if (fileInfo.Attributes != FileAttributes.Normal)
            {
                fileInfo.Attributes = FileAttributes.Normal;
            }

            // The buffer is capped at 50 MB and shrunk to the file size for smaller files. For
            // example, a 3 MB file uses one 3 MB buffer, while a 120 MB file is copied in reads of
            // at most 50 MB, such as 50 + 50 + 20.
            long copyLength = 50 * 1024 * 1024;//50M
            // FileShare.None holds both files exclusively for the whole copy, so any other open of
            // either file fails until the streams close.
            FileStream fsRead = new FileStream(source, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            FileStream fsWrite = null;
            // Both streams are closed even when the copy fails.
            try
            {
                if (fsRead.Length < copyLength)
                {
                    copyLength = fsRead.Length;
                }
                fsWrite = new FileStream(destination, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

                byte[] bt = new byte[copyLength];
                int bytesRead;

                long position = 0;
                // The loop stops once the bytes copied reach the source length. An empty source
                // gives a zero-length buffer, skips the loop and produces an empty destination.
                while (position < fsRead.Length)
                {
                    bytesRead = fsRead.Read(bt, 0, bt.Length);
                    fsWrite.Write(bt, 0, bytesRead);
                    position = position + bytesRead;
                }
            }
            finally
            {
                fsRead.Close();
                if (fsWrite != null)
                {
                    fsWrite.Close();
                }
            }

            // After the streams close, the destination takes the source's last-write time and the
            // current time as its creation time, and its attributes are reset to Normal.
            fileInfo = new FileInfo(source);
            FileInfo destFile = new FileInfo(destination);
            destFile.CreationTime = DateTime.Now;
            destFile.LastWriteTime = fileInfo.LastWriteTime;
            destFile.Attributes = FileAttributes.Normal;
        }
		#endregion
		#endregion

		#region Web访问操作
        /// <summary>
        /// 检测要下载的文件是否已改变，已改变返回TRUE,未改变返回false
        /// </summary>
        /// <param name="url">文件地址</param>
        /// <param name="lastModifyTime">要对比的时间</param>
        /// <returns></returns>
        public static bool CheckLastModify2(string url, DateTime lastModifyTime)
        {
            // No body is transferred. The method returns true for a success status and false for
            // 304 Not Modified.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            request.UseDefaultCredentials = true;
            request.IfModifiedSince = lastModifyTime;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // HttpWebRequest reports 304 as a WebException, so the status is read from the
                // exception's response; a failure with no response at all, such as a connection
                // error, is wrapped and rethrown.
                if (ex.Response == null)
                {
                    throw new SoftException(ex, "URL:" + url + "地址访问错误!");
                }
                HttpWebResponse tempResponse = (HttpWebResponse)ex.Response;
                if (tempResponse.StatusCode == HttpStatusCode.NotModified)
                {
                    ex.Response.Close();
                    return false;
                }
                else
                {
                    ex.Response.Close();
                    // Any other HTTP error status is treated as an access failure, not as a
                    // change.
                    throw new SoftException(ex, "URL:" + url + "地址访问错误!");
                }
            }
            // Any response that did not throw counts as modified, so a server that ignores
            // If-Modified-Since always yields true.
            response.Close();
            return true;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">文件地址</param>
        /// <param name="file">要保存的文件名路径(含文件夹)</param>
        public static void DownloadFile2(string url, string file)
        {
            HttpWebResponse response = null;
            // The request uses the caller's default credentials and an added Translate header. The
            // body goes through a temporary file before the file's last-write time is set.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Headers.Add("Translate: f");
            request.UseDefaultCredentials = true;
            Stream stream = null;

            try
            {
                response = (HttpWebResponse)request.GetResponse();
                stream = response.GetResponseStream();
                CopyStreamToDisk2(stream, file);
                // The last-write time comes from the raw Last-Modified header when it parses.
                // Otherwise it comes from HttpWebResponse.LastModified when that is neither
                // MinValue nor MaxValue, and last from the local clock.
                string modifyTime = response.GetResponseHeader("Last-Modified");
                DateTime lastTime;
                if (DataConvert.IsNullOrWhiteSpace(modifyTime) || !DateTime.TryParse(modifyTime, out lastTime))
                {
                    if (response.LastModified != DateTime.MinValue && response.LastModified != DateTime.MaxValue)
                    {
                        lastTime = response.LastModified;
                    }
                    else
                    {
                        lastTime = DateTime.Now;
                    }
                }
                File.SetLastWriteTime(file, lastTime);
            }
            catch (Exception ee)
            {
                // Every failure, including one when setting the time after the file was already
                // written, is reported as the same download failure; the stream and response are
                // still closed in finally.
                throw new SoftException(ee,"文件下载失败!");
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }

                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// 将流保存到磁盘上
        /// </summary>
        /// <param name="responseStream">Web响应流</param>
        /// <param name="file">文件名路径(含文件夹)</param>
        private static void CopyStreamToDisk2(Stream responseStream, string file)
        {
            // Copies in 4 KB chunks into a file in the temp folder. The target is deleted and
            // replaced only after the whole stream was read, so a download that breaks off leaves
            // an existing target untouched.
            Byte[] buffer = new Byte[4096];
            int bytesCopied;
            Random rd = new Random();
            // The temp name is the target's file name plus a random number from 0 to 9999 and
            // ".tmp", e.g. "D:\pkg\app.zip" with 42 gives "app.zip42.tmp" in the temp folder; a
            // path without a backslash keeps its whole text as the name.
            string fileTemp = Environment.GetEnvironmentVariable("temp") + "\\";
            fileTemp += file.Remove(0, file.LastIndexOf("\\") + 1);
            fileTemp += rd.Next(10000).ToString() + ".tmp";
            FileStream fileStream = File.Open(fileTemp, FileMode.Create, FileAccess.ReadWrite);

            // The temp file is closed even when the response breaks off.
            try
            {
                bytesCopied = responseStream.Read(buffer, 0, buffer.Length);
                while (bytesCopied > 0)
                {
                    fileStream.Write(buffer, 0, bytesCopied);
                    bytesCopied = responseStream.Read(buffer, 0, buffer.Length);
                }
            }
            finally
            {
                fileStream.Close();
            }

            // File.Move fails when the target exists, so the old file is removed first;
            // HardDeleteFile clears attributes, so even a read-only target gets replaced.
            if (File.Exists(file)) HardDeleteFile(file);
            File.Move(fileTemp, file);
        }
		#endregion
	}
}
