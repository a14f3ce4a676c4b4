/*
 * Static helpers for file work: sorting FileInfo and DirectoryInfo arrays by name or timestamp,
 * renaming, preallocating a file of a given length, MD5 hashing, block reads and writes, and size
 * formatting. The block methods share one layout rule: block i starts at byte offset bufferSize *
 * i, so GetBlockCount, both ReadBlock overloads and WriteBlockToFile line up only when given the
 * same bufferSize. WriteBlockToFile writes nothing unless the target file already exists, so a
 * chunked write must create the file first, for example with CreateFixedSizeFile. Several methods
 * catch exceptions and report failure as false or null, while GetMD5Hash lets them reach the
 * caller.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 文件相关处理
    /// 
    /// 创建日期：2013年11月17日 16:13:24
    /// </summary>
    public class FileHelper
    {

        /// <summary>
        /// 根据文件名排序
        /// </summary>
        /// <param name="arrFi">待排序的FileInfo数组</param>
        /// <param name="reverse">是否倒序</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SortAsFileName(ref FileInfo[] arrFi,bool reverse=false)
        {
            // The array is sorted in place and the ref parameter is never reassigned. Swapping x
            // and y in the comparison gives descending order. String.CompareTo is
            // culture-sensitive, so the order follows the current culture rather than ordinal code
            // points. Array.Sort is not stable, so entries with equal names may change their
            // relative order. A null array makes Array.Sort throw.
            if (reverse==true)
            {
                Array.Sort(arrFi, (x, y) => y.Name.CompareTo(x.Name));
            }
            else
            {
                Array.Sort(arrFi, (x, y) => x.Name.CompareTo(y.Name));
            }
        }

        /// <summary>
        /// 根据文件创建时间排序
        /// </summary>
        /// <param name="arrFi">待排序的FileInfo数组</param>
        /// <param name="reverse">是否倒序</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SortAsFileCreationTime(ref FileInfo[] arrFi, bool reverse = false)
        {
            // DateTime comparison orders by the local-time CreationTime value, earliest first
            // unless reverse is true. Files with identical timestamps keep no guaranteed relative
            // order.
            if (reverse == true)
            {
                Array.Sort(arrFi, (x, y) => y.CreationTime.CompareTo(x.CreationTime));
            }
            else
            {
                Array.Sort(arrFi, (x, y) => x.CreationTime.CompareTo(y.CreationTime));
            }
        }

        /// <summary>
        /// 根据文件最后修改时间排序
        /// </summary>
        /// <param name="arrFi">待排序的FileInfo数组</param>
        /// <param name="reverse">是否倒序</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SortAsFileLastWriteTime(ref FileInfo[] arrFi, bool reverse = false)
        {
            // Same pattern as the creation-time sort, keyed on LastWriteTime, so the most recently
            // modified file comes last unless reverse is true.
            if (reverse == true)
            {
                Array.Sort(arrFi, (x, y) => y.LastWriteTime.CompareTo(x.LastWriteTime));
            }
            else
            {
                Array.Sort(arrFi, (x, y) => x.LastWriteTime.CompareTo(y.LastWriteTime));
            }
        }

        /// <summary>
        /// 根据文件夹名排序
        /// </summary>
        /// <param name="dirs">待排序的DirectoryInfo数组</param>
        /// <param name="reverse">是否倒序</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
       public static void SortAsFolderName(ref DirectoryInfo[] dirs, bool reverse=false)
        {
            // Same comparison rules as SortAsFileName, applied to DirectoryInfo entries.
            if (reverse == true)
            {
                Array.Sort(dirs, (x, y) => y.Name.CompareTo(x.Name));
            }
            else
            {
                Array.Sort(dirs, (x, y) => x.Name.CompareTo(y.Name));
            }
        }

        /// <summary>
        /// 根据文件夹创建时间排序
        /// </summary>
        /// <param name="dirs">待排序的DirectoryInfo数组</param>
        /// <param name="reverse">是否倒序</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SortAsFolderCreationTime(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            if (reverse == true)
            {
                Array.Sort(dirs, (x, y) => y.CreationTime.CompareTo(x.CreationTime));
            }
            else
            {
                Array.Sort(dirs, (x, y) => x.CreationTime.CompareTo(y.CreationTime));
            }
        }

        /// <summary>
        /// 根据文件夹最后修改时间排序
        /// </summary>
        /// <param name="dirs">待排序的DirectoryInfo数组</param>
        /// <param name="reverse">是否倒序</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SortAsFolderLastWriteTime(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            if (reverse == true)
            {
                Array.Sort(dirs, (x, y) => y.LastWriteTime.CompareTo(x.LastWriteTime));
            }
            else
            {
                Array.Sort(dirs, (x, y) => x.LastWriteTime.CompareTo(y.LastWriteTime));
            }
        }

       

        /// <summary>
        /// 文件重命名
        /// </summary>
        /// <param name="n"></param>
        /// <param name="o"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FileRename(string o, string n)
        {
            // Note the order: o is the existing path and n is the new one. The result is true only
            // when o exists as a file and MoveTo completes. It is false when o is missing or is a
            // directory, since File.Exists is false for directories. It is also false when MoveTo
            // throws, for example because n already exists.
            bool ok = false;
            try
            {
                if (File.Exists(o))
                {
                    FileInfo FI = new FileInfo(o);
                    FI.MoveTo(n);
                    ok = true;
                }
            }
            catch
            {
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// 创建指定大小的文件
        /// </summary>
        /// <param name="fileName">文件地址</param>
        /// <param name="fileSize">文件大小</param>
        /// <returns>创建结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateFixedSizeFile(string fileName, long fileSize)
        {
            bool results = false;
            FileStream fs = null;
            // 文件大小等于0则返回
            if (fileSize == 0)
                return false;

            // FileMode.Create truncates an existing file, so prior contents are lost even if
            // SetLength then fails. A negative fileSize makes SetLength throw; the catch turns
            // that into false, but the emptied file remains.
            try
            {
                fs = new FileStream(fileName, FileMode.Create);
                fs.SetLength(fileSize);
                results = true;
            }
            catch
            {

            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

            return results;
        }

        /// <summary>
        /// 获取文件MD5码
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMD5Hash(string pathName)
        {
            // There is no catch here, so a missing or locked file throws to the caller.
            // FileShare.ReadWrite lets the hash be taken while other handles have the file open
            // for writing.
            string result;
            string hash;
            MD5CryptoServiceProvider getMD5;
            FileStream fs = null;
            try
            {
                getMD5 = new MD5CryptoServiceProvider();
                fs = new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                byte[] hashByte = getMD5.ComputeHash(fs);
                // BitConverter yields uppercase pairs joined by dashes, such as "D4-1D-…".
                // Removing the dashes leaves 32 uppercase hex characters for the 16-byte digest.
                hash = BitConverter.ToString(hashByte);
                hash = hash.Replace("-", "");
                result = hash;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return result;
        }

        /// <summary>
        /// 返回文件的大小
        /// </summary>
        /// <param name="file">文件地址</param>
        /// <returns>文件长度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetFileSize(string file)
        {
            long result;
            // A missing file and an empty file both yield 0, so the result alone cannot tell them
            // apart.
            if (File.Exists(file))
            {
                FileInfo fops = new FileInfo(file);
                result = fops.Length;
            }
            else
            {
                result = 0L;
            }
            return result;
        }

        /// <summary>
        /// 返回文件分块数
        /// </summary>
        /// <param name="file">文件地址</param>
        /// <param name="bufferSize">每块的大小</param>
        /// <returns>文件块数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetBlockCount(string file, int bufferSize)
        {
            int result = 0;
            if (File.Exists(file))
            {
                FileInfo fops = new FileInfo(file);
                // The length is divided as a double and rounded up, so a partial last block still
                // counts. Example: 10000 bytes with bufferSize 4096 gives 2.44, which becomes 3
                // blocks. An empty file gives 0.
                result = (int)Math.Ceiling((double)(fops.Length / (double)bufferSize));
            }
            return result;
        }

        /// <summary>
        /// 读文件块
        /// </summary>
        /// <param name="file">文件地址</param>
        /// <param name="bufferSize">每块大小</param>
        /// <param name="index">文件块下标</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ReadBlock(string file, int bufferSize, int index)
        {
            byte[] results = null;
            FileStream fops = null;
            try
            {
                results = new byte[bufferSize];
                fops = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // On a freshly opened stream, seeking from Current is the same as seeking from the
                // start. The long cast keeps the offset from overflowing int, for example 4096 *
                // 600000.
                fops.Seek((long)bufferSize * index, SeekOrigin.Current);
                // Read returns fewer bytes at the end of the file, and Resize trims the array to
                // that count. Example: 10000 bytes, bufferSize 4096, index 2 gives 1808 bytes. An
                // index past the end gives an empty array, while any exception gives null.
                int len = fops.Read(results, 0, bufferSize);
                Array.Resize(ref results, len);
            }
            catch
            {
                results = null;
            }
            finally
            {
                if (fops != null)
                    fops.Close();
            }
            return results;
        }

        /// <summary>
        /// 读文件块
        /// </summary>
        /// <param name="file">文件地址</param>
        /// <param name="bufferSize">每块大小</param>
        /// <param name="index">文件块下标</param>
        /// <returns>文件块字节组</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ReadBlock(string file, long fileSize, int bufferSize, int totalBuffer, int index)
        {
            byte[] results = null;
            FileStream fops = null;
            try
            {
                // This overload sizes the block from caller-supplied fileSize and totalBuffer,
                // such as values from GetFileSize and GetBlockCount, instead of trimming after the
                // read. Its result is only right when these values match the file on disk.
                long pos = (long)bufferSize * index;
                // 如果文件大小小于块大小
                // 那么文件大小就是块大小
                if (fileSize <= bufferSize)
                {
                    bufferSize = (int)fileSize;
                }
                // 如果总的块数量减去1等于块的索引
                // 那么块大小即等于文件大小减去块大小乘以块的索引
                else if ((totalBuffer - 1) == index)
                {
                    // Example: fileSize 10000, bufferSize 4096, totalBuffer 3, index 2 gives pos
                    // 8192, so the block is 1808 bytes.
                    bufferSize = (int)(fileSize - pos);
                }
                results = new byte[bufferSize];
                fops = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                fops.Seek(pos, SeekOrigin.Current);
                // The count returned by Read is ignored. The array length comes from the computed
                // size, not from the bytes actually read.
                fops.Read(results, 0, bufferSize);
            }
            catch
            {
                results = null;
            }
            finally
            {
                if (fops != null)
                    fops.Close();
            }
            return results;
        }

        /// <summary>
        /// 根据块大小将数据块写到文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="bufferSize"></param>
        /// <param name="index"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool WriteBlockToFile(string file, int bufferSize, int index, byte[] buffer)
        {
            bool results = false;
            FileStream fops = null;
            try
            {
                // If the file is missing, the method returns false without creating it.
                if (File.Exists(file))
                {
                    fops = new FileStream(file, FileMode.Open,
                        FileAccess.ReadWrite, FileShare.ReadWrite);
                    // The offset uses bufferSize, not buffer.Length, so a shorter final buffer
                    // still lands at the right block start. Writing beyond the current end extends
                    // the file.
                    fops.Seek((long)bufferSize * index, SeekOrigin.Current);
                    // The whole buffer is written. A null buffer throws here, and the catch turns
                    // that into false.
                    fops.Write(buffer, 0, buffer.Length);
                    results = true;
                }
            }
            catch
            {
            }
            finally
            {
                if (fops != null)
                    fops.Close();
            }
            return results;
        }

        /// <summary>
        /// 转换文件单位
        /// </summary>
        /// <param name="Size"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CountSize(long Size)
        {
            string strSize;
            long factSize = 0;
            factSize = Size;
            // The thresholds are 1024, 1024² and 1024³. Examples: 512 gives "512.00 Byte", 1536
            // gives "1.50 K", and 3221225472 gives "3.00 G". Negative sizes fall into the Byte
            // branch, and anything at or above 1024³ stays in G. "F2" uses the current culture's
            // decimal separator.
            if (factSize < 1024.00)
                strSize = factSize.ToString("F2") + " Byte";
            else if (factSize >= 1024.00 && factSize < 1048576)
                strSize = (factSize / 1024.00).ToString("F2") + " K";
            else if (factSize >= 1048576 && factSize < 1073741824)
                strSize = (factSize / 1024.00 / 1024.00).ToString("F2") + " M";
            else
                strSize = (factSize / 1024.00 / 1024.00 / 1024.00).ToString("F2") + " G";
            return strSize;
        }
    }
}
