using System;
using System.Drawing;
using System.Windows.Forms;

namespace abrViewer.NET
{
	public class pictContainer : Form
	{
		//the brush at its full size on its back colour, scrolling when larger than the window
		public pictContainer(Image image, Color backColor)
		{
			Text = "abrViewer.NET";
			BackColor = backColor;
			AutoScroll = true;
			// The window opens at most 800x600; a larger image scrolls.
			ClientSize = new Size(Math.Min(image.Width, 800), Math.Min(image.Height, 600));
			Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.AutoSize });
		}
	}
}
