/*
 * Shows one brush thumbnail as a fixed-size picture box: it loads the brush's PNG from the temp
 * folder and shrinks it to fit an inner area 10 pixels smaller than the box. Clicking a canvas
 * clears selection and highlight on every sibling and selects this one. Painting then draws a blue
 * frame with the original size, or an inverse-color frame when highlighted. Double-clicking opens
 * the unscaled image in a pictContainer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace abrViewer.NET
{

	public class BrushCanvas:PictureBox
	{		
		/// <summary>
		/// Shared box size; the height is always three quarters of the width, so 80 gives 60.
		/// </summary>
		public static int fix_W=80;
		public static int fix_H=(int)Math.Round(fix_W*0.75);
		private int origImgW;
		private int origImgH;
		private Image origImg;
		/// <summary>
		/// The inner fit area is taken from fix_W and fix_H when the canvas is built, so
		/// changeFixSize affects only canvases created afterwards.
		/// </summary>
		private int fix_iW=fix_W-10;
		private int fix_iH=fix_H-10;
		public int brushIndex;
		public int setIndex;
		public bool selected;
		public bool isHighl;
		private System.Drawing.Color m_backColor;
		private System.Drawing.Font fn = new System.Drawing.Font("Verdana", 7);

		public BrushCanvas(int m_left, int m_top,int k, Color backCol, bool isHighlight,int in_setIndex)
		{
			this.SetStyle(ControlStyles.UserPaint | 
										ControlStyles.ResizeRedraw|
										ControlStyles.SupportsTransparentBackColor |
										ControlStyles.AllPaintingInWmPaint |
										ControlStyles.DoubleBuffer,true);
			brushIndex=k;
			setIndex=in_setIndex;
			isHighl=isHighlight;
			m_backColor=backCol;
			origImg=Image.FromFile(Application.StartupPath+"/temp/"+brushIndex.ToString()+".png");
			origImgW=origImg.Width;
			origImgH=origImg.Height;
			this.Width=fix_W;
			this.Height=fix_H;
			this.Image=origImg;
			double scDim,scDimy;
			
			// Width-bound fit: a 140x40 image in the 70x50 area gets perc 50, giving 70x20. Images
			// already within both limits stay unscaled.
			if(origImg.Width>fix_iW && origImg.Height<=fix_iH)
			{
				double perc=(double)fix_iW/origImg.Width*100;
				scDim=fix_iW;
				scDimy=Math.Round((origImg.Height/100d)*perc);
				if (scDim<1)
					scDim=1;
				if (scDimy<1)
					scDimy=1;
				this.Image = new Bitmap(origImg, (int)scDim, (int)scDimy);
			}
			if(origImg.Height>fix_iH && origImg.Width<=fix_iW)
			{
				double perc=(double)fix_iH/origImg.Height*100;
				scDim=Math.Round((origImg.Width/100d)*perc);
				scDimy=fix_iH;
				if (scDim<1)
					scDim=1;
				if (scDimy<1)
					scDimy=1;
				this.Image = new Bitmap(origImg, (int)scDim, (int)scDimy);
			}
			// When both sides are too big, the ratio test picks the binding side; e.g. 200x100 has
			// 0.5, below 50/70, so it is width-bound and scales to 70x35.
			if(origImg.Width>fix_iW && origImg.Height>fix_iH)
			{
				if((double)origImg.Height/origImg.Width>(double)fix_iH/fix_iW)
				{
					double perc=(double)fix_iH/origImg.Height*100;
					scDim=Math.Round((origImg.Width/100d)*perc);
					scDimy=fix_iH;
				}
				else
				{
					double perc=(double)fix_iW/origImg.Width*100;
					scDim=fix_iW;
					scDimy=Math.Round((origImg.Height/100d)*perc);
				}
				if (scDim<1)
					scDim=1;
				if (scDimy<1)
					scDimy=1;
				this.Image = new Bitmap(origImg, (int)scDim, (int)scDimy);
			}
			this.Top=m_top;
			this.Left=m_left;
			this.SizeMode=PictureBoxSizeMode.CenterImage;
			this.BorderStyle=BorderStyle.FixedSingle;
			this.BackColor = backCol;
		}

		public void clean()
		{
			this.Invalidate ();
		}

		public static void changeFixSize(int w)
		{
			fix_W=w;
			fix_H=(int)Math.Round(fix_W*0.75);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick (e);
			// Every control in the parent must be a BrushCanvas, since the loop casts each one.
			foreach(BrushCanvas b in this.Parent.Controls)
			{
				b.selected=false;
				b.isHighl=false;
				b.Invalidate();
			}
			selected=true;
			this.Invalidate();
			this.Parent.Focus();
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick (e);
			pictContainer pc = new pictContainer(origImg,m_backColor);
			pc.Show();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			this.Parent.Focus();
		}
		private void InitializeComponent()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			

			if(selected)
			{
				using (Pen frame = new Pen(Color.Blue, 2))
					e.Graphics.DrawRectangle(frame, 0, 0, this.Width-2, this.Height-2);
				// The blue label background is sized from the measured widths of both numbers plus
				// 8 pixels for the separator.
				e.Graphics.FillRectangle(Brushes.Blue, 5, 5, e.Graphics.MeasureString(origImgW.ToString(),fn).Width + e.Graphics.MeasureString(origImgH.ToString(),fn).Width + 8, 12);
				e.Graphics.DrawString(origImgW.ToString()+"; "+origImgH.ToString(), fn, Brushes.White, 5, 5);
			}

			if(isHighl)
			{
				Color col = this.BackColor;
				// Inverts each channel so the frame contrasts with the background; for example,
				// white gives black.
				Color diffColor=Color.FromArgb(255-col.R,255-col.G,255-col.B);
				using (Pen frame = new Pen(diffColor, 2))
					e.Graphics.DrawRectangle(frame, 3, 3, this.Width-8, this.Height-8);
			}
		}
	}
}
