using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace abrViewer.NET
{
	public partial class ScanningProcess
	{
		private ManualResetEvent m_EventStop;
		private ManualResetEvent m_EventStopped;
		private MainForm m_form;
		private SetOfBrushes sob;
		private object[] m_files;

		public ScanningProcess(ManualResetEvent eventStop, 
			                             ManualResetEvent eventStopped ,
			object[] files,
			MainForm form)
		{
			m_EventStop = eventStop;
			m_EventStopped = eventStopped;
			m_form = form;
			m_files = files;
		}

		/// <summary>
		/// Runs off the UI thread and reaches the form only through Invoke. A stop request is
		/// checked only after a whole file, and then the finished delegate is not called.
		/// </summary>
		public void scanniamoli()
		{
			int setNumber=0;
			string message;
			double percent=1;
			foreach(string fileAbr in m_files)
			{
				message="Scanning set "+(setNumber+1).ToString()+" of "+m_files.Length.ToString();
				setNumber++;
				// With 3 files, the second one reports 67.
				percent=Math.Round((double)setNumber/m_files.Length*100);
				
				// sob must exist before scanAbr, since the title image is added to it.
				sob=new SetOfBrushes(fileAbr);
				scanAbr(fileAbr);
				m_form.Invoke(m_form.m_DelegateAddString,
					new object[]{message,percent});

				if (m_EventStop.WaitOne(0, true))
				{
					m_EventStopped.Set();
					return;
				}
			}

			m_form.Invoke(m_form.m_DelegateThreadFinished,null);
		}

		#region scaansione ABR
		private void scanAbr(String filepath)
		{
			// The title image is saved first, so every set starts with a picture of its file name.
			createTitleImg(filepath);

			FileStream fs=File.OpenRead(filepath);

			// brushes format is big-endian,which is different from c#
			BigEndianBitConverter bitConverter = new BigEndianBitConverter();
			EndianBinaryReader binReader = new EndianBinaryReader(bitConverter, fs);
			//si decide qui il formato di scansione, e poi si esamina il tipo di file

			int versione = binReader.ReadInt16();

			// An unsupported version still adds the set below, holding only its title image.
			switch(versione)
			{
				case 1:
					ver12(fs, binReader, versione);
					break;
				case 2:
					ver12(fs, binReader, versione);
					break;
				case 6:
					ver6(fs, binReader);
					break;
				default:
					MessageBox.Show("Version of one or more brush sets not supported.");
					break;
			}
			fs.Close();

			staticsCollector.openedSet.Add(sob);
			// The index is 1-based, the list count after adding.
			sob.index=staticsCollector.openedSet.Count;
			
		}

		private void createTitleImg(string strFilePath)
		{

			Font fontObj = new Font("Verdana", 24);
			Image imgOut = new Bitmap(240,180);
			Graphics g = Graphics.FromImage(imgOut);
			RectangleF layoutObj = new RectangleF(5, 5, 230, 170);
			System.Drawing.Brush brushObj = new SolidBrush(Color.Blue);
			g.DrawString(Path.GetFileName(strFilePath), fontObj, brushObj, layoutObj);
			g.Dispose();
			fontObj.Dispose();
			brushObj.Dispose();

			//creazione directory temporanea
			DirectoryInfo directory = new DirectoryInfo(Application.StartupPath+"/temp/");
			if (!directory.Exists)
				directory.Create();

			saveBrushImg(imgOut);
			imgOut.Dispose();
		}

		private void saveBrushImg(Image imgOut)
		{
			// The counter is shared by all sets so file names stay unique, and the Brush keeps the
			// same number to find its file.
			imgOut.Save(Application.StartupPath+"/temp/"+staticsCollector.counter.ToString()+".png",ImageFormat.Png);
			sob.brushes.Add(new Brush(staticsCollector.backgroundColor,staticsCollector.counter));
			staticsCollector.counter++;
		}

		private MemoryStream unPackBits(byte[] imgdata)
		{
			MemoryStream inputStream = new MemoryStream(imgdata);
			MemoryStream outputStream = new MemoryStream();
			BinaryReader bR = new BinaryReader(inputStream);
			BinaryWriter bW = new BinaryWriter(outputStream);
			// PackBits: n >= 0 copies n+1 literal bytes, negative n repeats the next byte -n+1
			// times, e.g. -3 then 0xAA gives four 0xAA. The loop stops with one byte left, so a
			// lone trailing byte is never read.
			while(inputStream.Position<inputStream.Length-1)
			{
				sbyte n = bR.ReadSByte();
				if (n >= 0)
				{
					for (int k = 0; k < n+1; k++)
						bW.Write(bR.ReadByte());
				}
				else
				{
					byte val=bR.ReadByte();
					for (int k=0; k<(-n)+1;k++)
						bW.Write(val);
				}
			}

			// The returned stream is positioned at its end.
			return outputStream;
		}
		#endregion
	}
}
