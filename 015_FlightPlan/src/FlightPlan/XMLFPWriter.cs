/*
 * XMLFPWriter saves a FlightPlan as an XML file. Save first builds an XmlDocument that holds a
 * generated comment followed by the element returned by the flight plan. It then writes that
 * document to the path with tab indentation.
 */
namespace FlightPlan
{
	using System;
	using System.IO;
	using System.Xml;

	public static class XMLFPWriter
	{
		public static void Save(FlightPlan fp, string path) {
			WriteXmlDocument(GetXmlDocument(fp), path);
		}
		
		/// <summary>
		/// A null document or an empty path throws before any file is opened. The confirmation is
		/// printed only after the writer is disposed.
		/// </summary>
		static void WriteXmlDocument(XmlDocument xmlDoc, string path) {
			if (xmlDoc == null)
				throw new ArgumentNullException("xmlDoc");
			if (path == String.Empty)
				throw new ArgumentNullException("path");
			XmlWriterSettings settings = GetXmlWriterSettings();
			using (XmlWriter xWriter = XmlWriter.Create(path, settings)) {
				xmlDoc.Save(xWriter);
				xWriter.Close();
			}
			Console.WriteLine("{0} saved succesfully", path);
		}

		/// <summary>
		/// The comment is appended before the root element, so it comes first in the file.
		/// </summary>
		static XmlDocument GetXmlDocument(FlightPlan fp) {
			XmlDocument xmlDoc = new XmlDocument();
			XmlComment comment = xmlDoc.CreateComment("Auto-generated FlightPlan by FlightPlanXML.");
			XmlElement fpElement = fp.GetXmlElement(xmlDoc);
			xmlDoc.AppendChild(comment);
			xmlDoc.AppendChild(fpElement);
			return xmlDoc;
		}

		/// <summary>
		/// Indents with tabs, and keeps attributes on the element's own line.
		/// </summary>
		static XmlWriterSettings GetXmlWriterSettings() {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.NewLineOnAttributes = false;
			settings.IndentChars = "\t";
			return settings;
		}
	}
}
