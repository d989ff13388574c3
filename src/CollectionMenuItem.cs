/*
 * Builds a menu tree over CollectionNode objects whose children are filled in only when opened.
 * Each item shows its node's CollectionName and gets a placeholder child when the node has
 * sub-collections, so it opens as a submenu. On Popup, the item replaces its children with one
 * item per sub-collection. Clicks are forwarded as CollectionMenuItemClicked events carrying the
 * item's node.
 */
using System;
using System.Windows.Forms;


namespace abrViewer.NET
{	
	public class CollectionMenuItem : MenuItem
	{
		private CollectionNode _myCollectionNode;
		/// <summary>
		/// The handler is kept so that child items built in LoadSubCollections subscribe to the
		/// same handler.
		/// </summary>
		private CollectionMenuItemClickHandler _myOnCollectionMenuItemClick;
		public event CollectionMenuItemClickHandler CollectionMenuItemClicked;
		
		public CollectionNode Node
		{
			get {return _myCollectionNode;}
		}
		
		public CollectionMenuItem (CollectionNode cn, CollectionMenuItemClickHandler mc)
			{
				_myCollectionNode = cn;
				_myOnCollectionMenuItemClick = mc;
				this.Click +=new EventHandler(MenuItem_OnClick);
				this.Popup +=new EventHandler(MenuItem_OnPopup);
				this.CollectionMenuItemClicked += _myOnCollectionMenuItemClick;
				this.Text = _myCollectionNode.CollectionName;
				// The placeholder child makes this item a submenu, so Popup can fire before any
				// real children exist.
				if (cn.SubCollectionCount > 0)
				{
					new FakeMenuItem(this);
				}
			}
			
			protected void OnCollectionMenuItemClicked(CollectionMenuItemClickedEventArgs e)
			{
				if(CollectionMenuItemClicked != null)
				{
					CollectionMenuItemClicked(new object(),e);
				}
			}
			
			private void MenuItem_OnClick(object sender, System.EventArgs e)
			{
				CollectionMenuItem tmpcmi = (CollectionMenuItem)sender;
				CollectionMenuItemClickedEventArgs args = new CollectionMenuItemClickedEventArgs(tmpcmi._myCollectionNode);
				this.OnCollectionMenuItemClicked(args);
			}
			
			private void MenuItem_OnPopup(object sender, System.EventArgs e)
			{
				CollectionMenuItem main_cmi = (CollectionMenuItem)sender;
				// Clearing first drops the placeholder and any items from an earlier popup, so
				// reopening does not duplicate entries.
				main_cmi.MenuItems.Clear();
				main_cmi.LoadSubCollections();
			}
			
			private void LoadSubCollections()
			{
				
				// Walks the sibling chain from FirstCollection through NextCollection until null;
				// a node with no sub-collections adds nothing.
				for(CollectionNode curr_node = _myCollectionNode.FirstCollection;curr_node!=null;curr_node=curr_node.NextCollection)
				{
					CollectionMenuItem tmp_cmi = new CollectionMenuItem(curr_node,_myOnCollectionMenuItemClick);
					
					if(curr_node.SubCollectionCount > 0)
					{
						new FakeMenuItem(tmp_cmi);
					}
					
					this.MenuItems.Add(tmp_cmi);
				}
			}
	}
	
	public class FakeMenuItem : MenuItem
		{
			public FakeMenuItem(MenuItem parent)
			{
				parent.MenuItems.Add(this);
			}
		}
}
