// Part of the plain stand-in of the Android framework: Java.IO over System.IO.
using System;
using System.IO;

namespace Java.IO
{
    public interface ISerializable : Android.Runtime.IJavaObject
    {
    }

    public class File : Java.Lang.Object, ISerializable
    {
        private static readonly Random _random = new Random();

        public File(string path)
        {
            Path = path;
        }

        public File(File dir, string name) : this(dir == null ? name : System.IO.Path.Combine(dir.Path, name))
        {
        }

        public File(string dirPath, string name) : this(dirPath == null ? name : System.IO.Path.Combine(dirPath, name))
        {
        }

        public virtual string Path { get; }

        public virtual string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public virtual string Name => System.IO.Path.GetFileName(Path);

        /// <summary>
        /// This uses the absolute path, so a bare name such as "a.txt" gives the working folder
        /// here, where Java gives null.
        /// </summary>
        public virtual File ParentFile => System.IO.Path.GetDirectoryName(AbsolutePath) is string parent ? new File(parent) : null;

        public virtual bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public virtual bool IsDirectory => Directory.Exists(Path);

        public virtual long Length() => System.IO.File.Exists(Path) ? new FileInfo(Path).Length : 0;

        public virtual bool Mkdirs()
        {
            if (Directory.Exists(Path))
                return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        public virtual bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (Directory.Exists(Path) && Directory.GetFileSystemEntries(Path).Length == 0)
            {
                Directory.Delete(Path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike Java, which throws for both, this accepts a prefix under three characters and
        /// creates a missing directory.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var dir = directory?.Path ?? System.IO.Path.GetTempPath();
            Directory.CreateDirectory(dir);
            while (true)
            {
                string path;
                lock (_random)
                    path = System.IO.Path.Combine(dir, prefix + _random.Next(100000000, int.MaxValue) + (suffix ?? ".tmp"));
                try
                {
                    using (new FileStream(path, FileMode.CreateNew))
                        return new File(path);
                }
                catch (IOException) when (System.IO.File.Exists(path))
                {
                }
            }
        }

        public override string ToString() => Path;
    }

    public abstract class InputStream : Java.Lang.Object
    {
        public virtual int Read(byte[] b) => Read(b, 0, b.Length);

        public abstract int Read(byte[] b, int off, int len);

        public virtual void Close() => Dispose();
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public virtual void Write(byte[] b) => Write(b, 0, b.Length);

        public abstract void Write(byte[] b, int off, int len);

        public virtual void Flush()
        {
        }

        public virtual void Close() => Dispose();
    }

    public class FileInputStream : InputStream
    {
        private readonly FileStream _stream;

        public FileInputStream(File file)
        {
            _stream = new FileStream(file.Path, FileMode.Open, FileAccess.Read);
        }

        // Java answers -1 at the end of the stream.
        public override int Read(byte[] b, int off, int len)
        {
            var read = _stream.Read(b, off, len);
            return read == 0 && len > 0 ? -1 : read;
        }

        protected override void Dispose(bool disposing) => _stream.Dispose();
    }

    public class FileOutputStream : OutputStream
    {
        private readonly FileStream _stream;

        public FileOutputStream(File file) : this(file, false)
        {
        }

        public FileOutputStream(File file, bool append)
        {
            _stream = new FileStream(file.Path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public override void Write(byte[] b, int off, int len) => _stream.Write(b, off, len);

        public override void Flush() => _stream.Flush();

        protected override void Dispose(bool disposing) => _stream.Dispose();
    }
}
