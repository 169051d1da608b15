// Stand-in for Unity.IO.Compression.DeflateInput (the part CopyEncoder uses): a window of input bytes consumed from the front.
namespace Unity.IO.Compression {
	internal class DeflateInput {
		public byte[] Buffer;
		public int StartIndex;
		public int Count;

		public DeflateInput(byte[] buffer, int startIndex, int count) {
			Buffer = buffer;
			StartIndex = startIndex;
			Count = count;
		}

		public void ConsumeBytes(int n) {
			StartIndex += n;
			Count -= n;
		}
	}
}
