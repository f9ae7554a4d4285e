/*
 * Cuts one package out of a received byte buffer: a 10-byte header whose last byte (index 9) gives
 * the body length, followed by that many body bytes. onRead checks that a whole header is present,
 * then readBodyLen sizes bufferPkg and copies the package into it. Callers read is_read_pkg to
 * learn whether bufferPkg holds a complete package, and is_loop_end to learn whether more bytes
 * follow it.
 */
using System;

namespace AssemblyCSharp
{
    public class SocketPKGReader
    {
        public bool is_read_pkg;

        protected int len_body;

        public byte[] bufferPkg;

        protected bool is_alive = true;

        public bool is_loop_end = true;

        protected int len_head = 10;

        public SocketPKGReader()
        {

        }

        public void onRead(byte[] revbuffer)
        {
            if (!is_alive)
            {
                return;
            }

            is_read_pkg = false;

            if (bufferPkg == null)
            {
                bufferPkg = revbuffer;
            }

            if (revbuffer.Length < len_head)
            {
                is_loop_end = true;
                return;
            }

            is_loop_end = false;

            readBodyLen(revbuffer);
        }

        protected void readBodyLen(byte[] revbuffer)
        {
            // The length is a single byte, so bodies run from 0 to 255 bytes; for example, 5 gives
            // a 15-byte package.
            len_body = revbuffer[9];

            int lenPkg = len_head + len_body;

            bufferPkg = new byte[lenPkg];

            // This is the smaller of the buffer length and the package length. With a 15-byte
            // package, a 20-byte buffer copies 15 and leaves 5 over, and a 12-byte buffer copies
            // 12 and is reported incomplete below.
            int lenCopy = revbuffer.Length < bufferPkg.Length ? revbuffer.Length : lenPkg;

            System.Array.Copy(revbuffer, bufferPkg, lenCopy);

            if (lenCopy < lenPkg)
            {
                is_loop_end = true;
                is_read_pkg = false;
                return;
            }

            if (revbuffer.Length - lenCopy > 0)
            {
                byte[] rest = new byte[revbuffer.Length - lenCopy];

                System.Array.Copy(revbuffer, lenCopy, rest, 0, rest.Length);

                revbuffer = rest;

                is_loop_end = false;
            }
            else
            {
                is_loop_end = true;
            }

            is_read_pkg = true;
        }
    }
}
