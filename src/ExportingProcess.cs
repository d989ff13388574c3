using System;

using System.Drawing;

using System.Threading;
using System.IO;
using System.Drawing.Imaging;

namespace abrViewer.NET
{	
	public class ExportingProcess
	{
		//very important member variables
		private ManualResetEvent m_EventStop;
		private ManualResetEvent m_EventStopped;
		private MainForm m_form;
		
		public ExportingProcess(ManualResetEvent eventStop, ManualResetEvent eventStopped, MainForm form)
		{
			m_EventStop=eventStop;
			m_EventStopped=eventStopped;
			m_form=form;
		}
		
		/// <summary>
		/// Stopping early disposes the drawing objects, signals m_EventStopped and never sends the
		/// finished message.
		/// </summary>
		public void gigantizza(string path)
		//draws every preview canvas into one big grid image and saves it as png
		{
			//temporary variables for use in the inner loops
			string message;
			double percent;
			
			//calculate the image height parameter
			double H=(double)staticsCollector.getBrushCount()/staticsCollector.imgPerRow;
			int H_image=staticsCollector.getBrushCount()/staticsCollector.imgPerRow;
			if(H-H_image>0)
				H_image++;
			
			//crate canvas where rows are staticsCollector.imgPerRow wide and
			//H_image high. It means we have staticsCollector.imgPerRow*H_image brushes
			
			//create a graphics objct on it
			Image pic=new Bitmap(staticsCollector.imgPerRow*BrushCanvas.fix_W+1,H_image*BrushCanvas.fix_H+1);
			Graphics g=Graphics.FromImage(pic);
			
			//itaration variables
			int l=0;
			int c=0;
			int k=0;
			//pen for lines drawing
			Pen lines=new Pen(Color.Gray,1);
			Image drawImg;
			int x;
			int y;
			//*********heart of the algorithm***********
			foreach(BrushCanvas singleCanvas in m_form.previewCanvas2.Controls)
			{	
				
				//invoke GUI events
				message="Generating image...";
				// Reports progress before drawing cell l. The first of 4 brushes shows 25.
				percent=Math.Round(((double)(l+1)/staticsCollector.getBrushCount())*100);
				m_form.Invoke(m_form.m_DelegateAddString,new object[]{message,percent});
				//end of GUI invokings
				
				//the canvases and their images belong to the GUI thread, which paints them: read and draw them there
				m_form.Invoke((System.Windows.Forms.MethodInvoker)delegate
				{
					drawImg=singleCanvas.Image;
					
					// These offsets centre the image in its cell of fix_W by fix_H.
					x=BrushCanvas.fix_W/2-drawImg.Width/2;
					y=BrushCanvas.fix_H/2-drawImg.Height/2;
					//draw the containers
					using(SolidBrush back=new SolidBrush(singleCanvas.BackColor))
						g.FillRectangle(back,k*BrushCanvas.fix_W,c*BrushCanvas.fix_H,BrushCanvas.fix_W,BrushCanvas.fix_H);
					//draws the sketchy line
					g.DrawRectangle(lines,k*BrushCanvas.fix_W,c*BrushCanvas.fix_H,BrushCanvas.fix_W,BrushCanvas.fix_H);
					//draws brush image at the center of the corresponding container
					g.DrawImage(drawImg,k*BrushCanvas.fix_W+x,c*BrushCanvas.fix_H+y,drawImg.Width,drawImg.Height);
				});
				
				//see if the event "stop" has been received. If yes exit working thread
				if(m_EventStop.WaitOne(0,true))
				{
					g.Dispose();
					pic.Dispose();
					lines.Dispose();
					m_EventStopped.Set();
					return;
				}
				//end of column or end of row?
				if(k<(staticsCollector.imgPerRow-1))
					k++;		//end of column
				else
				{
					k=0;		//end of row
					c++;
				}
				l++;
			}
			//**********end of the process************
			
			//save the final result
			pic.Save(path,ImageFormat.Png);
			g.Dispose();
			pic.Dispose();
			lines.Dispose();
			
			//invoke message to the MainForm
			m_form.Invoke(m_form.m_DelegateExportFinished);
		}
		
		public void immaginizza(string pathfold)
		{
			//temporary variables for use in the inner loops
			string message;
			double percent=1;
			
			//parse all brushes (in all loaded .abr files) and save them in .png
			int k=0;
			foreach(SetOfBrushes tmp in staticsCollector.openedSet)
			{
				foreach(Brush singleBrush in tmp.brushes)
				{
					//invoke GUI events
					message="Exporting image "+(k+1)+" of "+staticsCollector.getBrushCount();
					percent=Math.Round(((double)(k+1)/staticsCollector.getBrushCount())*100);
					m_form.Invoke(m_form.m_DelegateAddString,new object[]{message,percent});
					//end of GUI invokings
					
					//the bitmap was saved to temp using index, copied to destination using filename
					string tempFileName=System.Windows.Forms.Application.StartupPath + "/temp/"+singleBrush.indexOfBrush+".png";
					File.Copy(tempFileName,pathfold+"/"+tmp.fileName+"_"+k+".png",true);
					
					//see if the event "stop" has been received. If yes exit working thread
					if(m_EventStop.WaitOne(0,true))
					{
						m_EventStopped.Set();
						return;
					}
					k++;
					//end of the common part
				}
			}//end of set file iterations
			
			//invoke message to the MainForm
			m_form.Invoke(m_form.m_DelegateExportFinished);
		}
		
		public void immaginizza_selected(string pathfold)
		{
			//temporary variables for use in the inner loops
			string message;
			double percent=1;
			
			//total number of brushes to export
			int BrushesToExport=0;
			// Each selected index is used as an index into openedSet, so the rows of listBox2 must
			// match the order of openedSet.
			foreach(int s in m_form.listBox2.SelectedIndices)
			{	
				var sb=(SetOfBrushes)staticsCollector.openedSet[s];
				BrushesToExport+=sb.brushes.Count;
			}
			
			//come prima ma stavolta itero attraverso i selezionati
			int k=0;
			foreach(int s in m_form.listBox2.SelectedIndices)
			{
				var tmp=(SetOfBrushes)staticsCollector.openedSet[s];
				foreach(Brush singleBrush in tmp.brushes)
				{
					//invoke GUI events
					message="Exporting image "+(k+1)+" of "+BrushesToExport;
					percent=Math.Round(((double)(k+1)/BrushesToExport)*100);
					m_form.Invoke(m_form.m_DelegateAddString,new object[]{message,percent});
					//end of GUI invokings
					
					//copy the bitmap saved in the temp/ folder under its brush index
					string tempFileName=System.Windows.Forms.Application.StartupPath + "/temp/"+singleBrush.indexOfBrush+".png";
					File.Copy(tempFileName,pathfold+"/"+tmp.fileName+"_"+k+".png",true);
					
					//see if the event "stop" has been received. If yes exit working thread
					if(m_EventStop.WaitOne(0,true))
					{
						m_EventStopped.Set();
						return;
					}
					k++;
					//end of the common part
				}
			}//end of set file iterations
			
			//invoke message to the MainForm
			m_form.Invoke(m_form.m_DelegateExportFinished);
		}
	}
}
