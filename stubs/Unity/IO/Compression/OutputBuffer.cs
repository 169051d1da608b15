// Stand-in for Unity.IO.Compression.OutputBuffer (the part CopyEncoder uses): writes bits (least significant first),
// flushes them to a byte boundary, and writes bytes and little-endian UInt16 values into a given byte array.
using System;

namespace Unity.IO.Compression {
	internal class OutputBuffer {
		byte[] byteBuffer;
		int pos;
		uint bitBuf;
		int bitCount;

		public OutputBuffer(byte[] output) {
			byteBuffer = output;
		}

		public int FreeBytes { get { return byteBuffer.Length - pos; } }

		public int BitsInBuffer { get { return (bitCount / 8) + 1; } }

		public void WriteBits(int n, uint bits) {
			bitBuf |= bits << bitCount;
			bitCount += n;
			while (bitCount >= 8) {
				byteBuffer[pos++] = (byte)bitBuf;
				bitBuf >>= 8;
				bitCount -= 8;
			}
		}

		public void FlushBits() {
			if (bitCount > 0) {
				byteBuffer[pos++] = (byte)bitBuf;
			}
			bitBuf = 0;
			bitCount = 0;
		}

		public void WriteBytes(byte[] bytes, int offset, int count) {
			Array.Copy(bytes, offset, byteBuffer, pos, count);
			pos += count;
		}

		public void WriteUInt16(UInt16 value) {
			byteBuffer[pos++] = (byte)value;
			byteBuffer[pos++] = (byte)(value >> 8);
		}
	}
}
