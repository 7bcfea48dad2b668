// Stands in for UnityEngine.Application: platform, data folder, frame rate, quitting and (blank) screenshots.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;

        /// <summary>
        /// This can be set here, unlike Unity's read-only Application.platform. By default it
        /// follows the host OS and is always a player platform, never an editor.
        /// </summary>
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }

        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }

        // Setting it creates the folder; unset, it is a folder under the temp folder.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
                return dataPath;
            }
            // Unity has no setter for this path.
            set
            {
                Directory.CreateDirectory(value);
                dataPath = value;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        // As the engine does on quitting, the player prefs are written to disk.
        public static void Quit() { Engine.quitRequested = true; PlayerPrefs.Save(); }

        // Nothing is rendered: writes a black opaque PNG of the screen's size times superSize.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int w = Screen.width * Math.Max(superSize, 1), h = Screen.height * Math.Max(superSize, 1);
            // The file is written at once, whereas Unity writes it only after the frame has been
            // rendered.
            using (var file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new byte[13];
                BigEndian(header, 0, (uint)w);
                BigEndian(header, 4, (uint)h);
                header[8] = 8;   // bits per channel
                header[9] = 2;   // RGB
                WriteChunk(file, "IHDR", header);
                var pixels = new MemoryStream();
                using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                {
                    var row = new byte[1 + w * 3];   // filter byte 0, then black pixels
                    for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
                }
                WriteChunk(file, "IDAT", pixels.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFF;
            var tail = new byte[4];
            BigEndian(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] data, int start, int count)
        {
            for (int i = start; i < start + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }
    }
}
