/*
 * Builds Word documents through a DocxManager session, either from a template file (CreateWord) or
 * from supplied bytes (OpenWord), and returns the result as bytes (GetDocxFile). Every editing
 * method forwards the stored session id, so one of the two opening methods must run first and
 * GetDocxFile last. AddText turns a small inline markup of bracketed style names into styled text
 * runs, and SubstituteText builds on it to fill a placemark line by line and then delete it. The
 * export methods combine these steps: they open a template, fill a header, append one inserted
 * part per corporate analysis, and return the bytes. FillRorwaTables reads spreadsheet cells into
 * repeated four-column tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using cz.belletix.OpenXML.LibXLSX;
using cz.belletix.OpenXML.LibXLSX.DOCX;
using RB.Isor.Common.ExcelUtility;
using cz.belletix.db;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {
        /// <summary>
        /// Library object that holds the open documents; every call below passes it mSessionId to
        /// pick the document to act on.
        /// </summary>
        private DocxManager mDocxService;

        //properties docx
        private string mTemplate;
        /// <summary>
        /// Folder prefix for template paths; both constructors set it to "ISRCorp" and CreateWord
        /// joins it to mTemplate.
        /// </summary>
        private string mProject;

        /// <summary>
        /// Session id returned by CreateWord or OpenWord, and set back to null by GetDocxFile; any
        /// editing call made while it is null passes null to the library.
        /// </summary>
        private string mSessionId;
        /// <summary>
        /// Key/value pairs collected by AddKeyValueRow and used by the parameterless Substitute,
        /// which then replaces this table with an empty one.
        /// </summary>
        private DataTable mKeyValue;

        /// <summary>
        /// Used to write stored documents to temporary files, read their content and delete the
        /// temporary copies.
        /// </summary>
        private ExportCore exportCore = new ExportCore();

        /// <summary>
        /// Leaves mTemplate null, so this instance is meant to be opened with OpenWord rather than
        /// CreateWord.
        /// </summary>
        public CreditLimitPurposeFormatter()
        {
            mTemplate= null;
            mProject = "ISRCorp";
            mSessionId = null;
            mDocxService = new DocxManager();
            mKeyValue = GetNewKeyValuesTable();
        }
        /// <summary>
        /// aTemplate is a file name without folder or extension; CreateWord adds both.
        /// </summary>
        public CreditLimitPurposeFormatter(string aTemplate)
        {
            mTemplate = aTemplate;
            mProject = "ISRCorp";
            mSessionId = null;
            mDocxService = new DocxManager();
            mKeyValue = GetNewKeyValuesTable();
        }

        /// <summary>
        /// Metoda vytvori dokument docx z sablony dane v properties
        /// Musi se zavolat drive jak ostatni metody.
        /// </summary>
        public string CreateWord() 
        {
            string lPath = "";
            try
            {
                // For example, template "Templ_ExecutiveSummary_2" gives the path
                // ISRCorp\Templ_ExecutiveSummary_2.docx; a null template gives ISRCorp\.docx,
                // because concatenation treats null as empty.
                lPath = mProject + @"\" + mTemplate + ".docx";
                mSessionId = mDocxService.CreateWord(lPath);
            }
            catch(Exception ex)
            {
                // Adds the attempted path to the message so that a missing template can be
                // located.
                throw new Exception(ex.Message + " path:" + lPath);
            }
            return mSessionId;
        }

        /// <summary>
        /// Opens an existing document from bytes and makes it the current session, replacing any
        /// session id held before.
        /// </summary>
        public string OpenWord(byte[] aFile)
        {
            try
            {
                mSessionId = mDocxService.OpenWord(aFile);
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return mSessionId;
        }


        /// <summary>
        /// Replaces the keys with their values in the current document, pairing the two arrays by
        /// index.
        /// </summary>
        public void Substitute(string[] aKey, string[] aValue)
        {
            mDocxService.Susbstitute(this.mSessionId, aKey,aValue);
        }

        /// <summary>
        /// Sends all pairs added since the last call in one batch.
        /// </summary>
        public void Substitute()
        {
            mDocxService.Susbstitute2(this.mSessionId, mKeyValue);
            // A fresh table is needed so that pairs already applied are not sent again by the next
            // call.
            mKeyValue = GetNewKeyValuesTable();
        }

        /// <summary>
        /// Appends text at a placemark; any text that contains both '[' and ']' is parsed into
        /// styled runs, and all other text is added as one plain string.
        /// </summary>
        public void AddText(string aPlaceMark, string aText)
        {
            try
            {
                // The check is only for the presence of both characters, so their order or pairing
                // is not checked here.
                if (aText.Contains("[") && aText.Contains("]"))
                {
                    // Example: "[TACbu]Title[N]" splits into "", "TACbu]Title" and "N]", which
                    // gives three runs: an empty one, "Title" with style TACbu, and an empty one
                    // with no style.
                    string[] lC1 = aText.Split('[');
                    Text[] rc1 = new Text[lC1.Length];
                    for (int j = 0; j < lC1.Length; j++)
                    {
                        rc1[j] = new Text();
                        if (lC1[j].Contains("]"))
                        {
                            // Only the text between the first and second ']' of a segment becomes
                            // run text; the part before the first ']' is the style name.
                            string[] rRslt = lC1[j].Split(']');
                            rc1[j].TextContent = rRslt[1];
                            // The name "N" adds no style, so "[N]" ends a styled stretch and
                            // leaves the following text in the paragraph's own style.
                            if (rRslt[0] != "N")
                                rc1[j].StyleName = rRslt[0];
                        }
                        else
                            rc1[j].TextContent = lC1[j];
                    }
                    // All runs go into one row of one paragraph, so a single call adds exactly one
                    // paragraph at the placemark.
                    Row lRow1 = new Row();
                    lRow1.Texts = rc1;
                    Paragraph lParagraph1 = new Paragraph();
                    lParagraph1.Rows = new Row[] { lRow1 };
                    mDocxService.AddText2(mSessionId, aPlaceMark, new Paragraph[] { lParagraph1 });
                }
                else
                    mDocxService.AddText(mSessionId, aPlaceMark, new string[] { aText });
            }
            catch(Exception ex)
            {
                // The placemark, the text and the original exception are attached to help trace
                // which value failed.
                throw new Exception(ex.Message + "| \n" + aPlaceMark + "| \n" + aText + "| \n", ex);
            }
            
        }

        /// <summary>
        /// Fills a placemark with one paragraph for each line of aText and then deletes the
        /// placemark, so it can be called only once per placemark name until a new placemark with
        /// that name exists.
        /// </summary>
        public void SubstituteText(string aPlaceMark, string aText)
        {
            try
            {
                // Removes a single trailing newline so that it does not produce an empty last
                // paragraph; "a\nb\n" becomes "a\nb".
                if (aText.EndsWith("\n"))
                    aText = aText.Remove(aText.LastIndexOf("\n"));

                // The two-level mode is chosen only when some line after the first begins with
                // 'ß'; a 'ß' on the first line alone does not switch it on.
                if (aText.Contains("\nß"))
                {
                    // In this mode each line sets the paragraph style before its text is added:
                    // TACLVL2 for a line marked with 'ß', which is removed, and TACLVL1 for any
                    // other line. Example: "A\nßB" adds A in TACLVL1 and B in TACLVL2.
                    string[] list = aText.Split('\n');
                    foreach (string lP in list)
                    {
                        if (lP.StartsWith("ß"))
                        {
                            this.mDocxService.SetParagraphStyle(this.mSessionId, aPlaceMark, "TACLVL2");
                            this.AddText(aPlaceMark, lP.Remove(0, 1));
                        }
                        else
                        {
                            this.mDocxService.SetParagraphStyle(this.mSessionId, aPlaceMark, "TACLVL1");
                            this.AddText(aPlaceMark, lP);
                        }
                    }
                }
                else
                {
                    // Each line becomes its own AddText call, so a line may carry its own bracket
                    // markup, as in "[TACb]Current Year-1[N]\n[TACb]2023[N]".
                    string[] list = aText.Split('\n');

                    foreach (string lP in list)
                        this.AddText(aPlaceMark, lP);
                }
                // Deleting the placemark lets another table with cells of the same names be filled
                // later, as FillRorwaTables does for its second table.
                this.DeletePlaceMark(aPlaceMark);
            }
            catch(Exception ex)
            {
                // Wraps the error with the placemark and text in the same way as AddText.
                throw new Exception(ex.Message + "| \n" + aPlaceMark + "| \n" + aText + "| \n", ex);
            }
        }

        public void SetParagraphStyle(string aPlaceMark,string aStyleMark)
        {
            mDocxService.SetParagraphStyle(mSessionId, aPlaceMark, aStyleMark);
        }

        /// <summary>
        /// Inserts a table at the position given by a placemark.
        /// </summary>
        /// <param name="aTemplateName"> A name of the table template. </param>
        /// <param name="aPlaceMark"> Placemark </param>
        /// <param name="aData"> Data to be inserted. </param>
        public void AddTable(string aTemplateName,string aPlaceMark, DataTable aData)
        {
            this.mDocxService.AddTable(this.mSessionId, aTemplateName, aPlaceMark, aData, false);
        }

        /// <summary>
        /// Wraps the single table in a new DataSet for the library call; a table that already
        /// belongs to another DataSet cannot be added and makes DataSet.Tables.Add throw.
        /// </summary>
        public void AddTable2(string aTemplateName, string aPlaceMark, DataTable aData)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(aData);

            this.mDocxService.AddTable2(this.mSessionId, aTemplateName, aPlaceMark, ds, false);
        }

        /// <summary>
        /// Inserts a row to a table defined by aTemplateName parameter.
        /// </summary>
        /// <param name="aTemplateName">A name of the table row template.</param>
        /// <param name="aData">Data </param>
        /// <param name="aLine"> a line above the row </param>
        public void AddTableRow(string aTemplateName, string[] aData, bool aLine)
        {
            
            // With aLine false the border is left at its defaults, and with aLine true only the
            // top edge is set to a single line; one border object is passed for the whole row.
            CellBorder aCB = new CellBorder();

            if (aLine)
                aCB.top = BorderStyle.single;

            this.mDocxService.AddTableRow(this.mSessionId, aTemplateName, aData, new CellBorder[]{aCB}, true);
        }

        public void DeletePlaceMark(string aPlaceMark)
        {
            this.mDocxService.DeletePlaceMark(this.mSessionId, aPlaceMark);
        }
        public void DeleteTableTemplate(string aTemplateName)
        {
            this.mDocxService.DeleteTableTemplate(this.mSessionId, aTemplateName);
        }
        public void DeleteTableRowTemplate(string aTemplateName)
        {
            this.mDocxService.DeleteTableRowTemplate(this.mSessionId, aTemplateName);
        }
        /// <summary>
        /// Passes the names to the library and returns its answer about the bookmarks in the
        /// current document.
        /// </summary>
        public bool CheckBookMarks(string[] aBookmarks)
        {
            return this.mDocxService.CheckBookMarks(this.mSessionId, aBookmarks);
        }

        /// <summary>
        /// Copies content from the session aSessionIdFrom into the current document, passing
        /// aBookmark both as the target placemark and as the source name.
        /// </summary>
        public void InsertBeforePlacemark(string aSessionIdFrom,string aBookmark)
        {
            this.mDocxService.InsertBeforePlacemark(this.mSessionId,aSessionIdFrom,aBookmark,aBookmark);
        }

        /// <summary>
        /// Returns the finished document and clears the session id, so later edits on this instance
        /// need a new CreateWord or OpenWord first.
        /// </summary>
        public byte[] GetDocxFile()
        {
            byte[] rByteArray = this.mDocxService.GetDocxFile(this.mSessionId);
            this.mSessionId = null;
            return rByteArray;
        }

        /// <summary>
        /// Rows pile up until the parameterless Substitute sends them; the table has no key
        /// constraint, so the same key can be added more than once.
        /// </summary>
        public void AddKeyValueRow(string aKey, string aValue)
        {
            DataRow lDR = mKeyValue.NewRow();
            lDR["key"] = aKey;
            lDR["value"] = aValue;
            mKeyValue.Rows.Add(lDR);
        }

        /// <summary>
        /// Both columns are untyped, which gives them the default string type, matching the string
        /// values from AddKeyValueRow.
        /// </summary>
        private static DataTable GetNewKeyValuesTable()
        {
            DataTable rDT = new DataTable("KeyValue");
            rDT.Columns.Add("key");
            rDT.Columns.Add("value");
            return rDT;
        }

        /// <summary>
        /// Builds the document on a new instance, not on this one, and returns its bytes; this
        /// instance only supplies the filling methods.
        /// </summary>
        public byte[] CreateCYRENORExport1(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, string aTmpPath, bool aLocal, bool aDeleteTemps,string aCodeLanguage, Logger aLog)
        {
            /// zalozim word export
            CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_2");

            // The result is not used here; the session id is read straight from the field on the
            // next line.
            lDocx.CreateWord();

            // An empty session means that no document exists to edit, so the export stops before
            // any filling step.
            if (string.IsNullOrEmpty(lDocx.mSessionId))
            {
                throw new Exception("CreateWord method failed.");
            }

            /// Vyplnim header of Executive Summary
            CreateExecutiveSummary(aDb, aIdFolder, aIdApprovalProcedure, lDocx, aLocal, aCodeLanguage);

            // Runs after the header, so the analysis parts are added to an already filled
            // document.
            FillExecutiveSummaryFromAnalyses(aDb, aIdFolder, aIdApprovalProcedure, lDocx, aDeleteTemps, aTmpPath, aCodeLanguage, aLog);

            /// export zda
            return lDocx.GetDocxFile();
        }

        /// <summary>
        /// Same steps and template as CreateCYRENORExport1; only the header-filling method differs.
        /// </summary>
        public byte[] CreateCYRENORExport2(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, string aTmpPath, bool aLocal, bool aDeleteTemps, string aCodeLanguage, Logger aLog)
        {
            /// zalozim word export
            CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_2");

            lDocx.CreateWord();

            if (string.IsNullOrEmpty(lDocx.mSessionId))
            {
                throw new Exception("CreateWord method failed.");
            }

            /// Vyplnim header of Executive Summary
            CreateExecutiveSummaryBigShift(aDb, aIdFolder, aIdApprovalProcedure, lDocx, aLocal, aCodeLanguage);

            FillExecutiveSummaryFromAnalyses(aDb, aIdFolder, aIdApprovalProcedure, lDocx, aDeleteTemps, aTmpPath, aCodeLanguage, aLog);

            /// export zda
            return lDocx.GetDocxFile();
        }

        /// <summary>
        /// Same steps again with a third header method, which takes no aLocal argument.
        /// </summary>
        public byte[] CreateCYRENORExport3(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, string aTmpPath, bool aLocal, bool aDeleteTemps, string aCodeLanguage, Logger aLog)
        {
            /// zalozim word export
            CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_2");

            lDocx.CreateWord();

            if (string.IsNullOrEmpty(lDocx.mSessionId))
            {
                throw new Exception("CreateWord method failed.");
            }

            /// Vyplnim header of Executive Summary
            CreateExecutiveSummaryNew(aDb, aIdFolder, aIdApprovalProcedure, lDocx, aCodeLanguage);

            FillExecutiveSummaryFromAnalyses(aDb, aIdFolder, aIdApprovalProcedure, lDocx, aDeleteTemps, aTmpPath, aCodeLanguage, aLog);

            /// export zda
            return lDocx.GetDocxFile();
        }

        /// <summary>
        /// For every stored spreadsheet linked to the chosen document, adds two labelled
        /// profitability tables at the RRW placemark, headed in CZK and in EUR.
        /// </summary>
        private void FillRorwaTables(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, CreditLimitPurposeFormatter aDocx, string aTmpPath, bool aDeleteTemps, string aCodeLanguage, Logger aLog)
        {
            long lUSDocId;
            DataTable lUSDocs;
            string lTmpFilePath;
            ExcelFile lExFile;

            // Uses the approved document when the main approval procedure is approved, and
            // otherwise the document currently in the folder.
            if(DataCore.IsMainApprovalProcedureApproved(aDb,aIdApprovalProcedure))
                lUSDocId = DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_OLI/001");
                else
            lUSDocId = DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_OLI/001");

            lUSDocs = DataCore.GetDocumentUSDocs(aDb, lUSDocId, aIdApprovalProcedure, aCodeLanguage);


            // Each row is written to a temporary file so that ExcelFile can read it from disk.
            foreach (DataRow row in lUSDocs.Rows)
            {
                lTmpFilePath = exportCore.WriteUSDocToFile(aDb, aTmpPath, Convert.ToInt64(row["IDUSDOC"]), aLog);

                lExFile = new ExcelFile(lTmpFilePath);
                // The finally block closes the spreadsheet and removes the temporary file even
                // when one of the substitutions throws.
                try
                {
                // Both headings and all cell values are read with first argument 3; the second
                // argument is 1 for headings and 2, 3 or 4 for the three year columns.
                aDocx.AddText("RRW", "[TACbu]" + lExFile.GetCellValue(3, 1, 1) + "[N]");
                aDocx.AddText("RRW", "[TACi]" +  lExFile.GetCellValue(3, 1, 2) + "[N]");

                // Adds an empty table whose cells carry the R_ names, and the SubstituteText calls
                // that follow fill each named cell and delete it.
                aDocx.AddTable("RRW.TEMPL", "RRW", GetRorwaEmptyTable());
                aDocx.SubstituteText("R_RRW", "[TACb]Client/GCC Profitability Overview[N]\n[TACb](in CZK tsd.)[N]");
                aDocx.SubstituteText("R_Year1", "[TACb]Current Year-1[N]\n[TACb]" + lExFile.GetCellValue(3, 2, 5) + "[N]");
                aDocx.SubstituteText("R_Year2", "[TACb]Current Year expected[N]\n[TACb]" + lExFile.GetCellValue(3, 3, 5) + "[N]");
                aDocx.SubstituteText("R_Year3", "[TACb]Current Year+1[N]\n[TACb]" + lExFile.GetCellValue(3, 4, 5) + "[N]");
                aDocx.SubstituteText("R_R1", "Net Interest Contribution Asset Side");
                aDocx.SubstituteText("R_R1_1", (lExFile.GetCellValue(3, 2, 6)).ToString());
                aDocx.SubstituteText("R_R1_2", (lExFile.GetCellValue(3, 3, 6)).ToString());
                aDocx.SubstituteText("R_R1_3", (lExFile.GetCellValue(3, 4, 6)).ToString());
                aDocx.SubstituteText("R_R2", "Net Interest Contribution Liabilities Side");
                aDocx.SubstituteText("R_R2_1", lExFile.GetCellValue(3, 2, 7).ToString());
                aDocx.SubstituteText("R_R2_2", lExFile.GetCellValue(3, 3, 7).ToString());
                aDocx.SubstituteText("R_R2_3", lExFile.GetCellValue(3, 4, 7).ToString());
                aDocx.SubstituteText("R_R3", "[TACb]Interest Result[N]");
                aDocx.SubstituteText("R_R3_1", "[TACb]" + lExFile.GetCellValue(3, 2, 9) + "[N]");
                aDocx.SubstituteText("R_R3_2", "[TACb]" + lExFile.GetCellValue(3, 3, 9) + "[N]");
                aDocx.SubstituteText("R_R3_3", "[TACb]" + lExFile.GetCellValue(3, 4, 9) + "[N]");
                aDocx.SubstituteText("R_R4", "Fee and Commission Income");
                aDocx.SubstituteText("R_R4_1", lExFile.GetCellValue(3, 2, 11).ToString());
                aDocx.SubstituteText("R_R4_2", lExFile.GetCellValue(3, 3, 11).ToString());
                aDocx.SubstituteText("R_R4_3", lExFile.GetCellValue(3, 4, 11).ToString());
                aDocx.SubstituteText("R_R5", "Trading Income");
                aDocx.SubstituteText("R_R5_1", lExFile.GetCellValue(3, 2, 12).ToString());
                aDocx.SubstituteText("R_R5_2", lExFile.GetCellValue(3, 3, 12).ToString());
                aDocx.SubstituteText("R_R5_3", lExFile.GetCellValue(3, 4, 12).ToString());
                aDocx.SubstituteText("R_R6", "[TACb]Total Net Revenues (before internal cost)[N]");
                aDocx.SubstituteText("R_R6_1", "[TACb]" + lExFile.GetCellValue(3, 2, 14) + "[N]");
                aDocx.SubstituteText("R_R6_2", "[TACb]" + lExFile.GetCellValue(3, 3, 14) + "[N]");
                aDocx.SubstituteText("R_R6_3", "[TACb]" + lExFile.GetCellValue(3, 4, 14) + "[N]");
                aDocx.SubstituteText("R_R7", "[TACb]Average Risk Weighted Assets p.a.[N]");
                aDocx.SubstituteText("R_R7_1", "[TACb]" + lExFile.GetCellValue(3, 2, 16) + "[N]");
                aDocx.SubstituteText("R_R7_2", "[TACb]" + lExFile.GetCellValue(3, 3, 16) + "[N]");
                aDocx.SubstituteText("R_R7_3", "[TACb]" + lExFile.GetCellValue(3, 4, 16) + "[N]");
                aDocx.SubstituteText("R_R8", "[TACb]RORWA p.a. (in bps)[N]");
                aDocx.SubstituteText("R_R8_1", "[TACb]" + lExFile.GetCellValue(3, 2, 18) + "[N]");
                aDocx.SubstituteText("R_R8_2", "[TACb]" + lExFile.GetCellValue(3, 3, 18) + "[N]");
                aDocx.SubstituteText("R_R8_3", "[TACb]" + lExFile.GetCellValue(3, 4, 18) + "[N]");
                // The single-space paragraph separates this table from the next heading.
                aDocx.AddText("RRW", " ");

                // The second table reads a lower block of rows from the same sheet with the same
                // layout, third argument 22 to 39 in place of 1 to 18.
                aDocx.AddText("RRW", "[TACbu]" + lExFile.GetCellValue(3, 1, 22) + "[N]");
                aDocx.AddTable("RRW.TEMPL", "RRW", GetRorwaEmptyTable());
                aDocx.SubstituteText("R_RRW", "[TACb]Client/GCC Profitability Overview[N]\n[TACb](in EUR tsd.)[N]");
                aDocx.SubstituteText("R_Year1", "[TACb]Current Year-1[N]\n[TACb]" + lExFile.GetCellValue(3, 2, 26) + "[N]");
                aDocx.SubstituteText("R_Year2", "[TACb]Current Year expected[N]\n[TACb]" + lExFile.GetCellValue(3, 3, 26) + "[N]");
                aDocx.SubstituteText("R_Year3", "[TACb]Current Year+1[N]\n[TACb]" + lExFile.GetCellValue(3, 4, 26) + "[N]");
                aDocx.SubstituteText("R_R1", "Net Interest Contribution Asset Side");
                aDocx.SubstituteText("R_R1_1", (lExFile.GetCellValue(3, 2, 27)).ToString());
                aDocx.SubstituteText("R_R1_2", (lExFile.GetCellValue(3, 3, 27)).ToString());
                aDocx.SubstituteText("R_R1_3", (lExFile.GetCellValue(3, 4, 27)).ToString());
                aDocx.SubstituteText("R_R2", "Net Interest Contribution Liabilities Side");
                aDocx.SubstituteText("R_R2_1", lExFile.GetCellValue(3, 2, 28).ToString());
                aDocx.SubstituteText("R_R2_2", lExFile.GetCellValue(3, 3, 28).ToString());
                aDocx.SubstituteText("R_R2_3", lExFile.GetCellValue(3, 4, 28).ToString());
                aDocx.SubstituteText("R_R3", "[TACb]Interest Result[N]");
                aDocx.SubstituteText("R_R3_1", "[TACb]" + lExFile.GetCellValue(3, 2, 30) + "[N]");
                aDocx.SubstituteText("R_R3_2", "[TACb]" + lExFile.GetCellValue(3, 3, 30) + "[N]");
                aDocx.SubstituteText("R_R3_3", "[TACb]" + lExFile.GetCellValue(3, 4, 30) + "[N]");
                aDocx.SubstituteText("R_R4", "Fee and Commission Income");
                aDocx.SubstituteText("R_R4_1", lExFile.GetCellValue(3, 2, 32).ToString());
                aDocx.SubstituteText("R_R4_2", lExFile.GetCellValue(3, 3, 32).ToString());
                aDocx.SubstituteText("R_R4_3", lExFile.GetCellValue(3, 4, 32).ToString());
                aDocx.SubstituteText("R_R5", "Trading Income");
                aDocx.SubstituteText("R_R5_1", lExFile.GetCellValue(3, 2, 33).ToString());
                aDocx.SubstituteText("R_R5_2", lExFile.GetCellValue(3, 3, 33).ToString());
                aDocx.SubstituteText("R_R5_3", lExFile.GetCellValue(3, 4, 33).ToString());
                aDocx.SubstituteText("R_R6", "[TACb]Total Net Revenues (before internal cost)[N]");
                aDocx.SubstituteText("R_R6_1", "[TACb]" + lExFile.GetCellValue(3, 2, 35) + "[N]");
                aDocx.SubstituteText("R_R6_2", "[TACb]" + lExFile.GetCellValue(3, 3, 35) + "[N]");
                aDocx.SubstituteText("R_R6_3", "[TACb]" + lExFile.GetCellValue(3, 4, 35) + "[N]");
                aDocx.SubstituteText("R_R7", "[TACb]Average Risk Weighted Assets p.a.[N]");
                aDocx.SubstituteText("R_R7_1", "[TACb]" + lExFile.GetCellValue(3, 2, 37) + "[N]");
                aDocx.SubstituteText("R_R7_2", "[TACb]" + lExFile.GetCellValue(3, 3, 37) + "[N]");
                aDocx.SubstituteText("R_R7_3", "[TACb]" + lExFile.GetCellValue(3, 4, 37) + "[N]");
                aDocx.SubstituteText("R_R8", "[TACb]RORWA p.a. (in bps)[N]");
                aDocx.SubstituteText("R_R8_1", "[TACb]" + lExFile.GetCellValue(3, 2, 39) + "[N]");
                aDocx.SubstituteText("R_R8_2", "[TACb]" + lExFile.GetCellValue(3, 3, 39) + "[N]");
                aDocx.SubstituteText("R_R8_3", "[TACb]" + lExFile.GetCellValue(3, 4, 39) + "[N]");
                // Spacing after the second table, before the next spreadsheet's output.
                aDocx.AddText("RRW", " ");
                }
                finally
                {
                // Closing the spreadsheet before deleting the file is needed, because an open file
                // may not be deletable.
                lExFile.Dispose();

                if (aDeleteTemps)
                    exportCore.DeleteTmpFile(lTmpFilePath);
                }

            }

            // Removes the table template and the placemark only after all spreadsheets have been
            // added, since every AddTable in the loop needs both.
            aDocx.DeleteTableTemplate("RRW.TEMPL");
            aDocx.DeletePlaceMark("RRW");
        }




        /// <summary>
        /// Returns a nine-row table: a header row of title and three years, followed by eight line
        /// items, each with a label and three year values. Each cell holds a placemark name inside
        /// '#' signs that matches a SubstituteText call in FillRorwaTables.
        /// </summary>
        private static DataTable GetRorwaEmptyTable()
        {
            DataTable rDT = new DataTable("RRW");
            rDT.Columns.Add("prvni");
            rDT.Columns.Add("druhy");
            rDT.Columns.Add("treti");
            rDT.Columns.Add("ctvrty");

            rDT.Rows.Add("#R_RRW#", "#R_Year1#", "#R_Year2#", "#R_Year3#");
            rDT.Rows.Add("#R_R1#", "#R_R1_1#", "#R_R1_2#", "#R_R1_3#");
            rDT.Rows.Add("#R_R2#", "#R_R2_1#", "#R_R2_2#", "#R_R2_3#");
            rDT.Rows.Add("#R_R3#", "#R_R3_1#", "#R_R3_2#", "#R_R3_3#");
            rDT.Rows.Add("#R_R4#", "#R_R4_1#", "#R_R4_2#", "#R_R4_3#");
            rDT.Rows.Add("#R_R5#", "#R_R5_1#", "#R_R5_2#", "#R_R5_3#");
            rDT.Rows.Add("#R_R6#", "#R_R6_1#", "#R_R6_2#", "#R_R6_3#");
            rDT.Rows.Add("#R_R7#", "#R_R7_1#", "#R_R7_2#", "#R_R7_3#");
            rDT.Rows.Add("#R_R8#", "#R_R8_1#", "#R_R8_2#", "#R_R8_3#");

            return rDT;
        }



        /// <summary>
        /// Analyzy naparsuje do docx exportu zda.
        /// </summary>
        private void FillExecutiveSummaryFromAnalyses(DBLib aDb, long aIdFolder, long aIdApprovalProcedure,CreditLimitPurposeFormatter aDocx,bool aDeleteTemps,string aTmpPath,string aCodeLanguage,Logger aLog)
        {
            // The list of analyses for the folder and procedure; only those of type CORPORATE are
            // inserted.
            DataTable lTableAnalyses = DataCore.GetFolderAnalyses(aDb, aIdFolder, aIdApprovalProcedure);
            long lIdUSDoc;
            string lFileName;
            byte[] lContent;
            CreditLimitPurposeFormatter lDocxPart;
            string lPartSesId;


            // A separate document is created and filled once, and its session is then used as the
            // source copied for each analysis.
            CreditLimitPurposeFormatter lDocxAnalysisPart = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_AnalysisPart");
            string lSesId = lDocxAnalysisPart.CreateWord();
            FillExecutiveSummaryPart(aDb, aIdFolder, aIdApprovalProcedure, lDocxAnalysisPart, aTmpPath, aDeleteTemps, aCodeLanguage, aLog);

            foreach (DataRow row in lTableAnalyses.Rows)
            {
                // The analysis type is fetched separately for each row, with one database call per
                // analysis.
                if (DataCore.GetFolderAnalyseType(aDb, Convert.ToInt64(row["IDANALYSIS"])) == "CORPORATE")
                {


                    lIdUSDoc = DataCore.GetMainAnalysisIdUSDoc(aDb, Convert.ToInt64(row["IDANALYSIS"]), aIdApprovalProcedure);

                    lContent = exportCore.GetUSDocFileContent(aDb, lIdUSDoc, out lFileName, aLog);

                    // Only files whose name contains ".docx" after the first character are merged;
                    // any other analysis is skipped without error.
                    if (lFileName.IndexOf(".docx") > 0)
                    {
                        // The part is inserted before the substitution, so a PART_IDENT brought in
                        // by this copy gets this partner's name before the next copy adds another.
                        aDocx.InsertBeforePlacemark(lSesId, "ANALYSIS_PART");
                        aDocx.Substitute(new string[] { "PART_IDENT" }, new string[] { row["PARTNER"].ToString() });

                        lDocxPart = new CreditLimitPurposeFormatter();
                        // The analysis bytes are opened as a document of their own so that their
                        // sections can be copied by session id.
                        lPartSesId = lDocxPart.OpenWord(lContent);

                        if (string.IsNullOrEmpty(lPartSesId))
                        {
                            // When the analysis cannot be opened, its part and partner name stay
                            // in the document with no sections.
                            continue;
                        }

                        // The same analysis session is the source for all six placemarks, in
                        // document order from SECT1 to ANNEX.
                        aDocx.InsertBeforePlacemark(lPartSesId, "SECT1");
                        aDocx.InsertBeforePlacemark(lPartSesId, "SECT2");
                        aDocx.InsertBeforePlacemark(lPartSesId, "SECT3");
                        aDocx.InsertBeforePlacemark(lPartSesId, "SECT4");
                        aDocx.InsertBeforePlacemark(lPartSesId, "SECT5");
                        aDocx.InsertBeforePlacemark(lPartSesId, "ANNEX");

                        
                        // These placemarks are deleted on each pass, so sections from a later
                        // analysis go to SECT and ANNEX placemarks that exist at that time.
                        aDocx.DeletePlaceMark("SECT1");
                        aDocx.DeletePlaceMark("SECT2");
                        aDocx.DeletePlaceMark("SECT3");
                        aDocx.DeletePlaceMark("SECT4");
                        aDocx.DeletePlaceMark("SECT5");
                        aDocx.DeletePlaceMark("ANNEX");
                    }
                }
            }

            // Removed once after the loop, because each analysis is inserted before this
            // placemark.
            aDocx.DeletePlaceMark("ANALYSIS_PART");
        }
    }
}
