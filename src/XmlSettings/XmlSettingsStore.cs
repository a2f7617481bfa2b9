/*
 * Keeps settings in an XML file as root/section/key elements whose inner text holds the value. The
 * constructor loads the file or builds an empty document in memory. Getters find the text by XPath
 * and convert it, falling back to a default. Setters create any missing section and key elements,
 * then rewrite the whole file while IsDirty is set. The Document field is the state all members
 * share.
 */
using System;
using System.IO;
using System.Xml;

namespace XmlSettings
{
	public class XmlSettingsStore
	{
		public XmlSettingsStore(string filePath)
		{
			// Every path built below starts with this name, and a new document gets it as its root
			// element.
			this.rootName = "options";
			// Starts true, so every set call writes the whole file at once; clear it to batch
			// changes and call Save yourself.
			this.IsDirty = true;
			this.filePath = filePath;
			// Nothing is written here; a file that did not exist is first created by Save or by a
			// set call.
			this.LoadOrCreateDocument();
		}

		public string FilePath()
		{
			return this.filePath;
		}

		public void Save()
		{
			XmlSettingsStore.SaveDocument(this.Document, this.filePath);
		}

		public void LoadOrCreateDocument()
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, loading fetches no external DTD or entity that the file refers to.
			document.XmlResolver = null;
			if (XmlSettingsStore.FileExists(this.filePath))
			{
				document.Load(this.filePath);
				// A file may start with its declaration or with none; without one there is no
				// encoding to change.
				XmlDeclaration node = XmlSettingsStore.GetFirstChild(document) as XmlDeclaration;
				// A declaration with encoding "UTF-8" lowers to "utf-8" and is left alone, while
				// "ISO-8859-1" or an empty encoding is replaced, so the next save declares utf-8.
				object encoding = node == null ? "utf-8" : XmlSettingsStore.ToLowerText(node.Encoding);
				if (XmlSettingsStore.StringNotEquals(encoding, "utf-8"))
				{
					XmlSettingsStore.SetEncoding(node, "utf-8");
				}
			}
			else
			{
				// A missing file gets a version 1.0, utf-8 declaration followed by an empty root
				// element, held only in memory.
				XmlDeclaration declaration = (XmlDeclaration)XmlSettingsStore.CreateXmlDeclaration(document, "1.0", "utf-8", null);
				XmlSettingsStore.AppendChild(document, declaration);
				XmlElement root = (XmlElement)XmlSettingsStore.CreateElement(document, "", this.rootName, null);
				XmlSettingsStore.AppendChild(document, root);
			}
			this.Document = document;
		}

		public string GetString(string section, string key)
		{
			return this.ReadValue(section, key);
		}

		public int GetInt(string section, string key)
		{
			// A missing key reads as "", which Convert.ToInt32 rejects, so a missing key and a
			// non-numeric value both give 0.
			int result = 0;
			string text = this.ReadValue(section, key);
			try
			{
				result = XmlSettingsStore.ToInt32(text);
			}
			catch
			{
			}
			return result;
		}

		public bool GetBool(string section, string key)
		{
			// Convert.ToBoolean accepts "True" or "False" in any case, which matches what SetBool
			// writes; any other text, including a missing key, gives false.
			bool result = false;
			string text = this.ReadValue(section, key);
			try
			{
				result = XmlSettingsStore.ToBoolean(text);
			}
			catch
			{
			}
			return result;
		}

		public DateTime GetDateTime(string section, string key)
		{
			// Returned when the key is missing or its text cannot be read as a date.
			DateTime result = new DateTime(2000, 1, 1);
			string text = this.ReadValue(section, key);
			try
			{
				result = XmlSettingsStore.ToDateTime(text);
			}
			catch
			{
			}
			return result;
		}

		public void SetString(string section, string key, string value)
		{
			this.WriteValue(section, key, value);
		}

		public void SetInt(string section, string key, int value)
		{
			this.WriteValue(section, key, value.ToString());
		}

		public void SetBool(string section, string key, bool value)
		{
			this.WriteValue(section, key, value.ToString());
		}

