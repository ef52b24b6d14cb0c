using System;
using LORDELIX.Reflection;

namespace LORDELIX.Licence
{
    /// <summary>
    /// 表示许可证文件缓存的抽象类。
    /// 此类是为了支持各种不同介质的缓存使用而抽象的。
    /// </summary>
    [CodeHistory("2010-3-31", "王伟")]
    public abstract class LicenceBuffer
    {
        /// <summary>
        /// 表示许可证文件缓存的抽象类。
        /// </summary>
        public LicenceBuffer()
        {
            // Instances reset the static cached buffer to null, so constructing any subclass makes
            // the next CreateBuffer look the buffer up again.
            licenceBuffer = null;
        }

        /// <summary>
        /// 写之前必须使用DataConvert.GetEncryptString对str进行特殊的转换后的字符串。
        /// </summary>
        /// <param name="str">写之前必须使用DataConvert.GetEncryptString对str进行特殊的转换后的字符串。</param>
        protected abstract void Write(string str);

        /// <summary>
        /// 读之后必须使用DataConvert.GetDecryptString对返回的字符串进行特殊的转换后的字符串。
        /// </summary>
        /// <returns>读之后必须使用DataConvert.GetDecryptString对返回的字符串进行特殊的转换后的字符串。</returns>
        protected abstract string Read();

        /// <summary>
        /// 从许可证缓存读取运行许可证。
        /// </summary>
        /// <returns>运行许可证。</returns>
        public RunLicence GetRunLicence()
        {
            string r = Read();
            // The first 14 characters are treated as the write-time stamp, and anything after them
            // is the licence. A read of 14 characters or fewer means no licence.
            if (r.Length <= 14)
            {
                return null;
            }

            try
            {
                RunLicence lic = new RunLicence();
                // A licence that fails to parse is reported as null instead of throwing.
                lic.SetEncryptString(r.Substring(14));
                return lic;
            }
            catch { return null; }
        }

        /// <summary>
        /// 将运行许可证写入许可证缓存。
        /// </summary>
        /// <param name="lic">运行许可证。</param>
        public void Write(RunLicence lic)
        {
            // The 14-digit stamp is encrypted before the licence text is appended. The
            // 14-character split used on read assumes the encrypted stamp is still 14 characters.
            string ds = DateTime.Now.ToString("yyyyMMddHHmmss");
            ds = DataConvert.GetEncryptString(ds);
            // A null licence writes only the stamp, which GetRunLicence then reads back as no
            // licence.
            if (lic != null)
            {
                ds += lic.GetEncryptString();
            }
            Write(ds);
        }

        /// <summary>
        /// 获取许可证缓存最后被写的时间。
        /// </summary>
        /// <returns>最后被写的时间。</returns>
        public DateTime GetLastWriteTime()
        {
            string r = Read();
            if (r.Length <= 14)
            {
                return OSMethod.EmptyDateTime;
            }
            // The first 14 characters are the encrypted stamp; they are decrypted before the
            // date is read. This requires a licence to be present, because a stamp-only record
            // returns the empty time.
            return DataConvert.ToDateTime(DataConvert.GetDecryptString(r.Substring(0, 14)), 14);
        }

        private static LicenceBuffer licenceBuffer = null;

        /// <summary>
        /// 创建一个许可证缓存。
        /// </summary>
        /// <param name="dllPath">许可证缓存类型的DLL所在的路径。可以是文件全路径，也可以是文件的目录。
        /// 如果dllPath表示文件全路径，则查找该文件所在的目录下所有继承LicenceBuffer的类，并返回第一个名称的LicenceBuffer对象，如果Providers目录找不到，则找上一层的目录......
        /// 如果dllPath表示目录，则查找该目录下所有继承LicenceBuffer的类，并返回第一个名称的LicenceBuffer对象，如果 Providers目录下找不到或没有，则找上一层的目录......</param>
        /// <returns>许可证缓存对象。</returns>
        public static LicenceBuffer CreateBuffer(string dllPath)
        {
            // Built once and cached for the process. Later calls ignore dllPath, and the
            // check-then-set is not locked.
            if (licenceBuffer == null)
            {
                licenceBuffer = DllClassCreator.FindAndCreateObj<LicenceBuffer>(dllPath);
            }
            return licenceBuffer;
        }
    }
}
