using System;

namespace Unity.IO.Compression {
	/// <summary>
	/// Writes one Deflate stored block: a 3-bit header, zero padding to a byte boundary, LEN, its
	/// one's complement NLEN, and then the raw bytes.
	/// </summary>
	internal class CopyEncoder {
		private const int PaddingSize = 5;
		// The largest possible stored buffer must include 5 bytes for the header spots,
		// as well as the padding bytes.
		// 65536 is the largest stored block size GZip can handle.
		private const int MaxUncompressedBlockSize = 65536;
		
		
		public CopyEncoder(){return;}
		
		public void GetBlock( DeflateInput input, OutputBuffer output, bool isFinal ){
			int count = 0;
			
			if( input != null ){
				// freeBytes may be 0, but that's OK because the while loop later on
				// will keep flushing the buffer until this header block is written.
				count  = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
				if( count > MaxUncompressedBlockSize - PaddingSize ){
					count = MaxUncompressedBlockSize - PaddingSize; // This limit comes from GZip's limit. This shouldn't be too stringent for Deflate.
				}
			}
			
			// Whether or not this is the final block is written to bit 0
			if( isFinal ){
				// In 3 bits, 1 sets BFINAL and leaves block type 00 (stored). 0 gives stored, not
				// final.
				output.WriteBits( 3, 1 );
			}else{
				output.WriteBits( 3, 0 );
			}
			
			// Beware, after a call to FlushBits, the DeflateOutput object is in an invalid state!
			// Block header contains 3 bits, but we have to make sure to flush from a byte boundary!
			// This will result in 0 padding when count == len
			output.FlushBits();
			
			// write the length headers
			WriteLenNLen( (UInt16) count, output );
			
			if( input != null && count > 0 ){
				output.WriteBytes( input.Buffer, input.StartIndex, count );
				input.ConsumeBytes( count );
			}
		}
		

		
		private void WriteLenNLen( UInt16 len, OutputBuffer output ){
			output.WriteUInt16(len);

			// For example, len 0x0005 gives 0xFFFA.
			UInt16 invertedLen = (UInt16) ~len;
			output.WriteUInt16( invertedLen );
		}
	}
}
