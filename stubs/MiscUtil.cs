// Stand-in for MiscUtil's big-endian reader (MiscUtil is not served by the NuGet registry here):
// only the members that ScanningProcess calls. It reads exactly the bytes asked of it, with no read-ahead.
using System.IO;
using MiscUtil.Conversion;

namespace MiscUtil.Conversion
{
	public class BigEndianBitConverter
	{
		public long ToInteger(byte[] value)
		{
			long result = 0;
			foreach (byte b in value)
				result = (result << 8) | b;
			return result;
		}
	}
}

namespace MiscUtil.IO
{
	public class EndianBinaryReader
	{
		private BigEndianBitConverter m_bitConverter;
		private Stream m_stream;

		public EndianBinaryReader(BigEndianBitConverter bitConverter, Stream stream)
		{
			m_bitConverter = bitConverter;
			m_stream = stream;
		}

		public byte[] ReadBytes(int count)
		{
			byte[] buffer = new byte[count];
			for (int read = 0, n; read < count; read += n)
			{
				n = m_stream.Read(buffer, read, count - read);
				// Here a short stream throws; MiscUtil returns the shorter array instead.
				if (n == 0)
					throw new EndOfStreamException();
			}
			return buffer;
		}

		public byte ReadByte()
		{
			return ReadBytes(1)[0];
		}

		public short ReadInt16()
		{
			return (short)m_bitConverter.ToInteger(ReadBytes(2));
		}

		public int ReadInt32()
		{
			return (int)m_bitConverter.ToInteger(ReadBytes(4));
		}
	}
}
