/*
 * Wraps SharpZipLib to move data between files, streams, byte arrays and strings in two formats:
 * Zip archives written with ZipOutputStream and read with ZipInputStream, and raw BZip2 streams
 * with no entry structure. The file-level Zip methods derive entry names from paths and copy each
 * file in chunks. Both extraction routines resolve every entry name against the target folder and
 * skip any entry that would land outside it. Many of the stream and BZip2 methods do their byte
 * copying through Copy, which can rewind the source first. The string helpers chain UTF-16
 * encoding, BZip2 and Base64 in a fixed order, so DeCompress only reverses output made by
 * Compress(string).
 */
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.BZip2;
using System;
using System.Linq;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Checksum;
using System.Windows.Forms;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// Holds only static methods and declares no fields, so each call works solely on the paths,
    /// streams and arrays passed to it.
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 压缩文件列表
        /// </summary>
        /// <param name="zipfile">压缩后生成的zip文件</param>
        /// <param name="tozipfiles">将要压缩的文件</param>
        public static bool ZipFile(string zipfile, string[] tozipfiles, string dir)
        {
            // Writes every listed file into one new archive at level 9 and returns true once the
            // archive is finished; any failure leaves as an exception, so false is never returned.
            try
            {

                // Trailing separators are trimmed so the prefix removed from each file name below
                // is dir plus exactly one separator; a null dir throws here.
                dir = dir.TrimEnd(new char[] { '\\', '/' });

                bool b = false;
                // File.Create overwrites any existing archive at zipfile, and the using block
                // disposes the output stream even when reading a source file throws.
                using (ZipOutputStream zos = new ZipOutputStream(File.Create(zipfile)))
                {
                    zos.SetLevel(9);
                    // A null or empty list still produces a valid archive that simply has no
                    // entries.
                    if (tozipfiles != null && tozipfiles.Length > 0)
                    {
                        foreach (string fileName in tozipfiles)
                        {
                            FileInfo fi = new FileInfo(fileName);
                            byte[] buffer = new byte[4096];
                            // Entry names are paths relative to dir: with "C:\data\" trimmed to
                            // "C:\data", the file "C:\data\sub\a.txt" is stored as "sub\a.txt",
                            // while a file outside dir keeps its full path as its name.
                            ZipEntry entry = new ZipEntry(fileName.Replace(dir + "\\", "").Replace(dir + "/", ""));
                            // The entry keeps the source file's modification time, which UnZipFile
                            // writes back onto the extracted file.
                            entry.DateTime = fi.LastWriteTime;
                            zos.PutNextEntry(entry);
                            using (FileStream fs = File.OpenRead(fileName))
                            {
                                int sourceBytes;
                                // Copies 4096-byte chunks until Read returns 0; that last pass
                                // writes zero bytes, which adds nothing to the entry.
                                do
                                {
                                    sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                    b = sourceBytes > 0;
                                    {
                                        zos.Write(buffer, 0, sourceBytes);
                                    }
                                } while (b);
                            }

                        }
                    }
                    // Finish completes the last entry and writes the archive's central directory,
                    // which readers need in order to list the entries.
                    zos.Finish();
                    zos.Close();
                }

                b = true;

                return b;
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
        }
        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="zipfile">压缩文件的Zip文件</param>
        /// <param name="unzipto">解压缩文件到的目录</param>
        public static bool UnZipFile(string zipfile, string unzipto)
        {
            // Extracts every entry of zipfile under unzipto, recreating folders and each file's
            // stored modification time, and returns true after all entries are read; errors
            // surface as exceptions.
            try
            {
                bool bResult = false;
                // The archive stream is opened before the inner try and closed in its finally, so
                // it is released on success and on failure.
                ZipInputStream zipin = new ZipInputStream(File.OpenRead(zipfile));
                try
                {
                    ZipEntry entry;
                    string target = "";
                    while ((entry = zipin.GetNextEntry()) != null)
                    {
                        string directoryPath = unzipto;
                        // The target folder is created when the first entry is read, so an archive
                        // with no entries does not create it.
                        if (!Directory.Exists(unzipto))
                        {
                            Directory.CreateDirectory(unzipto);
                        }
                        string fileName = entry.Name;
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // Path.Combine returns a rooted entry name unchanged, and names
                            // containing ".." can resolve upward, so the full path is checked
                            // against unzipto and such entries are skipped.
                            target = Path.Combine(directoryPath, fileName);
                            if (!IsInsideDirectory(directoryPath, target))
                            {
                                continue;
                            }
                            FileInfo fi = new FileInfo(target);
                            // Creating the parent folder before the IsDirectory test is what
                            // recreates directory entries: for "sub/" the target "unzipto\sub/"
                            // has DirectoryName "unzipto\sub", so that folder exists even if it
                            // holds no files.
                            if (!Directory.Exists(fi.DirectoryName))
                            {
                                Directory.CreateDirectory(fi.DirectoryName);
                            }
                            if (entry.IsDirectory) continue;
                            // Any attribute set other than exactly Normal, such as ReadOnly, is
                            // reset so File.Create can replace an existing file.
                            if (File.Exists(target) && ((File.GetAttributes(target)) != FileAttributes.Normal)) File.SetAttributes(target, FileAttributes.Normal);
                            FileStream streamWriter = File.Create(target);
                            int size = 2048;
                            byte[] data = new byte[2048];
                            // Reading from zipin yields only the current entry's decompressed
                            // bytes and returns 0 at the entry's end, which ends the loop.
                            while (true)
                            {
                                size = zipin.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            streamWriter.Close();
                            // Set after the writer is closed, since writing or closing the file
                            // would otherwise update its time again.
                            File.SetLastWriteTime(target, entry.DateTime);
                        }
                    }
                    bResult = true;
                }
                catch (System.Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    zipin.Close();
                }
                return bResult;
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="fileToZip">压缩的文件</param>
        /// <param name="zipedFile">压缩后的文件名称</param>
        /// <param name="compressionLevel">压缩率，压缩率（1～9），值越大压缩比率越大，压缩速度越慢</param>
        /// <param name="blockSize">每次读写大小</param>
        public static void ZipFile(string fileToZip, string zipedFile, int compressionLevel, int blockSize)
        {
            //如果文件没有找到，则报错
            if (!File.Exists(fileToZip))
            {
                // Checked before anything is created, so a missing source never leaves an empty
                // archive behind.
                throw new FileNotFoundException("The specified file " + fileToZip + " could not be found. Zipping aborderd");
            }
            // The nested using blocks dispose the source, the zip stream and the archive file in
            // reverse order even when the copy throws.
            using (FileStream zipFile = File.Create(zipedFile))
            {
                using (ZipOutputStream zipStream = new ZipOutputStream(zipFile))
                {
                    using (FileStream streamToZip = new FileStream(fileToZip, FileMode.Open, FileAccess.Read))
                    {
                        // The name is the text after the last backslash, so "C:\in\a.txt" becomes
                        // "a.txt"; a path with only forward slashes keeps its whole text, because
                        // LastIndexOf returns -1 and Substring starts at 0.
                        string fileName = fileToZip.Substring(fileToZip.LastIndexOf("\\") + 1);
                        //设定文件信息
                        ZipEntry zipEntry = new ZipEntry(fileName);
                        zipStream.PutNextEntry(zipEntry);
                        //设定压缩级别
                        zipStream.SetLevel(compressionLevel);
                        // blockSize sets the chunk size per read; 0 gives an empty buffer, Read
                        // returns 0 at once and the entry stays empty, while a negative value
                        // throws when the array is allocated.
                        byte[] buffer = new byte[blockSize];
                        int sizeRead = 0;
                        try
                        {
                            do
                            {
                                sizeRead = streamToZip.Read(buffer, 0, buffer.Length);
                                zipStream.Write(buffer, 0, sizeRead);
                            }
                            while (sizeRead > 0);
                        }
                        catch (System.Exception exp)
                        {
                            throw exp;
                        }

                        streamToZip.Close();
                    }
                    // Finish completes the entry and writes the archive directory before the zip
                    // stream and file are closed.
                    zipStream.Finish();
                    zipStream.Close();
                }
                zipFile.Close();
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="fileToZip">压缩的文件名</param>
        /// <param name="zipedFile">压缩后的文件名</param>
        public static void ZipFile(string fileToZip, string zipedFile)
        {
            //如果文件没有找到，则报错
            if (!System.IO.File.Exists(fileToZip))
            {
                // Same existence check as the overload above, done before the archive file is
                // created.
                throw new System.IO.FileNotFoundException("指定要压缩的文件: " + fileToZip + " 不存在!");
            }

            using (FileStream fs = System.IO.File.OpenRead(fileToZip))
            {
                // The whole source is held in one buffer sized to its length, so memory use grows
                // with the file.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                // The source is closed before the archive is created, so zipedFile may name the
                // same path as fileToZip and File.Create then replaces it.
                fs.Close();

                using (FileStream targetFile = System.IO.File.Create(zipedFile))
                {
                    using (ZipOutputStream zipStream = new ZipOutputStream(targetFile))
                    {
                        // Same backslash-based naming as the overload above; level 5 is a fixed
                        // middle setting between speed and size.
                        string fileName = fileToZip.Substring(fileToZip.LastIndexOf("\\") + 1);
                        ZipEntry zipEntry = new ZipEntry(fileName);
                        zipStream.PutNextEntry(zipEntry);
                        zipStream.SetLevel(5);

                        zipStream.Write(buffer, 0, buffer.Length);
                        zipStream.Finish();
                        zipStream.Close();
                    }
                }
            }
        }
        ///<summary>
        ///压缩流
        ///</summary>
        ///<param name="inStream">要压缩的数据流</param>
        ///<param name="outStream">压缩后输出的数据流</param>
        ///<param name="closeInStream">True if closing zipped file when finishes</param>
        ///<param name="level">压缩级别（0～9，0 means "no compression"）</param>
        public static void ZipStream(Stream inStream, Stream outStream, bool closeInStream, int level)
        {
            // Stores inStream as a single Zip entry named "zip" at the given level; Copy rewinds
            // inStream first, so a source not already at position 0 must support seeking.
            if (inStream == null || outStream == null)
                throw new Exception("错误的参数");
            try
            {
                using (ZipOutputStream ZipFile = new ZipOutputStream(outStream))
                {
                    ZipEntry zipEntry = new ZipEntry("zip");
                    ZipFile.PutNextEntry(zipEntry);
                    ZipFile.SetLevel(level);
                    Copy(inStream, ZipFile, true);
                    ZipFile.Finish();
                    ZipFile.Close();
                }
            }
            finally
            {
                // Runs in finally, so with closeInStream true the source is closed even when
                // compression fails.
                if (closeInStream == true)
                    inStream.Close();
            }
        }
        /// <summary>
        /// 压缩整个文件夹
        /// </summary>
        /// <param name="strDirectory">要压缩的文件目录</param>
        /// <param name="zipedFile">压缩完成的目标文件</param>
        public static void ZipFileDirectory(string strDirectory, string zipedFile)
        {
            // Naming starts from an empty prefix, and ZipSetp1 extends it by one folder name for
            // each level it descends.
            using (FileStream ZipFile = System.IO.File.Create(zipedFile))
            {
                using (ZipOutputStream s = new ZipOutputStream(ZipFile))
                {
                    ZipSetp1(strDirectory, s, "");
                }
            }
        }
        /// <summary>
        /// 压缩文件目录
        /// </summary>
        private static void ZipSetp1(string folderToZip, ZipOutputStream zipOutputStream, string parentFolderName)
        {
            // Ensures a trailing separator; an empty folderToZip throws IndexOutOfRangeException
            // here because index -1 is read.
            if (folderToZip[folderToZip.Length - 1] != Path.DirectorySeparatorChar)
                folderToZip += Path.DirectorySeparatorChar.ToString();
            // One Crc32 instance serves every file at this level and is reset before each use.
            Crc32 crc32 = new Crc32();
            string[] filenames = Directory.GetFileSystemEntries(folderToZip);
            foreach (string file in filenames)
            {
                // Subfolders recurse with the prefix extended by their name, so "C:\d\s\x.txt" is
                // stored as "s\x.txt"; a folder containing no files produces no entry.
                if (Directory.Exists(file))
                {
                    string parentFolderName1 = parentFolderName;
                    parentFolderName1 += file.Substring(file.LastIndexOf("\\") + 1);
                    parentFolderName1 += "\\";
                    ZipSetp1(file, zipOutputStream, parentFolderName1);
                }
                else
                {
                    using (FileStream fileStream = File.OpenRead(file))
                    {
                        // Each file is read whole so its size and CRC can be set on the entry
                        // before PutNextEntry writes the entry header.
                        byte[] buffer = new byte[fileStream.Length];
                        fileStream.Read(buffer, 0, buffer.Length);
                        string entryName = parentFolderName + file.Substring(file.LastIndexOf("\\") + 1);
                        ZipEntry entry = new ZipEntry(entryName);
                        // Entries are stamped with the current time, not the file's own
                        // modification time.
                        entry.DateTime = DateTime.Now;
                        entry.Size = fileStream.Length;
                        fileStream.Close();
                        crc32.Reset();
                        crc32.Update(buffer);
                        entry.Crc = crc32.Value;
                        zipOutputStream.PutNextEntry(entry);
                        zipOutputStream.Write(buffer, 0, buffer.Length);
                    }
                }
            }
        }
        #region 解压缩文件
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipedFile">被解压的文件</param>
        /// <param name="strDirectory">解压文件存放目录</param>
        public static void UnZip(string zipedFile, string strDirectory, string password, bool overWrite)
        {
            // An empty target means the process's current directory; a trailing "/" is then
            // appended so target paths can be built by plain concatenation.
            bool a = strDirectory == "";
            if (a)
                strDirectory = Directory.GetCurrentDirectory();
            if (!strDirectory.EndsWith("/"))
                strDirectory += "/";
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile)))
            {
                // Set once before the first GetNextEntry, so the same password applies to every
                // entry.
                s.Password = password;
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string directoryName = "";
                    string fileName = "";
                    string fileFullName = theEntry.Name;
                    if (fileFullName != "")
                        directoryName = Path.GetDirectoryName(fileFullName) + "/";
                    fileName = Path.GetFileName(fileFullName);
                    // Entries whose combined path resolves outside strDirectory are skipped before
                    // any folder is created.
                    if (!IsInsideDirectory(strDirectory, strDirectory + directoryName + fileName))
                        continue;
                    // CreateDirectory does nothing if the folder exists; directory entries have an
                    // empty file name and end after this step.
                    Directory.CreateDirectory(strDirectory + directoryName);
                    if (fileName != "")
                    {
                        // Existing files are left as they are unless overWrite is true, and in
                        // that case the entry's data is not read here.
                        if (!File.Exists(strDirectory + directoryName + fileName) || overWrite == true)
                        {
                            using (FileStream streamWriter = File.Create(strDirectory + directoryName + fileName))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                        streamWriter.Write(data, 0, size);
                                    else
                                        break;
                                }
                            }
                        }
                    }
                }
                s.Close();
            }
        }
        /// <summary>
        /// Both paths are made absolute first, so ".." segments are resolved before they are
        /// compared.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string targetPath)
        {
            // The base gets exactly one trailing separator, so a sibling such as "C:\out2\x" does
            // not count as inside "C:\out".
            string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullTarget = Path.GetFullPath(targetPath);
            // The first test accepts anything below the base; the second accepts the base folder
            // itself written without a separator. Both ignore case.
            return fullTarget.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
                || string.Equals(fullTarget + Path.DirectorySeparatorChar, basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 解压功能(解压压缩数据流到输出流)
        /// </summary>
        /// <param name="inStream"> 解压文件数据流</param>
        /// <param name="outStream">解压后的文件数据流</param>
        public static void UnZip(Stream inStream, Stream outStream)
        {
            // Only the first entry is copied to outStream; later entries are ignored, and an
            // archive with no entries writes nothing.
            if (inStream == null || outStream == null)
                throw new Exception("错误的参数");
            try
            {
                using (ZipInputStream SourceZip = new ZipInputStream(inStream))
                {
                    if (SourceZip.GetNextEntry() != null)
                    {
                        // Disposing SourceZip then also closes inStream once the copy ends.
                        SourceZip.IsStreamOwner = true;
                        // setPostion is false, so Copy never reads or sets Position on the
                        // decompressing stream.
                        Copy(SourceZip, outStream, false);
                    }
                }
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
        }
        #endregion
        #region 压缩与解压缩字节流

        /// <summary>
        /// 压缩字节流
        /// </summary>
        /// <param name="uncompressedByte">源字节流</param>
        /// <returns>返回压缩后的字节流</returns>
        public static byte[] CompressBytes(byte[] uncompressedByte)
        {
            // Produces a raw BZip2 stream with no Zip entries, which DeCompressBytes turns back
            // into the original bytes.
            MemoryStream zippedInfoStream = null;
            Byte[] compressedByte;
            Stream zipOutStream = null;

            try
            {
                zippedInfoStream = new MemoryStream();

                zipOutStream = new BZip2OutputStream(zippedInfoStream);
                // A null array throws here when its Length is read.
                zipOutStream.Write(uncompressedByte, 0, uncompressedByte.Length);
            }
            finally
            {
                // Disposing the BZip2 stream writes its final block, so ToArray has to come after
                // it; MemoryStream.ToArray still works after the stream is closed.
                if (zipOutStream != null)
                    zipOutStream.Dispose();
            }

            compressedByte = zippedInfoStream.ToArray();

            return compressedByte;
        }

        #endregion

        #region 压缩内存流
        /// <summary>
        /// 把源数据流复制到目标数据流
        /// </summary>
        /// <param name="source">源数据流</param>
        /// <param name="destination">目标数据流</param>
        /// <param name="setPostion">复制前是否把源数据流的位置设为开头</param>
        public static void Copy(Stream source, Stream destination, bool setPostion)
        {
            // Copies 4096-byte chunks until Read returns 0, then flushes destination; neither
            // stream is closed here.
            if (source == null)
                throw new ArgumentNullException("source");
            if (destination == null)
                throw new ArgumentNullException("destination");
            // Position is touched only when setPostion is true, so sources that cannot seek, such
            // as decompressing streams, must be passed with false.
            if (setPostion == true && source.Position != 0)
            {
                source.Position = 0;
            }
            byte[] numArray = new byte[4096];
            bool flag;
            do
            {
                int count = source.Read(numArray, 0, numArray.Length);
                if (count > 0)
                    destination.Write(numArray, 0, count);
                flag = count > 0;
            }
            while (flag);
            destination.Flush();
        }
        public static void Decompress(Stream inStream, Stream outStream, bool closeInStream)
        {
            if (inStream == null || outStream == null)
                throw new Exception("错误的参数");
            try
            {
                // IsStreamOwner follows closeInStream, so disposing the BZip2 reader closes
                // inStream only when the caller asks for it; outStream stays open.
                using (BZip2InputStream bzipStream = new BZip2InputStream(inStream))
                {
                    bzipStream.IsStreamOwner = closeInStream;
                    if (bzipStream != null) Copy(bzipStream, outStream, false);
                }
            }
            finally
            {
            }
        }
        public static void Decompress(Stream inStream, Stream outStream)
        {
            if (inStream == null || outStream == null)
                throw new Exception("错误的参数");
            try
            {
                using (BZip2InputStream bzipStream = new BZip2InputStream(inStream))
                {
                    // This overload always makes the reader the owner, so inStream is closed when
                    // the reader is disposed.
                    bzipStream.IsStreamOwner = true;
                    if (bzipStream != null) Copy(bzipStream, outStream, false);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
        #endregion
        #region 解压文件到内存
        /// <summary>
        /// 解压文件到内存
        /// </summary>
        /// <param name="inFile">要解压的文件名</param>
        /// <param name="outStream">解压后的结果流</param>
        public static void Decompress(string inFile, Stream outStream)
        {
            // A missing file raises a general Exception rather than FileNotFoundException.
            bool a = !File.Exists(inFile);
            if (a)
            {
                throw new Exception("错误的参数");
            }
            FileStream inStream = null;
            try
            {
                inStream = new FileStream(inFile, FileMode.Open, FileAccess.Read);

                using (BZip2InputStream bzipStream = new BZip2InputStream(inStream))
                {
                    // The FileStream is handed to the BZip2 reader, which closes it when disposed.
                    bzipStream.IsStreamOwner = true;
                    if (bzipStream != null)
                        Copy(bzipStream, outStream, false);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// 解压字节流
        /// </summary>
        /// <param name="buffer">要解压的字节流</param>
        /// <param name="outStream">解压后的结果流</param>
        public static void DecompressBytes(byte[] buffer, Stream outStream)
        {
            // buffer must hold a complete BZip2 stream, such as CompressBytes produces; the
            // MemoryStream over it is closed together with the reader.
            if (buffer == null || outStream == null)
            {
                throw new Exception("错误的参数");
            }

            try
            {
                System.IO.MemoryStream buffStream = null;
                buffStream = new MemoryStream(buffer);
                using (BZip2InputStream bzipStream = new BZip2InputStream(buffStream))
                {
                    bzipStream.IsStreamOwner = true;
                    if (bzipStream != null)
                        Copy(bzipStream, outStream, false);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
        #endregion
        #region 压缩内存流到文件

        /// <summary>
        /// 压缩流
        /// </summary>
        /// <param name="inStream">要压缩的数据流</param>
        /// <param name="outStream">压缩后输出的数据流</param>
        /// <param name="closeInStream">True if closing zipped file when finishes</param>
        /// <param name="level">压缩级别（0～9，0 means "no compression"）</param>
        public static void Compress(Stream inStream, Stream outStream, bool closeInStream, int level)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("错误的参数");
            }

            try
            {
                // level is passed to the BZip2OutputStream constructor; with IsStreamOwner false,
                // disposing writes the final block but leaves outStream open for the caller.
                using (BZip2OutputStream bzipStream = new BZip2OutputStream(outStream, level))
                {
                    bzipStream.IsStreamOwner = false;
                    // Copy rewinds inStream to 0 first, so the whole stream is compressed whatever
                    // its current position.
                    Copy(inStream, bzipStream, true);
                }
            }
            finally
            {
                // Runs in finally, so the source closes even if compression throws.
                if (closeInStream == true)
                    inStream.Close();
            }
        }
        /// <summary>
        /// 压缩流
        /// </summary>
        /// <param name="inStream">要压缩的数据流</param>
        /// <param name="outStream">压缩后输出的数据流</param>
        /// <param name="level">压缩级别（0～9，0 means "no compression"）</param>
        public static void Compress(Stream inStream, Stream outStream, int level)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("错误的参数");
            }

            try
            {
                using (BZip2OutputStream bzipStream = new BZip2OutputStream(outStream, level))
                {
                    bzipStream.IsStreamOwner = false;
                    Copy(inStream, bzipStream, true);
                }
            }
            finally
            {
                // This overload always closes inStream, unlike the one that takes closeInStream.
                inStream.Close();
            }
        }

        /// <summary>
        /// 压缩流到文件
        /// </summary>
        /// <param name="inStream">要压缩的数据流,必要时关闭数据流</param>
        /// <param name="outFile">压缩后输出的文件名</param>
        /// <param name="level">压缩级别（0～9，0 means "no compression"）</param>
        public static void Compress(Stream inStream, string outFile, int level)
        {
            if (inStream == null)
            {
                throw new Exception("错误的参数");
            }
            FileStream outStream = null;
            try
            {
                // FileMode.Create replaces any existing outFile; the FileStream is closed in
                // finally because the BZip2 stream does not own it.
                outStream = new FileStream(outFile, FileMode.Create, FileAccess.Write);
                using (BZip2OutputStream bzipStream = new BZip2OutputStream(outStream, level))
                {
                    bzipStream.IsStreamOwner = false;
                    Copy(inStream, bzipStream, true);
                }
            }
            finally
            {
                if (inStream != null)
                    inStream.Close();
                if (outStream != null)
                {
                    outStream.Close();
                }
            }
        }

        /// <summary>
        /// 压缩源文件到指定数据流，注意确定文件存在
        /// </summary>
        /// <param name="srcFile">要压缩的文件名</param>
        /// <param name="outStream">压缩后输出的数据流</param>
        /// <param name="level">压缩级别（0～9，0 means "no compression"）</param>
        public static void Compress(string srcFile, Stream outStream, int level)
        {
            if (string.IsNullOrEmpty(srcFile) || outStream == null)
            {
                throw new Exception("错误的参数");
            }

            // An empty name, a null stream and a missing file all throw the same general
            // Exception.
            if (!File.Exists(srcFile))
            {
                throw new Exception("错误的参数");
            }

            FileStream inStream = null;
            try
            {
                // FileShare.ReadWrite lets the source be opened while another process holds it
                // open for writing.
                inStream = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using (BZip2OutputStream bzipStream = new BZip2OutputStream(outStream, level))
                {
                    bzipStream.IsStreamOwner = false;
                    Copy(inStream, bzipStream, true);
                }
            }
            finally
            {
                if (inStream != null)
                {
                    inStream.Close();
                }
            }
        }
        #endregion
        #region 压缩文件
        /// <summary>
        ///    压缩文件
        /// </summary>
        /// <param name="srcFile"> 被压缩文件路径 </param>
        /// <param name="outFile"> 压缩文件路径 </param>
        public static void CompressFile(string srcFile, string outFile)
        {

            try
            {
                // A missing source returns silently instead of throwing, and an existing outFile
                // is deleted before the new archive is written.
                if (!File.Exists(srcFile)) return;
                if (File.Exists(outFile)) File.Delete(outFile);
                FileInfo file_info = new FileInfo(srcFile);
                using (ZipOutputStream zip_stream = new ZipOutputStream(File.Create(outFile)))
                {
                    zip_stream.SetLevel(9);
                    byte[] temp_byte = new byte[4096];
                    // FileInfo.Name is the last part of the path with either separator, so the
                    // entry is always a bare file name, stamped with the current time.
                    ZipEntry file_entry = new ZipEntry(file_info.Name);
                    file_entry.DateTime = System.DateTime.Now;
                    zip_stream.PutNextEntry(file_entry);
                    using (FileStream file_stream = File.OpenRead(srcFile))
                    {
                        bool b = false;
                        do
                        {
                            // Same chunked copy as in ZipFile: 4096-byte reads until Read returns
                            // 0.
                            int size = file_stream.Read(temp_byte, 0, temp_byte.Length);
                            b = size > 0;
                            {
                                zip_stream.Write(temp_byte, 0, size);
                            }
                        } while (b);
                    }
                    zip_stream.Finish();
                    zip_stream.Close();
                }
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
        }
        #endregion
        #region 对字符串进行压缩和解压
        /// <summary>
        /// 对字符串进行压缩
        /// </summary>
        /// <param name="stringToCompress">要压缩的字符串</param>
        public static string Compress(string stringToCompress)
        {
            // Unicode here is UTF-16 little-endian, two bytes per char before BZip2; the Base64
            // text uses only letters, digits, '+', '/' and '='.
            byte[] toCompressByte = CompressToBytes(stringToCompress);//首先压缩成字节数组
            return System.Convert.ToBase64String(toCompressByte);//再把压缩后的字节数组转换成字符串
        }

        public static byte[] CompressToBytes(string stringToCompress)
        {
            // A null string throws ArgumentNullException from GetBytes.
            byte[] buffer = System.Text.Encoding.Unicode.GetBytes(stringToCompress);//把字符串先转换成字节数组
            return CompressBytes(buffer);
        }
        /// <summary>
        /// 对字符串进行的知道流进行解压
        /// </summary>
        /// <param name="stringToDecompress">需要解压的字符串</param>
        public static string DeCompress(string stringToDecompress)
        {
            string resultStr = "";
            if (stringToDecompress == null)
            {
                throw new ArgumentNullException("stringToDecompress", "需要解压的字符串不能为空");
            }
            else
            {
                try
                {
                    // Surrounding whitespace is trimmed before Base64 decoding, and the bytes are
                    // read back as UTF-16 to match CompressToBytes, so text compressed any other
                    // way decodes wrongly or throws.
                    byte[] buffer = DeCompressBytes(Convert.FromBase64String(stringToDecompress.Trim()));
                    resultStr = System.Text.Encoding.Unicode.GetString(buffer);
                }
                catch (System.Exception exp)
                {
                    throw exp;
                }
            }
            return resultStr;
        }
        /// <summary>
        /// 对特定长度的字节流进行解压
        /// </summary>
        /// <param name="compressedByte">需要解压的字节数组</param>
        /// <param name="bufferLength">缓冲区的长度</param>
        public static byte[] DeCompressBytes(byte[] compressedByte, int bufferLength)
        {
            // The result is always bufferLength bytes: with 10 decompressed bytes and bufferLength
            // 16, the last 6 stay 0, while output longer than bufferLength makes Buffer.BlockCopy
            // throw ArgumentException.
            byte[] outBuffer = new byte[bufferLength];//设置缓冲区
            int currentOffset = 0;
            byte[] buffer = new byte[4096];
            Stream zipInStream = new BZip2InputStream(new System.IO.MemoryStream(compressedByte));
            int readSize = 0;
            try
            {
                while (true)
                {
                    readSize = zipInStream.Read(buffer, 0, buffer.Length);
                    if (readSize > 0)
                    {
                        Buffer.BlockCopy(buffer, 0, outBuffer, currentOffset, readSize);
                        currentOffset += readSize;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            finally
            {
                zipInStream.Close();
            }
            return outBuffer;
        }

        /// <summary>
        /// 对字节流进行解压
        /// </summary>
        /// <param name="compressedByte">需要解压的字节数组</param>
        public static byte[] DeCompressBytes(byte[] compressedByte)
        {
            // A growing MemoryStream collects the output, so the returned array has exactly the
            // decompressed length and no size hint is needed.
            MemoryStream outStream = new MemoryStream();
            Stream zipInStream = new BZip2InputStream(new System.IO.MemoryStream(compressedByte));
            byte[] arrayBuffer = new byte[4096];
            int sizeRead = 0;
            try
            {
                do
                {
                    sizeRead = zipInStream.Read(arrayBuffer, 0, arrayBuffer.Length);
                    if (sizeRead > 0)
                        outStream.Write(arrayBuffer, 0, sizeRead);
                }
                while (sizeRead > 0);
            }
            finally
            {
                // Runs in finally, so the reader is closed even when the data is not valid BZip2.
                zipInStream.Close();
            }
            return outStream.ToArray();
        }

        #endregion
    }
}
