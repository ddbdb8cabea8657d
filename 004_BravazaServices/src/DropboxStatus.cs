/*
 * Asks a local sync client for the status of one path over a named pipe scoped to the current
 * Windows session, and maps the reply to a string. GetStatus connects, fills the Request struct
 * and packs it into a fixed 540-byte frame. It then writes the frame and reads characters until
 * the status character has arrived.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.IO.Pipes;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace Bravaza.Services
{
    public static class DropboxStatus
    {
        static SafeFileHandle pipe;
        static Request _request;
        const int ConnectTimeout = 5000;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern SafeFileHandle CreateFile(
             string pipeName,
             uint dwDesiredAccess,
             uint dwShareMode,
             IntPtr lpSecurityAttributes,
             uint dwCreationDisposition,
             uint dwFlagsAndAttributes,
             IntPtr hTemplate);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ConnectNamedPipe(SafeFileHandle hNamedPipe, IntPtr lpOverlapped);

        public static string GetStatus(string path)
        {
            // The pipe name ends in the caller's session id, so only a server in the same session
            // is reached.
            using (var pipeClient = new NamedPipeClientStream(".", "DropboxPipe_" + Process.GetCurrentProcess().SessionId, PipeDirection.InOut))
            {
                Console.Write("Attempting to connect to pipe...");
                // A sync client that is not running does not accept, so Connect gives up with a
                // TimeoutException after ConnectTimeout milliseconds.
                pipeClient.Connect(ConnectTimeout);

                pipeClient.ReadMode = PipeTransmissionMode.Byte;
                Console.WriteLine("Connected to pipe.");
                Console.WriteLine("There are currently {0} pipe server instances open.", pipeClient.NumberOfServerInstances);
                _request = new Request();
                _request.requestInfo = Convert.ToInt32("3048302", 16);
                _request.processId = Process.GetCurrentProcess().Id;
                _request.threadId = AppDomain.GetCurrentThreadId();
                _request.RequestType = 1;
                _request.Buffer = new byte[524];

                // The path is copied as UTF-16 bytes, two per char, so "C:\a" fills the first 8
                // bytes and the rest of the 524-byte buffer stays zero. A path longer than 262
                // chars makes the copy throw IndexOutOfRangeException.
                byte[] pathBytes = Encoding.Unicode.GetBytes(path);
                int i;
                for (i = 0; i < pathBytes.Length; i++)
                    _request.Buffer[i] = pathBytes[i];

                // The frame holds four 4-byte ints in machine byte order from BitConverter,
                // followed by the 524-byte buffer, giving 16 + 524 = 540 bytes.
                byte[] frame = new byte[540];
                MemoryStream memStream = new MemoryStream(frame);
                memStream.Write(BitConverter.GetBytes(_request.requestInfo), 0, sizeof(int));
                memStream.Write(BitConverter.GetBytes(_request.processId), 0, sizeof(int));
                memStream.Write(BitConverter.GetBytes(_request.threadId), 0, sizeof(int));
                memStream.Write(BitConverter.GetBytes(_request.RequestType), 0, sizeof(int));
                memStream.Write(_request.Buffer, 0, 524);

                pipeClient.Write(frame, 0, 540);

                using (var sr = new StreamReader(pipeClient))
                {
                    char[] reply = new char[1000];
                    // The reply may arrive in pieces; read until the status char is in.
                    int read = 0, count;
                    while (read < 5 && (count = sr.Read(reply, read, 1000 - read)) > 0)
                        read += count;

                    // If the stream ends before five chars arrive, reply[4] is still '\0' and the
                    // last branch returns it as a one-char string. Any unlisted status char is
                    // returned the same way.
                    char status = reply[4];

                    if (status == '0')
                        return "PIPE_ERROR";
                    else if (status == '1')
                        return "UP_TO_DATE";
                    else if (status == '2')
                        return "SYNCHRONIZING";
                    else
                        return string.Empty + status;
                }
            }
        }

        struct Request
        {
            public int requestInfo;
            public int processId;
            public int threadId;
            public int RequestType;
            public byte[] Buffer;
        }
    }
}
