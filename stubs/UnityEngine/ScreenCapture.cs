// Stand-in for Unity's ScreenCapture: nothing is rendered, so the capture is a black PNG of the screen's size.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {
	public static class ScreenCapture {
		/// <summary>
		/// The file is written at once and is always black, unlike Unity, which captures the
		/// rendered frame at the end of the current frame.
		/// </summary>
		public static void CaptureScreenshot(string filename) {
			int width = Screen.width, height = Screen.height;
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[1 + width * 3]; // filter byte 0, then RGB
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			using (FileStream file = File.Create(filename)) {
				file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				WriteInt(header, 0, width);
				WriteInt(header, 4, height);
				header[8] = 8; // bit depth
				header[9] = 2; // colour type RGB
				WriteChunk(file, "IHDR", header);
				WriteChunk(file, "IDAT", pixels.ToArray());
				WriteChunk(file, "IEND", new byte[0]);
			}
		}

		static void WriteChunk(Stream s, string type, byte[] data) {
			byte[] b = new byte[12 + data.Length];
			WriteInt(b, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}

		static void WriteInt(byte[] b, int at, int v) {
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}
	}
}
