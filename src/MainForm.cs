/*
 * Main window with the list of opened brush sets on the left, a scrolling grid of thumbnails
 * filling the rest, and a progress bar and status bar below. Scans and exports run on one
 * background worker thread at a time, started by runThread and stopped through the shared
 * m_EventStop and m_EventStopped events. The worker is given this form, and the public delegates
 * set in the constructor update the bars, end a scan or announce an export. scanFinished lists
 * newly scanned sets from staticsCollector.openedSet, and showBrushes rebuilds the grid from the
 * listed sets only, so the list box count marks where finished sets end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace abrViewer.NET
{
	public class MainForm : Form
	{
		public Panel previewCanvas2 = new Panel();
		public ListBox listBox2 = new ListBox();
		/// <summary>
		/// Takes a status message and a percentage; the percentage is truncated to an int and must
		/// lie in the progress bar's range, 0 to 100 by default, or setting Value throws.
		/// </summary>
		public Action<string, double> m_DelegateAddString;
		public MethodInvoker m_DelegateThreadFinished;
		public MethodInvoker m_DelegateExportFinished;
		private StatusBar statusBar1 = new StatusBar();
		private ProgressBar progressBar1 = new ProgressBar();
		/// <summary>
		/// Shared with each worker: stop sets this one to ask the job to end, and runThread resets
		/// both before every job.
		/// </summary>
		private ManualResetEvent m_EventStop = new ManualResetEvent(false);
		private ManualResetEvent m_EventStopped = new ManualResetEvent(false);
		private Thread m_WorkerThread;

		public MainForm(string[] filesToScan)
		{
			Text = "abrViewer.NET";
			ClientSize = new Size(800, 600);
			Color c = staticsCollector.brushColor;
			// The automatic background is the brush colour inverted per channel, e.g. a brush of
			// (255, 0, 0) gets a background of (0, 255, 255).
			if (staticsCollector.autoBackize)
				staticsCollector.backgroundColor = Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B);

			previewCanvas2.Dock = DockStyle.Fill;
			previewCanvas2.AutoScroll = true;
			previewCanvas2.Resize += (s, e) =>
			{
				// Rebuilds only when the number of thumbnails per row changes, so a resize that
				// keeps the same column count keeps the existing controls.
				if (imgPerRow(panelWidth()) != staticsCollector.imgPerRow)
					showBrushes();
			};
			listBox2.Dock = DockStyle.Left;
			listBox2.Width = 160;
			listBox2.SelectionMode = SelectionMode.MultiExtended;
			listBox2.SelectedIndexChanged += highlightSets;
			progressBar1.Dock = DockStyle.Bottom;
			// Docking is laid out from the last control added to the first, so the status and
			// progress bars take the bottom, the list box the left, and the canvas fills what is
			// left.
			Controls.AddRange(new Control[] { previewCanvas2, listBox2, progressBar1, statusBar1 });

			m_DelegateAddString = (message, percent) =>
			{
				statusBar1.Text = message;
				progressBar1.Value = (int)percent;
			};
			m_DelegateThreadFinished = scanFinished;
			m_DelegateExportFinished = () => statusBar1.Text = "Export finished.";

			Menu = new MainMenu(new MenuItem[] {
				new MenuItem("&File", new MenuItem[] {
					new MenuItem("&Open...", openSets),
					new MenuItem("Export all as PNG...", (s, e) => exportToFolder((ep, folder) => ep.immaginizza(folder))),
					new MenuItem("Export selected sets as PNG...", (s, e) => exportToFolder((ep, folder) => ep.immaginizza_selected(folder))),
					new MenuItem("Export as one image...", exportOneImage),
					new MenuItem("&Stop", stop),
					new MenuItem("E&xit", (s, e) => Close()) }),
				new MenuItem("&View", new MenuItem[] {
					new MenuItem("Small thumbnails", (s, e) => resizeThumbnails(60)),
					new MenuItem("Medium thumbnails", (s, e) => resizeThumbnails(80)),
					new MenuItem("Large thumbnails", (s, e) => resizeThumbnails(120)),
					new MenuItem("Background colour...", chooseBackground) }),
				new CollectionMenuItem(CollectionNode.load(Application.StartupPath + "/collections.xml"), collectionClicked) });
			// Scanning waits for the first Shown event so the form's window handle exists before
			// the worker starts invoking it.
			if (filesToScan.Length > 0)
				Shown += (s, e) => scan(filesToScan);
		}

		internal void scan(object[] files)
		{
			runThread(new ScanningProcess(m_EventStop, m_EventStopped, files, this).scanniamoli);
		}

		internal void export(Action<ExportingProcess> job)
		{
			runThread(() => job(new ExportingProcess(m_EventStop, m_EventStopped, this)));
		}

		private void runThread(ThreadStart work)
		{
			//one job at a time: a second one would share the temp/ counter and the sets
			if (m_WorkerThread != null && m_WorkerThread.IsAlive)
			{
				statusBar1.Text = "Wait for the running job to end, or stop it.";
				return;
			}
			// Clearing both events keeps a stop request left over from an earlier job from ending
			// the new one at once.
			m_EventStop.Reset();
			m_EventStopped.Reset();
			m_WorkerThread = new Thread(work);
			// A background thread does not keep the process alive after the window closes.
			m_WorkerThread.IsBackground = true;
			m_WorkerThread.Start();
		}

		private void stop(object sender, EventArgs e)
		{
			m_EventStop.Set();
			//the worker still Invokes this form while it stops, so keep the messages moving
			while (m_WorkerThread != null && !m_WorkerThread.Join(50))
				Application.DoEvents();
			// Sets finished before the stop are listed and drawn just as when a scan ends on its
			// own.
			scanFinished();
			statusBar1.Text = "Stopped.";
		}

		private void scanFinished()
		{
			// Starts at the current list count, so only sets added since the last call are listed;
			// e.g. with 2 listed and 4 opened, sets 2 and 3 are added.
			for (int s = listBox2.Items.Count; s < staticsCollector.openedSet.Count; s++)
			{
				SetOfBrushes sob = (SetOfBrushes)staticsCollector.openedSet[s];
				listBox2.Items.Add(sob.fileName);
				//the background may have been chosen while the set was scanned
				foreach (Brush b in sob.brushes)
					b.backColor = staticsCollector.backgroundColor;
			}
			showBrushes();
		}

		private void showBrushes()
		{
			staticsCollector.panelwidth = panelWidth();
			staticsCollector.imgPerRow = imgPerRow(staticsCollector.panelwidth);
			// AutoScrollPosition is negative once scrolled, so adding it places the new controls
			// in the same scrolled frame as the old ones.
			Point origin = previewCanvas2.AutoScrollPosition;
			previewCanvas2.SuspendLayout();
			// Disposing a child also removes it from Controls, so index 0 is always the next one
			// left.
			while (previewCanvas2.Controls.Count > 0)
				previewCanvas2.Controls[0].Dispose();
			int k = 0;
			//only the listed sets: a running scan may be adding the next one
			for (int s = 0; s < listBox2.Items.Count; s++)
			{
				SetOfBrushes sob = (SetOfBrushes)staticsCollector.openedSet[s];
				foreach (Brush b in sob.brushes)
				{
					// Thumbnails fill rows left to right; with 3 per row, thumbnail k = 4 sits at
					// column 4 % 3 = 1 and row 4 / 3 = 1, i.e. at (fix_W, fix_H) plus the scroll
					// offset.
					previewCanvas2.Controls.Add(new BrushCanvas(origin.X + k % staticsCollector.imgPerRow * BrushCanvas.fix_W,
						origin.Y + k / staticsCollector.imgPerRow * BrushCanvas.fix_H, b.indexOfBrush, b.backColor, b.isHighlighted, sob.index));
					k++;
				}
			}
			previewCanvas2.ResumeLayout();
		}

		//room is always left for the vertical scroll bar, so a row does not change when it appears
		private int panelWidth()
		{
			return previewCanvas2.Width - SystemInformation.VerticalScrollBarWidth;
		}

		private static int imgPerRow(int panelwidth)
		{
			// At least one per row, even when the panel is narrower than a thumbnail or its width
			// is negative; e.g. 500 / 80 gives 6.
			return Math.Max(1, panelwidth / BrushCanvas.fix_W);
		}

		private void highlightSets(object sender, EventArgs e)
		{
			// The flag is stored on each brush so that a later rebuild by showBrushes keeps the
			// highlight.
			for (int s = 0; s < listBox2.Items.Count; s++)
				foreach (Brush b in ((SetOfBrushes)staticsCollector.openedSet[s]).brushes)
					b.isHighlighted = listBox2.GetSelected(s);
			foreach (BrushCanvas bc in previewCanvas2.Controls)
			{
				// setIndex counts sets from 1, while list box positions count from 0.
				bc.isHighl = listBox2.GetSelected(bc.setIndex - 1);
				bc.Invalidate();
			}
		}

		private void resizeThumbnails(int width)
		{
			// The size changes first because showBrushes reads fix_W for both the per-row count
			// and the positions.
			BrushCanvas.changeFixSize(width);
			showBrushes();
		}

		private void chooseBackground(object sender, EventArgs e)
		{
			ColorDialog dialog = new ColorDialog { Color = staticsCollector.backgroundColor };
			if (dialog.ShowDialog() == DialogResult.OK)
				setBackground(dialog.Color);
		}

		internal void setBackground(Color color)
		{
			staticsCollector.backgroundColor = color;
			staticsCollector.autoBackize = false;
			//only the listed sets: a running scan may be adding the next one, which scanFinished colours
			for (int s = 0; s < listBox2.Items.Count; s++)
				foreach (Brush b in ((SetOfBrushes)staticsCollector.openedSet[s]).brushes)
					b.backColor = color;
			showBrushes();
		}

		private void openSets(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog { Filter = "Brush sets (*.abr)|*.abr", Multiselect = true };
			if (dialog.ShowDialog() == DialogResult.OK)
				scan(dialog.FileNames);
		}

		private void exportToFolder(Action<ExportingProcess, string> job)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
				export(ep => job(ep, dialog.SelectedPath));
		}

		private void exportOneImage(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog { Filter = "PNG image (*.png)|*.png" };
			if (dialog.ShowDialog() == DialogResult.OK)
				export(ep => ep.gigantizza(dialog.FileName));
		}

		private void collectionClicked(object sender, CollectionMenuItemClickedEventArgs e)
		{
			// A collection whose folder is missing, or whose path is empty, is ignored without a
			// message.
			if (Directory.Exists(e.node.CollectionPath))
				scan(Directory.GetFiles(e.node.CollectionPath, "*.abr"));
		}
	}
}
