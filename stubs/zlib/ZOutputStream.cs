// Stand-in for the zlib.ZOutputStream class of the zlib library the image processor was built
// with, which is not served: it inflates the zlib data written to it into the given stream,
// handing the work to SharpZipLib's Inflater.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace zlib
{
    public class ZOutputStream : Stream
    {
        readonly Stream output;
        readonly Inflater inflater = new Inflater();
        readonly byte[] buffer = new byte[4096];

        public ZOutputStream(Stream output)
        {
            this.output = output;
        }

        public override void Write(byte[] data, int offset, int count)
        {
            inflater.SetInput(data, offset, count);
            int inflated;
            while (!inflater.IsFinished && (inflated = inflater.Inflate(buffer)) > 0)
                output.Write(buffer, 0, inflated);
        }

        public override void Flush()
        {
            output.Flush();
        }

        public override void Close()
        {
            output.Close();
            base.Close();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override int Read(byte[] data, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
