/*
 * Reads XML attributes as strings, integers, booleans, doubles or decimals, returning the caller's
 * default instead of throwing when the node, attribute or conversion fails. The typed readers all
 * go through SafeAttribString with an empty default. A missing attribute therefore becomes an
 * empty string that fails to parse and yields the typed default.
 */
using System;
using System.Xml;

namespace abrViewer.NET
{
	public class XmlAttributeReader
	{
		public XmlAttributeReader()
		{
		}

		public static string SafeAttribString(XmlNode pobjNode,
			string pstrAttribName, string pstrDefault)
		{
			try
			{
				if (pobjNode == null)
				{
					throw new Exception("XML Node is invalid.");
				}
				// A missing attribute makes GetNamedItem return null, so reading Value throws and
				// the catch returns the default.
				if (pobjNode.Attributes.GetNamedItem(pstrAttribName).Value ==
					null)
				{
					throw new
						Exception("The field '" + pstrAttribName + "' was not returned from the database.");
				}
				return pobjNode.Attributes.GetNamedItem(pstrAttribName).Value;
			}
			catch (Exception)
			{
				return pstrDefault;
			}
		}

		public static int SafeAttribInteger(XmlNode pobjNode,
			string pstrAttribName, int pintDefault)
		{
			try
			{
				string retVal =
					SafeAttribString(pobjNode, pstrAttribName, "");
				// Parsing follows the current culture; text such as "abc" or an overflowing number
				// falls back to the default.
				int intVal = int.Parse(retVal);
				return intVal;
			}
			catch
			{
				return pintDefault;
			}
		}

		public static bool SafeAttribBoolean(XmlNode pobjNode,
			string pstrAttribName, bool pblnDefault)
		{
			try
			{
				string retVal =
					SafeAttribString(pobjNode, pstrAttribName, "");
				return (Convert.ToBoolean(retVal));
			}
			catch
			{
				return pblnDefault;
			}
		}

		public static double SafeAttribDouble(XmlNode pobjNode,
			string pstrAttribName, double pdblDefault)
		{
			try
			{
				string retVal =
					SafeAttribString(pobjNode, pstrAttribName, "");
				double dblVal = double.Parse(retVal);
				return dblVal;
			}
			catch (Exception)
			{
				return pdblDefault;
			}
		}

		public static decimal SafeAttribDecimal(XmlNode pobjNode,
			string pstrAttribName, decimal pDefault)
		{
			try
			{
				string retVal =
					SafeAttribString(pobjNode, pstrAttribName, "");
				decimal dblVal = decimal.Parse(retVal);
				return dblVal;
			}
			catch (Exception)
			{
				return pDefault;
			}
		}
	}
}
