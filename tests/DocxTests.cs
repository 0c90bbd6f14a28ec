/*
 * Builds Word documents through CreditLimitPurposeFormatter and DocxManager, then reopens the
 * bytes with the Open XML SDK and checks paragraphs, runs, styles and tables. Each document lives
 * in a session: CreateWord or OpenWord starts it, calls such as AddText, SubstituteText, AddTable
 * and InsertBeforePlacemark edit it, and GetDocxFile returns the bytes, after which the session is
 * refused. Placemarks are #NAME# texts; content is inserted before them or replaces them, and
 * leftovers are removed with DeletePlaceMark.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace EldeRio.Tests
{
	/// <summary>Word dokumenty: sablony ISRCorp, CreditLimitPurposeFormatter a DocxManager nad zastupcem cz.belletix.OpenXML.DOCX.</summary>
	public class DocxTests
	{
		[Fact]
		public void ExecutiveSummaryIsFilledFromTemplate()
		{
			CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_2");
			lDocx.CreateWord();
			lDocx.AddKeyValueRow("ZAP", "F-7, 01.02.2024 - 03.02.2024");
			lDocx.Substitute();
			// Each "\n" starts a paragraph. A leading "ß" turns the paragraph into level 2 and is
			// itself removed, and [TACb]…[N] becomes a run with the TACb character style.
			lDocx.SubstituteText("ANA01", "Good client\nßdetail [TACb]bold[N] end\n");
			DataTable lTac = new DataTable("TAC");
			lTac.Columns.Add("prvni");
			lTac.Columns.Add("druhy");
			// Cells with #NAME# become placemarks in every copied row, which SubstituteText fills
			// further down.
			lTac.Rows.Add("Borrower", "#Borrower#");
			lTac.Rows.Add("Amount", "#Amount#");
			lDocx.AddTable("TAC.TEMPL", "TAC", lTac);
			lDocx.AddText("TAC", "");
			lDocx.SubstituteText("Borrower", "[TACb]1 ACME a.s.[N] (Co-signer: B)");
			lDocx.SubstituteText("Amount", "1 000 000 CZK");
			// Both the table template and the leftover placemarks must be removed; otherwise the
			// check that no "#" remains would fail.
			lDocx.DeleteTableTemplate("TAC.TEMPL");
			lDocx.DeletePlaceMark("TAC");
			lDocx.DeletePlaceMark("ANALYSIS_PART");

			using (WordprocessingDocument lDoc = Open(lDocx.GetDocxFile()))
			{
				Body lBody = lDoc.MainDocumentPart.Document.Body;
				// No schema validation errors means the inserted runs and styles form a valid
				// document.
				Assert.Empty(new OpenXmlValidator().Validate(lDoc));
				Assert.DoesNotContain("#", lBody.InnerText);
				Assert.Contains(lBody.Elements<Paragraph>(), p => p.InnerText == "F-7, 01.02.2024 - 03.02.2024");
				Assert.Equal("TACLVL1", Par(lBody, "Good client").ParagraphProperties.ParagraphStyleId.Val.Value);
				Paragraph lDetail = Par(lBody, "detail bold end");
				Assert.Equal("TACLVL2", lDetail.ParagraphProperties.ParagraphStyleId.Val.Value);
				Assert.Equal(new[] { "bold" }, Styled(lDetail, "TACb"));
				Table lTable = lBody.Elements<Table>().Single();
				Assert.Equal(new[] { "Borrower|1 ACME a.s. (Co-signer: B)", "Amount|1 000 000 CZK" }, Rows(lTable));
				Assert.Equal(new[] { "1 ACME a.s." }, Styled(lTable, "TACb"));
			}
		}

		[Fact]
		public void MarkupBecomesRunsWithCharacterStylesBeforePlacemark()
		{
			CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_AnalysisPart");
			lDocx.CreateWord();
			// AddText inserts before the placemark, so repeated calls keep their order and #RRW#
			// stays after them.
			lDocx.AddText("RRW", "[TACbu]Rating 2024[N] mid [TACi]note[N]");
			lDocx.AddText("RRW", "plain text");
			lDocx.SubstituteText("ANA02", "one\ntwo");

			using (WordprocessingDocument lDoc = Open(lDocx.GetDocxFile()))
			{
				Body lBody = lDoc.MainDocumentPart.Document.Body;
				Paragraph lMarked = Par(lBody, "Rating 2024 mid note");
				Assert.Equal(new[] { "Rating 2024" }, Styled(lMarked, "TACbu"));
				Assert.Equal(new[] { "note" }, Styled(lMarked, "TACi"));
				Assert.Equal("TACLVL1", lMarked.ParagraphProperties.ParagraphStyleId.Val.Value);
				// text bez znacek zustane jeden beh bez stylu
				Paragraph lPlain = (Paragraph)lMarked.NextSibling();
				Assert.Equal("plain text", lPlain.InnerText);
				// Text without markup stays a single run with no run style.
				Assert.Null(lPlain.Descendants<RunStyle>().FirstOrDefault());
				Assert.Equal("#RRW#", lPlain.NextSibling().InnerText);
				// kazdy radek je odstavec, placemark zmizi
				Assert.Equal("one", Par(lBody, "two").PreviousSibling().InnerText);
				Assert.DoesNotContain("#ANA02#", lBody.InnerText);
			}
		}

		[Fact]
		public void TableTemplateIsCopiedPerRowAndRemoved()
		{
			DocxManager lManager = new DocxManager();
			string lSession = lManager.CreateWord(@"ISRCorp\Templ_ExecutiveSummary_AnalysisPart.docx");
			DataTable lData = new DataTable();
			lData.Columns.Add("QUESTION");
			lData.Columns.Add("ANSWER");
			lData.Rows.Add("Q1", "A1");
			lData.Rows.Add("Q2", "A2");
			// The final true adds a header row from the column names. Each row also carries one
			// empty extra cell.
			lManager.AddTable(lSession, "HTR.TEMPL", "HTR", lData, true);
			// Adds a row r1, r2 with a single top border and a D9D9D9 fill, applied to every cell
			// of that table.
			lManager.AddTableRowShade(lSession, "RRW.TEMPL", new[] { "r1", "r2" }, new[] { new cz.belletix.OpenXML.LibXLSX.DOCX.CellBorder { top = cz.belletix.OpenXML.LibXLSX.DOCX.BorderStyle.single } }, true, "D9D9D9");
			lManager.DeleteTableTemplate(lSession, "HTR.TEMPL");
			lManager.DeleteTableRowTemplate(lSession, "RRW.TEMPL");

			using (WordprocessingDocument lDoc = Open(lManager.GetDocxFile(lSession)))
			{
				Table[] lTables = lDoc.MainDocumentPart.Document.Body.Elements<Table>().ToArray();
				Assert.Equal(2, lTables.Length);
				// hlavicka z nazvu sloupcu, bunka navic prazdna
				Assert.Equal(new[] { "QUESTION|ANSWER|", "Q1|A1|", "Q2|A2|" }, Rows(lTables[0]));
				Assert.Equal(new[] { "r1|r2||" }, Rows(lTables[1]));
				Assert.All(lTables[1].Descendants<TableCell>(), c =>
				{
					Assert.Equal(BorderValues.Single, c.TableCellProperties.TableCellBorders.TopBorder.Val.Value);
					Assert.Equal("D9D9D9", c.TableCellProperties.Shading.Fill.Value);
				});
			}
		}

		[Fact]
		public void BookmarkContentIsCopiedFromOtherSession()
		{
			CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_2");
			lDocx.CreateWord();
			CreditLimitPurposeFormatter lPart = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_AnalysisPart");
			string lPartSession = lPart.CreateWord();
			CreditLimitPurposeFormatter lAnalysis = new CreditLimitPurposeFormatter();
			// zalozka jako z Wordu: konec na zacatku dalsiho odstavce
			string lAnalysisSession = lAnalysis.OpenWord(Doc(
				new Paragraph(new Run(new Text("before"))),
				new Paragraph(new BookmarkStart { Id = "5", Name = "SECT1" }, new Run(new Text("Section one"))),
				new Table(new TableRow(new TableCell(new Paragraph(new Run(new Text("cell")))))),
				new Paragraph(new BookmarkEnd { Id = "5" }, new Run(new Text("after")))));
			Assert.True(lAnalysis.CheckBookMarks(new[] { "SECT1" }));
			// CheckBookMarks is true only when every listed name exists.
			Assert.False(lAnalysis.CheckBookMarks(new[] { "SECT1", "SECT2" }));

			// Copies the part session's body before #ANALYSIS_PART#, bringing in the #PART_IDENT#,
			// #SECT1# and #SECT2# placemarks that the next calls use.
			lDocx.InsertBeforePlacemark(lPartSession, "ANALYSIS_PART");
			lDocx.Substitute(new[] { "PART_IDENT" }, new[] { "ACME a.s." });
			lDocx.InsertBeforePlacemark(lAnalysisSession, "SECT1");
			lDocx.DeletePlaceMark("SECT1");

			using (WordprocessingDocument lDoc = Open(lDocx.GetDocxFile()))
			{
				Body lBody = lDoc.MainDocumentPart.Document.Body;
				string[] lTexts = lBody.ChildElements.Select(e => e.InnerText).ToArray();
				Assert.Contains("ACME a.s.", lTexts);
				Assert.Equal("#ANALYSIS_PART#", lTexts.Last(t => t.Length > 0));
				// The bookmarked paragraph and table land where #SECT1# was, followed directly by
				// #SECT2#; the text around the bookmark and the bookmark elements are not copied.
				Assert.Equal(new[] { "Section one", "cell", "#SECT2#" }, lTexts.Skip(Array.IndexOf(lTexts, "Section one")).Take(3));
				Assert.DoesNotContain("before", lTexts);
				Assert.DoesNotContain("after", lTexts);
				Assert.Empty(lBody.Descendants<BookmarkStart>());
			}
		}

		[Fact]
		public void UnknownSessionIsRefused()
		{
			DocxManager lManager = new DocxManager();
			string lSession = lManager.CreateWord(@"ISRCorp\Templ_ExecutiveSummary_2.docx");
			lManager.GetDocxFile(lSession);
			// After GetDocxFile the session no longer exists, and an unknown id gets the same
			// message.
			Assert.Equal("Platnost session vypršela", Assert.Throws<Exception>(() => lManager.AddText(lSession, "TAC", "x")).Message);
			Assert.Equal("Platnost session vypršela", Assert.Throws<Exception>(() => lManager.DeletePlaceMark("nikdy", "TAC")).Message);
		}

		[Fact]
		public void SubstituteReplacesPlacemarksOfAnyLength()
		{
			DocxManager lManager = new DocxManager();
			// placemark rozdeleny do vice behu, jak ho uklada Word
			string lSession = lManager.OpenWord(Doc(new Paragraph(
				new Run(new RunProperties(new Bold()), new Text("Client: #PA")),
				new Run(new Text("RT_IDENT# and #ZAP#, #ZAP#")))));
			// Keys and values must have equal counts, otherwise an exception is thrown.
			Assert.Equal("Keys and valeus must be in exact length", Assert.Throws<Exception>(() => lManager.Susbstitute(lSession, new[] { "ZAP", "PART_IDENT" }, new[] { "1" })).Message);
			// The placemark is split across two runs and is still matched. Keys are applied in
			// order, so the #ZAP# inside the first value is replaced too, giving three Z's.
			lManager.Susbstitute(lSession, new[] { "PART_IDENT", "ZAP" }, new[] { "ACME Holding a.s. #ZAP#", "Z" });

			using (WordprocessingDocument lDoc = Open(lManager.GetDocxFile(lSession)))
				Assert.Equal("Client: ACME Holding a.s. Z and Z, Z", lDoc.MainDocumentPart.Document.Body.InnerText);
		}

		[Fact]
		public void ConcurrentSessionsAreKept()
		{
			DocxManager lManager = new DocxManager();
			byte[] lDoc = Doc(new Paragraph(new Run(new Text("#A#"))));
			// Four workers each open, edit and close 500 sessions; the test passes if no call
			// throws during concurrent access.
			System.Threading.Tasks.Parallel.For(0, 4, i => {
				for (int j = 0; j < 500; j++) {
					string lSession = lManager.OpenWord(lDoc);
					lManager.DeletePlaceMark(lSession, "A");
					lManager.CloseWord(lSession);
				}
			});
		}

		private static WordprocessingDocument Open(byte[] aFile)
		{
			// Opens the bytes read-only, so checks cannot change them.
			return WordprocessingDocument.Open(new MemoryStream(aFile), false);
		}

		private static byte[] Doc(params OpenXmlElement[] aBody)
		{
			MemoryStream lStream = new MemoryStream();
			// Disposing the document flushes the package into the stream before ToArray copies it.
			using (WordprocessingDocument lDoc = WordprocessingDocument.Create(lStream, WordprocessingDocumentType.Document))
				lDoc.AddMainDocumentPart().Document = new Document(new Body(aBody));
			return lStream.ToArray();
		}

		private static Paragraph Par(Body aBody, string aText)
		{
			// Single fails when no paragraph or more than one paragraph has this exact text.
			return aBody.Descendants<Paragraph>().Single(p => p.InnerText == aText);
		}

		private static string[] Styled(OpenXmlElement aE, string aStyle)
		{
			// Returns the text of runs whose character style equals the given id, in document
			// order.
			return aE.Descendants<Run>().Where(r => r.RunProperties?.RunStyle?.Val == aStyle).Select(r => r.InnerText).ToArray();
		}

		private static string[] Rows(Table aTable)
		{
			// Each row becomes its cell texts joined with "|", so empty cells show up as adjacent
			// bars.
			return aTable.Elements<TableRow>().Select(r => string.Join("|", r.Elements<TableCell>().Select(c => c.InnerText))).ToArray();
		}
	}
}
