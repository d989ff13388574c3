/*
 * Holds application-wide settings and the list of opened brush sets as static fields, shared by
 * every caller. getBrushCount resets its counter and totals the brushes across all sets in
 * openedSet on each call.
 */
using System;
using System.Drawing;
using System.Collections;

namespace abrViewer.NET
{
	public class staticsCollector
	{
		public static Color backgroundColor;
		public static Color brushColor=Color.Black;
		public static bool autoBackize=true;
		private static int brushCount=0;
		public static int panelwidth;
		public static int imgPerRow;
		public static int noCols;
		public static int counter=0;
		public static bool sostituisci = false;
		public static ArrayList openedSet = new ArrayList();
	
		public staticsCollector()
		{
		}

		public static int getBrushCount()
		{
			brushCount=0;
			foreach(SetOfBrushes sob in openedSet)
			{
				foreach(Brush b in sob.brushes)
				{
					brushCount++;
				}
			}

			return brushCount;
		}
	}
}
