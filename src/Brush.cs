/*
 * Holds one brush's background color, index and highlight flag together.
 */
using System.Drawing;

namespace abrViewer.NET
{
	public class Brush
	{		
		public Color backColor;
		public int indexOfBrush;
		public bool isHighlighted;
		
		public Brush(Color bc,int indx)
		{
			backColor=bc;
			indexOfBrush=indx;
		}
	}
}
