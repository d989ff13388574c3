using System;
using System.Windows.Forms;

namespace abrViewer.NET
{	
	public class CollectionMenuItemClickedEventArgs : EventArgs
		{
			public readonly CollectionNode node;
			
			public CollectionMenuItemClickedEventArgs(CollectionNode cn)
			{
				node = cn;
			}
		}
}
