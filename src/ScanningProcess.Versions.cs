/*
 * Reads the brush records of ABR files in the version 1/2 layout and the version 6 layout, seeking
 * to each record's computed end after every brush so fields left unread never shift the next
 * record. Both layouts hand sampled brushes to readSampledBrush, which decodes an 8-bit coverage
 * mask, raw or packed, into a 32-bit image in the brush colour with the mask as alpha and passes
 * it to saveBrushImg. All integers are read big-endian through the shared reader.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using MiscUtil.IO;

namespace abrViewer.NET
{
	public partial class ScanningProcess
	{
		#region versioni ABR
		private void ver12(FileStream fs, EndianBinaryReader binReader, int version)
		{
			int brushCount = binReader.ReadInt16();
			for (int i = 0; i < brushCount; i++)
			{
				int type = binReader.ReadInt16();
				// The length counts from just after itself, so adding the position gives the
				// record end; records of any type other than 2 are skipped whole this way.
				long next = binReader.ReadInt32() + fs.Position;
				//only sampled brushes (type 2) have an image; computed ones are skipped
				if (type == 2)
				{
					fs.Seek(6, SeekOrigin.Current);	//misc, spacing
					if (version == 2)
						fs.Seek(binReader.ReadInt32() * 2, SeekOrigin.Current);	//UCS-2 name
					fs.Seek(9, SeekOrigin.Current);	//antialiasing, short bounds
					readSampledBrush(binReader);
				}
				fs.Seek(next, SeekOrigin.Begin);
			}
		}

		private void ver6(FileStream fs, EndianBinaryReader binReader)
		{
			int subVersion = binReader.ReadInt16();
			while (fs.Position < fs.Length)
			{
				fs.Seek(4, SeekOrigin.Current);	//"8BIM"
				string key = Encoding.ASCII.GetString(binReader.ReadBytes(4));
				long sectionEnd = binReader.ReadInt32() + fs.Position;
				// Only samp sections hold brush images; a section with any other key is jumped
				// over to its end.
				while (key == "samp" && fs.Position < sectionEnd)
				{
					int length = binReader.ReadInt32();
					// Records are padded to a multiple of four bytes; e.g. a length of 49 gives
					// (49 + 3) & ~3 = 52.
					long next = fs.Position + ((length + 3) & ~3);
					fs.Seek(subVersion == 1 ? 47 : 301, SeekOrigin.Current);
					readSampledBrush(binReader);
					fs.Seek(next, SeekOrigin.Begin);
				}
				fs.Seek(sectionEnd, SeekOrigin.Begin);
			}
		}

		private void readSampledBrush(EndianBinaryReader binReader)
		{
			int top = binReader.ReadInt32();
			int left = binReader.ReadInt32();
			// Bounds are stored as top, left, bottom, right, so size is a difference; e.g. 0, 0,
			// 10, 20 gives a 20 by 10 image.
			int height = binReader.ReadInt32() - top;
			int width = binReader.ReadInt32() - left;
			int depth = binReader.ReadInt16();
			byte compression = binReader.ReadByte();
			// Other depths are left unread; the caller's seek to the record end still moves past
			// them.
			if (depth != 8)
				return;

			byte[] coverage;
			if (compression == 0)
				coverage = binReader.ReadBytes(width * height);
			else
			{
				int packedLength = 0;
				// Packed data starts with one short per row giving that row's packed byte count;
				// their sum is read as one block and unpacked together.
				for (int row = 0; row < height; row++)
					packedLength += binReader.ReadInt16();
				coverage = unPackBits(binReader.ReadBytes(packedLength)).ToArray();
			}

			//the brush colour, with the coverage as alpha
			int[] pixels = new int[width * height];
			int rgb = staticsCollector.brushColor.ToArgb() & 0xFFFFFF;
			for (int p = 0; p < pixels.Length; p++)
				pixels[p] = coverage[p] << 24 | rgb;
			Bitmap imgOut = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			BitmapData bits = imgOut.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			// One copy of the whole array works because at 32 bits per pixel each locked row is
			// exactly width * 4 bytes.
			Marshal.Copy(pixels, 0, bits.Scan0, pixels.Length);
			imgOut.UnlockBits(bits);
			saveBrushImg(imgOut);
			imgOut.Dispose();
		}
		#endregion
	}
}