		public void SetDateTime(string section, string key, DateTime value)
		{
			// A fixed year-month-day, 24-hour pattern that GetDateTime reads back through
			// Convert.ToDateTime; fractions of a second are dropped.
			this.WriteValue(section, key, value.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		private string ReadValue(string section, string key)
		{
			string value = "";
			// Section "general" and key "width" give the path "options/general/width", matched
			// from the document node; only the first match is used, and a missing key returns "".
			XmlNode keyNode = (XmlNode)XmlSettingsStore.SelectNode(this.Document, XmlSettingsStore.ConcatStrings(new string[]
			{
				this.rootName,
				"/",
				section,
				"/",
				key
			}));
			if (keyNode != null)
			{
				value = (string)XmlSettingsStore.GetInnerText(keyNode);
			}
			return value;
		}

		public void RemoveValue(string section, string key)
		{
			XmlNode keyNode = (XmlNode)XmlSettingsStore.SelectNode(this.Document, XmlSettingsStore.ConcatStrings(new string[]
			{
				this.rootName,
				"/",
				section,
				"/",
				key
			}));
			// Removing an absent key does nothing. Unlike WriteValue, a removal never saves, even
			// with IsDirty set, so it reaches the file only with a later Save or set call.
			if (keyNode == null)
			{
				return;
			}
			// The key's parent is looked up by path so that RemoveChild is called on the node that
			// holds the key.
			XmlNode sectionNode = this.Document.SelectSingleNode((string)XmlSettingsStore.ConcatPath(this.rootName, "/", section));
			if (sectionNode != null)
			{
				XmlSettingsStore.RemoveChild(sectionNode, keyNode);
			}
		}

		private void WriteValue(string section, string key, string value)
		{
			XmlNode keyNode = (XmlNode)XmlSettingsStore.SelectNode(this.Document, XmlSettingsStore.ConcatStrings(new string[]
			{
				this.rootName,
				"/",
				section,
				"/",
				key
			}));
			// A missing key is created under its section, and a missing section is first appended
			// to the root element, so setting "general"/"width" on an empty store builds options,
			// then general, then width.
			if (keyNode == null)
			{
				XmlNode sectionNode = (XmlNode)XmlSettingsStore.SelectNode(this.Document, this.rootName + "/" + section);
				if (sectionNode == null)
				{
					sectionNode = (XmlNode)XmlSettingsStore.CreateElement(this.Document, null, section, null);
					((XmlNode)XmlSettingsStore.GetDocumentElement(this.Document)).AppendChild(sectionNode);
				}
				keyNode = (XmlNode)XmlSettingsStore.CreateElement(this.Document, null, key, null);
				XmlSettingsStore.SetInnerText(keyNode, value);
				sectionNode.AppendChild(keyNode);
			}
			else
			{
				XmlSettingsStore.SetInnerText(keyNode, value);
			}
			if (!this.IsDirty)
			{
				return;
			}
			this.Save();
		}

		/// <summary>
		/// Each helper below casts its object arguments to the XML or string types it wraps and
		/// does one operation; an argument of another type fails with InvalidCastException.
		/// </summary>
		internal static void SaveDocument(object s, object ad)
		{
			((XmlDocument)s).Save((string)ad);
		}

		internal static bool FileExists(object s)
		{
			return File.Exists((string)s);
		}

		internal static object GetFirstChild(object s)
		{
			return ((XmlNode)s).FirstChild;
		}

		internal static object ToLowerText(object s)
		{
			return ((string)s).ToLower();
		}

		internal static bool StringNotEquals(object s, object ad)
		{
			return (string)s != (string)ad;
		}

		internal static void SetEncoding(object s, object ad)
		{
			((XmlDeclaration)s).Encoding = (string)ad;
		}

		internal static object CreateXmlDeclaration(object s, object ad, object ae, object af)
		{
			return ((XmlDocument)s).CreateXmlDeclaration((string)ad, (string)ae, (string)af);
		}

		internal static object AppendChild(object s, object ad)
		{
			return ((XmlNode)s).AppendChild((XmlNode)ad);
		}

		internal static object CreateElement(object s, object ad, object ae, object af)
		{
			return ((XmlDocument)s).CreateElement((string)ad, (string)ae, (string)af);
		}

		internal static int ToInt32(object s)
		{
			return Convert.ToInt32((string)s);
		}

		internal static bool ToBoolean(object s)
		{
			return Convert.ToBoolean((string)s);
		}

		internal static DateTime ToDateTime(object s)
		{
			return Convert.ToDateTime((string)s);
		}

		internal static object ConcatStrings(object s)
		{
			return string.Concat((string[])s);
		}

		internal static object SelectNode(object s, object ad)
		{
			return ((XmlNode)s).SelectSingleNode((string)ad);
		}

		internal static object GetInnerText(object s)
		{
			return ((XmlNode)s).InnerText;
		}

		internal static object ConcatPath(object s, object ad, object ae)
		{
			return string.Concat((string)s, (string)ad, (string)ae);
		}

		internal static object RemoveChild(object s, object ad)
		{
			return ((XmlNode)s).RemoveChild((XmlNode)ad);
		}

		internal static void SetInnerText(object s, object ad)
		{
			((XmlNode)s).InnerText = (string)ad;
		}

		internal static object GetDocumentElement(object s)
		{
			return ((XmlDocument)s).DocumentElement;
		}

		/// <summary>
		/// Public so callers can read or change the tree directly; such changes reach the file with
		/// the next Save or saving set call.
		/// </summary>
		public XmlDocument Document;

		private string rootName;

		private string filePath;

		public bool IsDirty;
	}
}
