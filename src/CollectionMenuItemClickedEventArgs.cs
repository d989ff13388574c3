/*
 * Defines the handler signature and event data for collection menu clicks; the args carry the
 * clicked CollectionNode as a read-only field.
 */
using System;
using System.Windows.Forms;

namespace abrViewer.NET
{	
	public delegate void CollectionMenuItemClickHandler(object sender, CollectionMenuItemClickedEventArgs e);

	public class CollectionMenuItemClickedEventArgs : EventArgs
		{
			public readonly CollectionNode node;
			
			public CollectionMenuItemClickedEventArgs(CollectionNode cn)
			{
				node = cn;
			}
		}
}
