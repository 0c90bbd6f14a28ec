// Stand-in for cz.belletix.OpenXML (the maker's DOCX template engine), on DocumentFormat.OpenXml.
// Placemark = text #NAME# v odstavci, sablona tabulky = tabulka s textem #NAME.TEMPL#, sablona radku = radek s #NAME#.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using cz.belletix.OpenXML.LibXLSX.DOCX;

namespace cz.belletix.OpenXML.LibXLSX.DOCX
{
	public enum BorderStyle { none, single, thick, dotted, dashed, @double }

	public class Text
	{
		public string TextContent;
		public string StyleName;
	}

	public class Row
	{
		public Text[] Texts;
	}

	public class Paragraph
	{
		public Row[] Rows;
	}

	public class CellBorder
	{
		public BorderStyle top;
	}
}

namespace cz.belletix.OpenXML
{
	public class DOCX
	{
		private readonly MemoryStream mStream = new MemoryStream();
		private readonly WordprocessingDocument mDoc;
		private readonly string mSessionID = Guid.NewGuid().ToString();

		// aTemplateName prichazi jako ISRCorp\Templ_X.docx; relativni adresar sablon se bere od adresare programu
		public DOCX(string aTempDir, string aTemplateDir, string aTemplateName)
			: this(aTempDir, File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, aTemplateDir, aTemplateName.Replace('\\', Path.DirectorySeparatorChar)))) { }

		// dokument se zpracovava v pameti, do aTempDir se nezapisuje
		public DOCX(string aTempDir, byte[] aContent)
		{
			mStream.Write(aContent, 0, aContent.Length);
			mDoc = WordprocessingDocument.Open(mStream, true);
		}

		public string SessionID { get { return mSessionID; } }

		private W.Body Body { get { return mDoc.MainDocumentPart.Document.Body; } }

		public void Substitute(Dictionary<string, string> aValues)
		{
			foreach (W.Paragraph lPar in Body.Descendants<W.Paragraph>().ToList())
				foreach (KeyValuePair<string, string> lKV in aValues)
					ReplaceInParagraph(lPar, "#" + lKV.Key + "#", lKV.Value ?? "");
		}

		public void AddTable(string aTemplateName, string aPlaceMark, DataTable aData, bool aHeader)
		{
			W.Table lTempl = FindTable(aTemplateName);
			W.Paragraph lPar = FindPlaceMark(aPlaceMark);
			if (lTempl == null || lPar == null)
				return;
			W.Table lTable = (W.Table)lTempl.CloneNode(true);
			W.TableRow lRowTempl = lTable.Elements<W.TableRow>().First(r => r.InnerText.Contains("#" + aTemplateName + "#"));
			if (aHeader)
				lRowTempl.InsertBeforeSelf(FillRow(lRowTempl, aData.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray()));
			foreach (DataRow lRow in aData.Rows)
				lRowTempl.InsertBeforeSelf(FillRow(lRowTempl, lRow.ItemArray.Select(v => v.ToString()).ToArray()));
			lRowTempl.Remove();
			lPar.InsertBeforeSelf(lTable);
		}

		public void AddTableRow(string aPlaceMark, string[] aTexts, CellBorder[] aBorders, bool aCopyLastBorder)
		{
			AddTableRowShade(aPlaceMark, aTexts, aBorders, aCopyLastBorder, null);
		}

		// novy radek podle sablony radku #aPlaceMark#, vlozi se pred ni; aBorders po bunkach, aCopyLastBorder = posledni plati i pro dalsi bunky
		public void AddTableRowShade(string aPlaceMark, string[] aTexts, CellBorder[] aBorders, bool aCopyLastBorder, string aShade)
		{
			W.TableRow lRowTempl = FindRow(aPlaceMark);
			if (lRowTempl == null)
				return;
			W.TableRow lRow = FillRow(lRowTempl, aTexts);
			int i = 0;
			foreach (W.TableCell lCell in lRow.Elements<W.TableCell>())
			{
				CellBorder lBorder = i < aBorders.Length ? aBorders[i] : (aCopyLastBorder && aBorders.Length > 0 ? aBorders[aBorders.Length - 1] : null);
				i++;
				if (lBorder == null && aShade == null)
					continue;
				if (lCell.TableCellProperties == null)
					lCell.TableCellProperties = new W.TableCellProperties();
				if (lBorder != null)
				{
					if (lCell.TableCellProperties.TableCellBorders == null)
						lCell.TableCellProperties.TableCellBorders = new W.TableCellBorders();
					lCell.TableCellProperties.TableCellBorders.TopBorder = new W.TopBorder { Val = (W.BorderValues)Enum.Parse(typeof(W.BorderValues), lBorder.top.ToString(), true), Size = 4 };
				}
				if (aShade != null)
					lCell.TableCellProperties.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Fill = aShade };
			}
			lRowTempl.InsertBeforeSelf(lRow);
		}

		public void DeleteTableTemplate(string aTemplateName)
		{
			FindTable(aTemplateName)?.Remove();
		}

		public void DeleteTableRowTemplate(string aTemplateName)
		{
			FindRow(aTemplateName)?.Remove();
		}

		public void AddText(string aPlaceMark, string[] aTexts)
		{
			AddText(aPlaceMark, aTexts.Select(t => new Paragraph { Rows = new[] { new Row { Texts = new[] { new Text { TextContent = t } } } } }).ToArray());
		}

		// kazdy Paragraph je novy odstavec pred odstavcem placemarku (s jeho stylem), Row = radek (zalomeni), Text = beh se znakovym stylem
		public void AddText(string aPlaceMark, Paragraph[] aParagraphs)
		{
			W.Paragraph lPar = FindPlaceMark(aPlaceMark);
			if (lPar == null)
				return;
			W.RunProperties lRunProps = lPar.Descendants<W.RunProperties>().FirstOrDefault();
			foreach (Paragraph lP in aParagraphs)
			{
				W.Paragraph lNew = new W.Paragraph();
				if (lPar.ParagraphProperties != null)
					lNew.AppendChild(lPar.ParagraphProperties.CloneNode(true));
				for (int i = 0; i < lP.Rows.Length; i++)
				{
					if (i > 0)
						lNew.AppendChild(new W.Run(new W.Break()));
					foreach (Text lT in lP.Rows[i].Texts)
					{
						W.Run lRun = new W.Run();
						if (lRunProps != null || lT.StyleName != null)
							lRun.RunProperties = lRunProps != null ? (W.RunProperties)lRunProps.CloneNode(true) : new W.RunProperties();
						if (lT.StyleName != null)
							lRun.RunProperties.RunStyle = new W.RunStyle { Val = lT.StyleName };
						lRun.AppendChild(new W.Text(lT.TextContent ?? "") { Space = SpaceProcessingModeValues.Preserve });
						lNew.AppendChild(lRun);
					}
				}
				lPar.InsertBeforeSelf(lNew);
			}
		}

		public bool CheckBookmarks(string[] aNames)
		{
			return aNames.All(n => Body.Descendants<W.BookmarkStart>().Any(b => b.Name == n));
		}

		// obsah zalozky aBookmark z aOther (cele odstavce a tabulky) se zkopiruje pred odstavec placemarku
		public void InsertBeforePlacemark(DOCX aOther, string aBookmark, string aPlaceMark)
		{
			W.Paragraph lPar = FindPlaceMark(aPlaceMark);
			if (lPar == null)
				return;
			foreach (OpenXmlElement lE in aOther.GetBookmarkContent(aBookmark))
			{
				OpenXmlElement lCopy = lE.CloneNode(true);
				foreach (OpenXmlElement lMark in lCopy.Descendants().Where(d => d is W.BookmarkStart || d is W.BookmarkEnd).ToList())
					lMark.Remove();
				foreach (OpenXmlElement lD in lCopy.Descendants().ToList())
					foreach (OpenXmlAttribute lA in lD.GetAttributes().Where(a => a.NamespaceUri == "http://schemas.openxmlformats.org/officeDocument/2006/relationships"))
						lD.SetAttribute(new OpenXmlAttribute(lA.Prefix, lA.LocalName, lA.NamespaceUri, CopyRelationship(aOther.mDoc.MainDocumentPart, lA.Value)));
				lPar.InsertBeforeSelf(lCopy);
			}
		}

		// obrazky a jine casti dokumentu se prenaseji s obsahem, odkazy jako externi vztah
		private string CopyRelationship(MainDocumentPart aFrom, string aId)
		{
			MainDocumentPart lTo = mDoc.MainDocumentPart;
			OpenXmlPart lPart = aFrom.Parts.Where(p => p.RelationshipId == aId).Select(p => p.OpenXmlPart).FirstOrDefault();
			if (lPart != null)
				return lTo.GetIdOfPart(lTo.AddPart(lPart));
			HyperlinkRelationship lLink = aFrom.HyperlinkRelationships.FirstOrDefault(h => h.Id == aId);
			return lLink == null ? aId : lTo.AddHyperlinkRelationship(lLink.Uri, lLink.IsExternal).Id;
		}

		private List<OpenXmlElement> GetBookmarkContent(string aBookmark)
		{
			List<OpenXmlElement> rContent = new List<OpenXmlElement>();
			W.BookmarkStart lStart = Body.Descendants<W.BookmarkStart>().FirstOrDefault(b => b.Name == aBookmark);
			if (lStart == null)
				return rContent;
			W.BookmarkEnd lEnd = Body.Descendants<W.BookmarkEnd>().First(b => b.Id.Value == lStart.Id.Value);
			OpenXmlElement lFirst = BodyChild(lStart);
			OpenXmlElement lLast = BodyChild(lEnd);
			// konec zalozky na zacatku dalsiho odstavce (Word tak znaci cely odstavec) - ten uz nepatri do obsahu
			if (lLast != lFirst && lLast is W.Paragraph && !lEnd.ElementsBefore().OfType<W.Run>().Any())
				lLast = lLast.PreviousSibling();
			for (OpenXmlElement lE = lFirst; lE != null; lE = lE.NextSibling())
			{
				if (!(lE is W.SectionProperties))
					rContent.Add(lE);
				if (lE == lLast)
					break;
			}
			return rContent;
		}

		private OpenXmlElement BodyChild(OpenXmlElement aE)
		{
			while (aE.Parent != Body)
				aE = aE.Parent;
			return aE;
		}

		public void SetParagraphStyle(string aPlaceMark, string aStyleName)
		{
			W.Paragraph lPar = FindPlaceMark(aPlaceMark);
			if (lPar == null)
				return;
			if (lPar.ParagraphProperties == null)
				lPar.ParagraphProperties = new W.ParagraphProperties();
			lPar.ParagraphProperties.ParagraphStyleId = new W.ParagraphStyleId { Val = aStyleName };
		}

		public void DeletePlaceMark(string aPlaceMark)
		{
			W.Paragraph lPar = FindPlaceMark(aPlaceMark);
			if (lPar == null)
				return;
			OpenXmlElement lParent = lPar.Parent;
			lPar.Remove();
			// bunka tabulky musi koncit odstavcem
			if (lParent is W.TableCell && !(lParent.LastChild is W.Paragraph))
				lParent.AppendChild(new W.Paragraph());
		}

		public byte[] GetOpenXMLFile()
		{
			mDoc.Dispose();
			return mStream.ToArray();
		}

		private static string ParagraphText(OpenXmlElement aE)
		{
			return string.Concat(aE.Descendants<W.Text>().Select(t => t.Text));
		}

		// placemark muze byt v sablone z Wordu rozdelen do vice behu - hleda se v textu celeho odstavce
		private W.Paragraph FindPlaceMark(string aPlaceMark)
		{
			return Body.Descendants<W.Paragraph>().FirstOrDefault(p => ParagraphText(p).Contains("#" + aPlaceMark + "#"));
		}

		private W.Table FindTable(string aTemplateName)
		{
			return Body.Descendants<W.Table>().FirstOrDefault(t => ParagraphText(t).Contains("#" + aTemplateName + "#"));
		}

		private W.TableRow FindRow(string aTemplateName)
		{
			return Body.Descendants<W.TableRow>().FirstOrDefault(r => ParagraphText(r).Contains("#" + aTemplateName + "#"));
		}

		// kopie radku sablony, bunky v poradi sloupcu; bunky navic zustanou prazdne
		private static W.TableRow FillRow(W.TableRow aTempl, string[] aTexts)
		{
			W.TableRow rRow = (W.TableRow)aTempl.CloneNode(true);
			int i = 0;
			foreach (W.TableCell lCell in rRow.Elements<W.TableCell>())
			{
				W.Paragraph lPar = lCell.Elements<W.Paragraph>().First();
				foreach (W.Paragraph lOther in lCell.Elements<W.Paragraph>().Skip(1).ToList())
					lOther.Remove();
				W.RunProperties lRunProps = lPar.Descendants<W.RunProperties>().FirstOrDefault();
				foreach (OpenXmlElement lE in lPar.ChildElements.Where(e => !(e is W.ParagraphProperties)).ToList())
					lE.Remove();
				W.Run lRun = new W.Run(new W.Text(i < aTexts.Length ? aTexts[i] : "") { Space = SpaceProcessingModeValues.Preserve });
				if (lRunProps != null)
					lRun.PrependChild(lRunProps.CloneNode(true));
				lPar.AppendChild(lRun);
				i++;
			}
			return rRow;
		}

		// nahrada textu i pres hranice behu: zacatek placemarku dostane hodnotu, zbytek placemarku se z dalsich behu vypusti
		private static void ReplaceInParagraph(W.Paragraph aPar, string aMark, string aValue)
		{
			List<W.Text> lTexts = aPar.Descendants<W.Text>().ToList();
			int lIdx = string.Concat(lTexts.Select(t => t.Text)).IndexOf(aMark);
			while (lIdx >= 0)
			{
				int lPos = 0;
				int lRest = aMark.Length;
				bool lPlaced = false;
				foreach (W.Text lT in lTexts)
				{
					int lLen = lT.Text.Length;
					if (lRest > 0 && lIdx < lPos + lLen)
					{
						int lFrom = Math.Max(lIdx - lPos, 0);
						int lCount = Math.Min(lLen - lFrom, lRest);
						lT.Text = lT.Text.Remove(lFrom, lCount).Insert(lFrom, lPlaced ? "" : aValue);
						lT.Space = SpaceProcessingModeValues.Preserve;
						lPlaced = true;
						lRest -= lCount;
					}
					lPos += lLen;
				}
				lIdx = string.Concat(lTexts.Select(t => t.Text)).IndexOf(aMark, lIdx + aValue.Length);
			}
		}
	}
}
