/*
 * Holds one loaded brush file: its path, its name without extension taken from that path, an
 * index, and an initially empty brush list.
 */
using System.Collections;

namespace abrViewer.NET
{	
	public class SetOfBrushes
	{
		public string fileName;
		public string filePath;
		public int index;
		public ArrayList brushes=new ArrayList();
		
		public SetOfBrushes(string in_filePath)
		{
			filePath=in_filePath;
			fileName=System.IO.Path.GetFileNameWithoutExtension(in_filePath);
		}
	}
}
