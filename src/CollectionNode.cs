/*
 * Wraps one element of an XML collections tree and exposes its name and folder attributes and its
 * child collection elements; load reads a whole file and wraps its root. A tree is walked with
 * FirstCollection, then NextCollection repeatedly until it returns null, because wrap turns a
 * missing node into null rather than an empty wrapper.
 */
using System.Windows.Forms;
using System.Xml;

namespace abrViewer.NET
{
	public class CollectionNode
	{
		private XmlNode _myNode;

		public CollectionNode(XmlNode node)
		{
			_myNode = node;
		}

		//the root element of a collections file is itself a collection
		public static CollectionNode load(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			return new CollectionNode(doc.DocumentElement);
		}

		public string CollectionName
		{
			get { return XmlAttributeReader.SafeAttribString(_myNode, "name", ""); }
		}

		//the folder of brush sets, where a leading StartupPath stands for the program's folder
		public string CollectionPath
		{
			get
			{
				string path = XmlAttributeReader.SafeAttribString(_myNode, "path", "");
				if (path.StartsWith(GlobalConstants.StartupPathPrefix))
					path = Application.StartupPath + path.Substring(GlobalConstants.StartupPathPrefix.Length);
				return path;
			}
		}

		public int SubCollectionCount
		{
			// Counts only direct children named collection, not deeper descendants.
			get { return _myNode.SelectNodes("collection").Count; }
		}

		public CollectionNode FirstCollection
		{
			get { return wrap(_myNode.SelectSingleNode("collection")); }
		}

		public CollectionNode NextCollection
		{
			// Searches only the siblings after this element, so the last child of its parent
			// yields null.
			get { return wrap(_myNode.SelectSingleNode("following-sibling::collection")); }
		}

		private static CollectionNode wrap(XmlNode node)
		{
			return node == null ? null : new CollectionNode(node);
		}
	}
}
