// Stand-in for Unity's UnityEngine.Texture2D: keeps its size and the image bytes loaded into it
// (no pixels are decoded); without loaded bytes it encodes as a blank transparent PNG of its size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        [SerializeField] private byte[] m_ImageData;

        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// This stub ignores the format and mipChain arguments; Unity uses both.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        // Takes the size from the PNG header, as Unity resizes the texture to the loaded image.
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // Only PNG data gets past this check, so JPG data, which Unity's LoadImage also
            // accepts, returns false here and leaves the texture unchanged.
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(signature))
            {
                return false;
            }
            m_Width = ReadBigEndian(data, 16);
            m_Height = ReadBigEndian(data, 20);
            m_ImageData = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG()
        {
            // The loaded bytes come back exactly as they were given, whereas Unity re-encodes the
            // texture's current pixels, so the output can differ from Unity's.
            if (m_ImageData != null)
            {
                return (byte[])m_ImageData.Clone();
            }

            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });

            byte[] header = new byte[13];
            WriteBigEndian(header, 0, m_Width);
            WriteBigEndian(header, 4, m_Height);
            header[8] = 8; // bit depth
            header[9] = 6; // RGBA
            WriteChunk(png, "IHDR", header);

            using MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + m_Width * 4]; // filter byte, then transparent pixels
                for (int y = 0; y < m_Height; y++)
                {
                    zlib.Write(row);
                }
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, data.Length);
            stream.Write(length);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            stream.Write(typeAndData);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, (int)Crc32(typeAndData));
            stream.Write(crc);
        }

        private static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFF;
        }

        private static int ReadBigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        private static void WriteBigEndian(byte[] bytes, int offset, int value)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }
    }
}
