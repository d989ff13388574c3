/*
 * Drives MainForm end to end under xUnit: each test builds small ABR files byte by byte in
 * big-endian order, opens a form that scans them on its worker thread, and pumps the message loop
 * until the expected state appears. Shared statics, the temp/ folder and collections.xml beside
 * the executable make the tests interfere, so the assembly attribute runs them one at a time.
 * Brush pixels follow the coverage formula, so decoded images are checked pixel by pixel against
 * it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using abrViewer.NET;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace abrViewer.Tests
{
	//the program keeps its sets in statics, so every test opens its own MainForm on a clean start
	public class MainFormTests
	{
		/// <summary>
		/// xUnit makes a new instance per test, so each test writes into its own fresh folder.
		/// </summary>
		private string m_dir = Path.Combine(Path.GetTempPath(), "abrViewerTests", Guid.NewGuid().ToString());
		/// <summary>
		/// Lies beside the executable, where the Two sets collection in collections.xml points.
		/// </summary>
		private string m_collectionDir = Path.Combine(Application.StartupPath, "abrViewerTests");

		//MainForm reads collections.xml beside the executable, which under Mono is the test host's
		public MainFormTests()
		{
			// Rewritten before each test: a root holding one collection with a folder and one
			// nested collection whose folder does not exist.
			File.WriteAllText(Path.Combine(Application.StartupPath, "collections.xml"), "<collection name='Collections'>"
				+ "<collection name='Two sets' path='StartupPath/abrViewerTests'/>"
				+ "<collection name='More'><collection name='Missing' path='/no/such/folder'/></collection></collection>");
		}

		//big-endian bytes: short, int, byte, byte[] and ASCII string parts
		private static byte[] be(params object[] parts)
		{
			MemoryStream ms = new MemoryStream();
			foreach (object p in parts)
			{
				// An unsuffixed literal is an int and writes four bytes, so shorts and bytes must
				// be cast; BitConverter's bytes are reversed, which assumes a little-endian
				// machine.
				byte[] b = p is byte[] raw ? raw : p is string s ? Encoding.ASCII.GetBytes(s)
					: p is short h ? BitConverter.GetBytes(h).Reverse().ToArray()
					: p is int i ? BitConverter.GetBytes(i).Reverse().ToArray() : new[] { (byte)p };
				ms.Write(b, 0, b.Length);
			}
			return ms.ToArray();
		}

		private static byte coverage(int x, int y)
		{
			// Columns 0 to 2 are zero so every packed row can open with a three-zero run; e.g. (4,
			// 1) gives 28 + 13 = 41, and values over 255 wrap, e.g. (40, 0) gives 280 - 256 = 24.
			return x < 3 ? (byte)0 : (byte)(x * 7 + y * 13);
		}

		//bounds, depth, compression and data; each RLE row is a run of three zeros, then a literal run
		private static byte[] sampled(int w, int h, bool rle)
		{
			List<object> rows = new List<object>();
			for (int y = 0; y < h; y++)
			{
				byte[] row = Enumerable.Range(0, w).Select(x => coverage(x, y)).ToArray();
				// Header 0xFE is -2 as a signed byte, repeating the next byte, 0, three times;
				// header w - 4 then copies the remaining w - 3 bytes literally, so w must be at
				// least 4.
				rows.Add(rle ? be((byte)0xFE, (byte)0, (byte)(w - 4), row.Skip(3).ToArray()) : row);
			}
			if (rle)
				rows.InsertRange(0, Enumerable.Repeat((object)(short)w, h));
			return be(0, 0, h, w, (short)8, (byte)(rle ? 1 : 0), be(rows.ToArray()));
		}

		private static byte[] ver12Brush(short version, int w, int h, bool rle)
		{
			byte[] name = version == 2 ? be(5, Encoding.BigEndianUnicode.GetBytes("round")) : new byte[0];
			// Laid out as ver12 skips it: 4 + 2 = 6 bytes, the optional name as a count of 5 and
			// ten bytes, then 1 + 4 * 2 = 9 bytes before the sampled data.
			byte[] body = be(0, (short)25, name, (byte)1, (short)0, (short)0, (short)h, (short)w, sampled(w, h, rle));
			return be((short)2, body.Length, body);
		}

		private static byte[] ver6(short subVersion, params byte[][] brushes)
		{
			byte[] samp = be(brushes.Select(b =>
			{
				// The zero bytes fill the 47 or 301 bytes that ver6 seeks over.
				byte[] body = be(new byte[subVersion == 1 ? 47 : 301], b);
				// The length excludes the padding to four bytes; e.g. a body of 70 gets 2 zero
				// bytes, matching the reader's rounding.
				return (object)be(body.Length, body, new byte[(4 - body.Length % 4) % 4]);
			}).ToArray());
			// A three-byte desc section comes first so the reader must skip a section that is not
			// samp.
			return be((short)6, subVersion, "8BIMdesc", 3, new byte[3], "8BIMsamp", samp.Length, samp);
		}

		private string write(string name, byte[] abr)
		{
			Directory.CreateDirectory(m_dir);
			File.WriteAllBytes(Path.Combine(m_dir, name), abr);
			return Path.Combine(m_dir, name);
		}

		private static void pumpUntil(Func<bool> done)
		{
			// Up to 3000 rounds of 10 ms, about 30 seconds, pumping messages so the worker's
			// invokes run; the final assertion fails the test on timeout.
			for (int i = 0; i < 3000 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		private static T child<T>(MainForm form)
		{
			return form.Controls.OfType<T>().Single();
		}

		private static MainForm openForm(params string[] files)
		{
			// Clears the shared set list and restores the thumbnail size and automatic background
			// that other tests change.
			staticsCollector.openedSet.Clear();
			staticsCollector.autoBackize = true;
			BrushCanvas.changeFixSize(80);
			MainForm form = new MainForm(files);
			form.Show();
			pumpUntil(() => form.listBox2.Items.Count == files.Length);
			return form;
		}

		private static Bitmap brushImage(int set, int brush)
		{
			abrViewer.NET.Brush b = (abrViewer.NET.Brush)((SetOfBrushes)staticsCollector.openedSet[set]).brushes[brush];
			// Reads the PNG saved under temp/ for that brush's index.
			return new Bitmap(Application.StartupPath + "/temp/" + b.indexOfBrush + ".png");
		}

		private static void assertBrush(Bitmap img, int w, int h)
		{
			Assert.Equal(new Size(w, h), img.Size);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					Assert.Equal(coverage(x, y), img.GetPixel(x, y).A);
		}

		[Fact]
		public void scanDecodesEveryVersionIntoThumbnails()
		{
			string v1 = write("v1.abr", be((short)1, (short)2, ver12Brush(1, 20, 10, false), ver12Brush(1, 12, 30, true)));
			string v2 = write("v2.abr", be((short)2, (short)2, be((short)1, 14, new byte[14]), ver12Brush(2, 9, 9, true)));
			string v6a = write("v6a.abr", ver6(1, sampled(7, 5, true), sampled(6, 6, false)));
			string v6b = write("v6b.abr", ver6(2, sampled(10, 4, true)));
			MainForm form = openForm(v1, v2, v6a, v6b);

			Assert.Equal(new[] { "v1", "v2", "v6a", "v6b" }, form.listBox2.Items.Cast<string>());
			Assert.Equal("Scanning set 4 of 4", child<StatusBar>(form).Text);
			Assert.Equal(100, child<ProgressBar>(form).Value);
			// Each set holds one brush more than the file's sampled brushes, at index 0 with a 240
			// by 180 image, so decoded brushes start at index 1; the type-1 record in v2 is
			// skipped.
			Assert.Equal(new[] { 3, 2, 3, 2 }, staticsCollector.openedSet.Cast<SetOfBrushes>().Select(s => s.brushes.Count));
			Assert.Equal(10, form.previewCanvas2.Controls.Count);
			Assert.Equal(new Size(240, 180), brushImage(0, 0).Size);
			assertBrush(brushImage(0, 1), 20, 10);
			assertBrush(brushImage(0, 2), 12, 30);
			assertBrush(brushImage(1, 1), 9, 9);
			assertBrush(brushImage(2, 1), 7, 5);
			assertBrush(brushImage(2, 2), 6, 6);
			assertBrush(brushImage(3, 1), 10, 4);
			form.Close();
		}

		[Fact]
		public void viewHighlightsResizesAndRecolours()
		{
			MainForm form = openForm(write("a.abr", ver6(1, sampled(20, 10, false))), write("b.abr", ver6(1, sampled(100, 50, false))));
			form.listBox2.SetSelected(1, true);
			// Selecting set 1 highlights only its two thumbnails, the last two in the grid.
			Assert.Equal(new[] { false, false, true, true }, form.previewCanvas2.Controls.Cast<BrushCanvas>().Select(c => c.isHighl));

			form.Menu.MenuItems[1].MenuItems[0].PerformClick();
			Assert.Equal(Math.Max(1, staticsCollector.panelwidth / 60), staticsCollector.imgPerRow);
			foreach (BrushCanvas c in form.previewCanvas2.Controls)
			{
				Assert.Equal(60, c.Width);
				// Because room is left for the scroll bar, no thumbnail reaches past panelwidth.
				Assert.True(c.Right <= staticsCollector.panelwidth);
			}
			Assert.Equal(new[] { false, false, true, true }, form.previewCanvas2.Controls.Cast<BrushCanvas>().Select(c => c.isHighl));
			form.Width -= 200;
			Assert.Equal(Math.Max(1, staticsCollector.panelwidth / 60), staticsCollector.imgPerRow);
			Assert.Equal(form.previewCanvas2.Width - SystemInformation.VerticalScrollBarWidth, staticsCollector.panelwidth);

			form.setBackground(Color.Red);
			// The background is chosen before c.abr is scanned, so scanFinished must colour that
			// set's brushes too.
			form.scan(new object[] { write("c.abr", ver6(2, sampled(5, 5, false))) });
			pumpUntil(() => form.listBox2.Items.Count == 3);
			Assert.All(form.previewCanvas2.Controls.Cast<BrushCanvas>(), c => Assert.Equal(Color.Red.ToArgb(), c.BackColor.ToArgb()));

			BrushCanvas big = form.previewCanvas2.Controls.Cast<BrushCanvas>().ElementAt(3);
			// OnDoubleClick is protected and is reached by reflection; thumbnail 3 is set b's 100
			// by 50 brush.
			typeof(BrushCanvas).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(big, new object[] { EventArgs.Empty });
			pictContainer window = Application.OpenForms.OfType<pictContainer>().Single();
			Assert.Equal(new Size(100, 50), window.Controls.OfType<PictureBox>().Single().Image.Size);
			window.Close();
			form.Close();
		}

		[Fact]
		public void exportsWriteEveryBrushSelectedSetsAndOneGrid()
		{
			MainForm form = openForm(write("three.abr", ver6(1, sampled(20, 10, false), sampled(9, 9, true))), write("two.abr", ver6(1, sampled(8, 4, false))));
			Action<Action<ExportingProcess>> export = job =>
			{
				child<StatusBar>(form).Text = "";
				form.export(job);
				pumpUntil(() => child<StatusBar>(form).Text == "Export finished.");
				Assert.Equal(100, child<ProgressBar>(form).Value);
			};

			string all = Directory.CreateDirectory(Path.Combine(m_dir, "all")).FullName;
			export(ep => ep.immaginizza(all));
			// Names join the set name with a running index across all sets, so the second set's
			// brushes are 3 and 4.
			string[] names = { "three_0.png", "three_1.png", "three_2.png", "two_3.png", "two_4.png" };
			Assert.Equal(names, Directory.GetFiles(all).Select(Path.GetFileName).OrderBy(n => n));
			Assert.Equal(File.ReadAllBytes(Application.StartupPath + "/temp/" + ((abrViewer.NET.Brush)((SetOfBrushes)staticsCollector.openedSet[1]).brushes[1]).indexOfBrush + ".png"),
				File.ReadAllBytes(Path.Combine(all, "two_4.png")));

			string selected = Directory.CreateDirectory(Path.Combine(m_dir, "selected")).FullName;
			form.listBox2.SetSelected(1, true);
			export(ep => ep.immaginizza_selected(selected));
			// Numbering restarts at 0 when only the selected sets are exported.
			Assert.Equal(new[] { "two_0.png", "two_1.png" }, Directory.GetFiles(selected).Select(Path.GetFileName).OrderBy(n => n));

			string grid = Path.Combine(m_dir, "grid.png");
			export(ep => ep.gigantizza(grid));
			// Rows needed for 5 thumbnails, rounded up; e.g. 3 per row gives (5 + 2) / 3 = 2.
			int rows = (5 + staticsCollector.imgPerRow - 1) / staticsCollector.imgPerRow;
			using (Bitmap img = new Bitmap(grid))
			{
				// The image is one pixel larger each way; column 0 is expected gray while the
				// pixel inside takes the background colour.
				Assert.Equal(new Size(staticsCollector.imgPerRow * BrushCanvas.fix_W + 1, rows * BrushCanvas.fix_H + 1), img.Size);
				Assert.Equal(Color.Gray.ToArgb(), img.GetPixel(0, 1).ToArgb());
				Assert.Equal(staticsCollector.backgroundColor.ToArgb(), img.GetPixel(1, 1).ToArgb());
			}
			form.Close();
		}

		[Fact]
		public void collectionsMenuScansTheClickedFolder()
		{
			// This folder lies beside the executable and outlives a run, so it is emptied first.
			if (Directory.Exists(m_collectionDir))
				Directory.Delete(m_collectionDir, true);
			// Makes write put the files in the folder that the Two sets collection names.
			m_dir = m_collectionDir;
			write("x.abr", ver6(1, sampled(4, 4, false)));
			write("y.abr", ver6(1, sampled(4, 4, false)));
			MainForm form = openForm();
			MethodInfo popup = typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance);
			MenuItem collections = form.Menu.MenuItems[2];
			// OnPopup is protected and is called by reflection; the items are checked only after
			// it runs.
			popup.Invoke(collections, new object[] { EventArgs.Empty });
			Assert.Equal(new[] { "Two sets", "More" }, collections.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			MenuItem more = collections.MenuItems[1];
			popup.Invoke(more, new object[] { EventArgs.Empty });
			Assert.Equal(new[] { "Missing" }, more.MenuItems.Cast<MenuItem>().Select(m => m.Text));

			// Missing's folder does not exist, so only the two sets from the second click get
			// listed.
			more.MenuItems[0].PerformClick();
			collections.MenuItems[0].PerformClick();
			pumpUntil(() => form.listBox2.Items.Count == 2);
			Assert.Equal(new[] { "x", "y" }, form.listBox2.Items.Cast<string>().OrderBy(n => n));
			form.Close();
		}

		[Fact]
		public void stopEndsRunningScan()
		{
			// Forty large sets keep the scan busy long enough for Stop to arrive partway through.
			string[] files = Enumerable.Range(0, 40).Select(i => write(i + ".abr", ver6(1, sampled(300, 300, false)))).ToArray();
			staticsCollector.openedSet.Clear();
			MainForm form = new MainForm(files);
			form.Show();
			pumpUntil(() => child<StatusBar>(form).Text.StartsWith("Scanning set"));
			// Stop blocks until the worker ends, so the results can be checked right after.
			form.Menu.MenuItems[0].MenuItems[4].PerformClick();

			Assert.Equal("Stopped.", child<StatusBar>(form).Text);
			Assert.InRange(form.listBox2.Items.Count, 1, 39);
			// Every set here has two thumbnails, so the grid matches exactly the sets that were
			// listed.
			Assert.Equal(form.listBox2.Items.Count * 2, form.previewCanvas2.Controls.Count);
			form.Close();
		}
	}
}
