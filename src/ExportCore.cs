/*
 * Drives queued exports stored in ID_EXPORTUAF and renders export documents to PDF.
 * GetNextExportRequest claims the oldest row in state 1 by moving it to state 2 and returns it as
 * an ExportRequest. The outcome is then recorded with SaveGeneratedExport (state 3, with the file)
 * or SaveFailedExport (state 4, with a message). The print methods fetch attachments from the file
 * store, build Word-based or table-based PDFs, and merge several PDFs page by page with
 * iTextSharp. They use temporary files on disk, which are removed when aDeleteTemps is set.
 */
using cz.belletix.db;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;

namespace EldeRio
{
	public class ExportCore
	{
		public static ExportRequest GetNextExportRequest(DBLib aDb)
		{
			// All pending rows are read, but each call claims only the first one, which has the
			// earliest REQUESTDAT.
			string sqlSelect = @"SELECT * FROM ID_EXPORTUAF WHERE IDEXPORTSTATE = 1 ORDER BY REQUESTDAT";

			DataTable lResults = new DataTable();
			aDb.FillDataTable(lResults, sqlSelect, null);

			if (lResults.Rows.Count == 0)
				return null;
			else
			{
				// The row is moved to state 2 before the request object is built, so later calls
				// no longer select it.
				string lSqlUpdate = "UPDATE ID_EXPORTUAF SET IDEXPORTSTATE = 2 WHERE IDEXPORTUAF = @ID";
				ParameterCollection lPars = new ParameterCollection(aDb);
				lPars.AddLong("ID", lResults.Rows[0]["IDEXPORTUAF"]);
				aDb.ExecuteNonQuery(lSqlUpdate, lPars);

				ExportRequest lExpReq = new ExportRequest();
				lExpReq.IdExport = Convert.ToInt64(lResults.Rows[0]["IDEXPORTUAF"]);
				lExpReq.IdFolder = Convert.ToInt64(lResults.Rows[0]["IDFOLDER"]);
				lExpReq.IdApprovalProcedure = Convert.ToInt64(lResults.Rows[0]["IDAPPROVALPROCEDURE"]);
				lExpReq.ExportType = lResults.Rows[0]["EXPORTTYPE"].ToString();
				lExpReq.ExportFormat = lResults.Rows[0]["EXPORTFORMAT"].ToString();

				// Each request carries an ExportCore, through which the caller can record the
				// result with SaveGeneratedExport or SaveFailedExport.
				lExpReq.exportCore = new ExportCore();
				return lExpReq;
			}
		}


		//===============================================================================
		public void SaveGeneratedExport(DBLib aDb, long aIdExport, string aFileName, string aFileType, byte[] aFileContent) {
			// GENERATEDAT comes from the database clock via SYSDATE. FILELENGTH is the byte count
			// of aFileContent.
			string lSqlUpdate = "UPDATE ID_EXPORTUAF SET IDEXPORTSTATE = 3, FILENAME = @FNAME, FILETYPE = @FTYPE, FILELENGTH = @FLEN, FILECONTENT = @CONT, GENERATEDAT = SYSDATE WHERE IDEXPORTUAF = @ID";
			ParameterCollection lPars = new ParameterCollection(aDb);
			lPars.AddLong("ID", aIdExport);
			lPars.AddString("FNAME", aFileName);
			lPars.AddString("FTYPE", aFileType);
			lPars.AddInt("FLEN", aFileContent.Length);
			lPars.Add("CONT", aFileContent);
			aDb.ExecuteNonQuery(lSqlUpdate, lPars);
		}

		//===============================================================================
		public void SaveFailedExport(DBLib aDb, long aIdExport, string aErrorMsg) {
			// Only the state, message and timestamp change; file columns keep whatever they held.
			string lSqlUpdate = "UPDATE ID_EXPORTUAF SET IDEXPORTSTATE = 4, GENERATORMSG = @MSG, GENERATEDAT = SYSDATE WHERE IDEXPORTUAF = @ID";
			ParameterCollection lPars = new ParameterCollection(aDb);
			lPars.AddLong("ID", aIdExport);
			lPars.AddString("MSG", aErrorMsg);
			aDb.ExecuteNonQuery(lSqlUpdate, lPars);
		}

		//===============================================================================
		public string WriteUSDocToFile(DBLib aDb, string aPath, long aIdUSDoc, Logger aLog) {
			string lFileName = string.Empty;

			// lFileName is filled through the out parameter, so the temp file keeps the stored
			// file's name.
			byte[] lFileContent = GetUSDocFileContent(aDb, aIdUSDoc, out lFileName, aLog);

			WriteBytesToTemp(lFileContent, aPath, lFileName, aLog);

			// This is the same path WriteBytesToTemp wrote to, ready for DeleteTmpFile.
			return Path.Combine(aPath, lFileName);
		}

		//===============================================================================
		public void DeleteTmpFile(string aFilePath) {
			File.Delete(aFilePath);
		}

		//===============================================================================
		public byte[] PrintUSDocToPdf(DBLib aDb, string aPath, long aIdUSDoc, bool aDeleteTemps, Logger aLog) {
			string lFileName = string.Empty;

			byte[] lFileContent = GetUSDocFileContent(aDb, aIdUSDoc, out lFileName, aLog);

			// The stored file's extension goes along with the bytes so the converter knows the
			// input format.
			return RB.Isor.Common.Pdf.PdfUtils.PrintFileToPdf(lFileContent, Path.GetExtension(lFileName));
		}


		//===============================================================================
		public byte[] PrintExecutiveSummaryToPdf(DBLib aDb, string aPath, long aIdFolder, long aIdApprovalProcedure, string aExportType, bool aDeleteTemps, string aCodeLanguage, Logger aLog) {
			byte[] lDocCont;
      // The _LOC variants contain LOC and so request the annex; their base names do not.
      bool lCreateAnnexe = aExportType.Contains("LOC");
      CreditLimitPurposeFormatter ld = new CreditLimitPurposeFormatter();

      // Each base type and its _LOC variant map to one generator: CYRENOR2 to
      // CreateCYRENORExport3, CYRENOR to CreateCYRENORExport1, and BIGSHIFT to
      // CreateCYRENORExport2. Any other value throws before anything is printed.
      switch (aExportType) {
        case "CYRENOR2":
        case "CYRENOR2_LOC":
          lDocCont = ld.CreateCYRENORExport3(aDb, aIdFolder, aIdApprovalProcedure, aPath, lCreateAnnexe, aDeleteTemps, aCodeLanguage, aLog);
          break;

        case "CYRENOR":
        case "CYRENOR_LOC":
          lDocCont = ld.CreateCYRENORExport1(aDb, aIdFolder, aIdApprovalProcedure, aPath, lCreateAnnexe, aDeleteTemps, aCodeLanguage, aLog);
          break;

        case "BIGSHIFT":
        case "BIGSHIFT_LOC":
          lDocCont = ld.CreateCYRENORExport2(aDb, aIdFolder, aIdApprovalProcedure, aPath, lCreateAnnexe, aDeleteTemps, aCodeLanguage, aLog);
          break;

        default:
          throw new Exception("Export type '" + aExportType +"' Not implemented!");
      }


      byte[] lDocPdfCont = RB.Isor.Common.Pdf.PdfUtils.PrintWordFileToPdf(lDocCont);
      Queue lPdfDocuments = new Queue();
      lPdfDocuments.Enqueue(lDocPdfCont);

      // The forbearance PDF follows the main document, but only when its conversion returns a
      // non-empty array.
      byte[] lForbPdf = RB.Isor.Common.Pdf.PdfUtils.PrintWordFileToPdf(CreditLimitPurposeFormatter.CreateForbearance(aDb, aIdFolder, aIdApprovalProcedure, aCodeLanguage));
      if (lForbPdf.Length != 0)
        lPdfDocuments.Enqueue(lForbPdf);

      // Queue order decides page order in the merged output.
      return MergePdfDocuments(lPdfDocuments, aDeleteTemps);
		}

		//===============================================================================
		public byte[] PrintOverSublimitToPdf(DBLib aDb, string aPath, long aIdFolder, long aIdApprovalProcedure, bool aDeleteTemps, string aCodeLanguage,  DateTime aDateForRate, Logger aLog) {
			if (aLog != null) aLog.Write("PrintOverSublimitToPdf - získání dat - start");

			bool lApproved = DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure);

			DataTable lApproval = DataCore.GetApprovalProcedureInfo(aDb, aIdApprovalProcedure);
      // Every amount in the table below is divided by this EUR rate for aDateForRate.
      decimal lEUR = RB.Isor.Common.Lists.CurrencyRate.GetCurrencyRate(aDb, "EUR", aDateForRate);

			// The footer text is the folder code, then the approval procedure's creation and
			// closing dates joined by a dash.
			string lRegularStr = DataCore.GetFolderCode(aDb, aIdFolder) +", " + Format2.DateToStringShortSafe(aDb, lApproval.Rows[0]["CREATEDAT"]) + " - " + Format2.DateToStringShortSafe(aDb, lApproval.Rows[0]["DATECLOSED"]);
			// An approved procedure takes the C_OLI/001 document item from the approved documents;
			// otherwise it comes from the folder's current documents.
			long lDocumentItemID = lApproved ? DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_OLI/001") : DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_OLI/001");

			DataTable lLimits = DataCore.GetOverLimits(aDb, lDocumentItemID, aCodeLanguage, aDateForRate);            
			DataTable lLimValues = DataCore.GetOverDrawLimitValues(aDb, lDocumentItemID);

			DataTable lDraws = DataCore.GetOverDrawings(aDb, lDocumentItemID);
			string lNotes = DataCore.GetOverLimitNote(aDb, lDocumentItemID);

			int lColCount = lLimits.Rows.Count + 2;  //pocet sloupcu = pocet limitu + prazdne misto nad dluznikem + vysledny sloupec: podrozvahove + LoC
			// With 4 limits, lColCount is 6 and lLeftColumnWidth is 100 / 7 = 14 by integer
			// division. lColumnWidth is then 100 - 5 * 14 = 30, giving 30,14,14,14,14,14.
			int lLeftColumnWidth = 100 / (lColCount + 1);
			int lColumnWidth = 100 - (lColCount - 1) * lLeftColumnWidth;
			string lColumnsWidthString = lColumnWidth.ToString();
			for (int i = 1; i < lColCount; i++)
				lColumnsWidthString = lColumnsWidthString + "," + lLeftColumnWidth.ToString();
			if (aLog != null) aLog.Write("PrintOverSublimitToPdf - získání dat - end");

			// The PDF is written to aPath + Tmp.pdf, the same path ReadPdfFromFile reads back at
			// the end.
			PDF.PDFDokument lPdfDoc = new PDF.PDFDokument(aPath + "Tmp.pdf", true, "LANDSCAPE", "N", "E");

			int lFontSize = 7;
			int lIteracia = 0;
			bool lIsNextPage = true;
			int lCntLimits = lLimits.Rows.Count;
			StringBuilder lSb = null;
      string lHlaska = "";
			try {
				//ak je niesto chyba, vyplivne to len jednu prazdnu stranu....
				if (lLimits.Rows.Count > 0 && lDraws.Rows.Count>0) {
					while (lIsNextPage) {
						// Limits go nine per table. With 20 limits, passes 0 and 1 take 9 each and
						// keep lIsNextPage set, since 9 and 18 are below 20. Pass 2 takes min(2,
						// 9) = 2, and 18 + 2 = 20 ends the loop, giving three tables.
						int lCnt = Math.Min(lCntLimits - 9 * lIteracia, 9);
						lIsNextPage = 9 * lIteracia + lCnt < lCntLimits;
						// Eleven columns: the partner, its LIMIT value, then nine limit columns,
						// with empty cells as padding when a table holds fewer than nine limits.
						lSb = new StringBuilder("<table rows=\"1\" cols=\"11\" width=\"100\" colwidths=\"20,8,8,8,8,8,8,8,8,8,8\">");

            lHlaska = "Header 1";
						lSb.Append("<tr>");
						lSb.Append("<td fontSize=\"" + lFontSize + "\" border-left=\"1\" border-top=\"1\" border-right=\"1\" colspan=\"2\"></td>");
            int cntMerge;
            int preskocitPocet = 0;
            for (int i = 1; i <= lCnt; i++) {
							int iLimVal = 9 * lIteracia + i - 1;
							DataRow currRow = lLimits.Rows[iLimVal];
              // SLIMCNT is the number of consecutive limits sharing one header cell. With 3,3,3,1
              // the first limit emits a cell spanning 3 and sets the skip count to 2. The next two
              // only decrement it, and the fourth emits a single cell. The skip count restarts at
              // zero for each table.
              cntMerge = Convert.ToInt32(currRow["SLIMCNT"]);

              if (cntMerge > 1) {
                if (preskocitPocet == 0) {
                  preskocitPocet = cntMerge - 1; //sucasny teraz neskipujem
                  lSb.Append("<td fontSize=\"" + lFontSize + "\" align=\"center\" border-top=\"1\" border-right=\"1\" colspan=\"" + cntMerge.ToString() + "\">" + Format2.SafeStringForXml(currRow["LIMITNAMEEUR"].ToString().Replace("<br>" ,"\n")) +"</td>");
                } else {
                  preskocitPocet--;
                }
              } else { 
                lSb.Append("<td fontSize=\"" + lFontSize + "\" align=\"center\" border-top=\"1\" border-right=\"1\">" + Format2.SafeStringForXml(currRow["LIMITNAMEEUR"].ToString().Replace("<br>", "\n")) + "</td>");
              }
						}
						if (lCnt < 9) {
							for (int i = lCnt + 1; i <= 9; i++) {
								lSb.Append("<td></td>");
							}
						}
						lSb.Append("</tr>");

            //Druhy riadok
            lHlaska = "Header 2";
            lSb.Append("<tr>");
						lSb.Append("<td border-left=\"1\" border-bottom=\"1\" border-right=\"1\" colspan=\"2\"></td>");
						// The second header row has no merging: each limit gets its own sublimit
						// cell.
						for (int i = 1; i <= lCnt; i++) {
							int iLimVal = 9 * lIteracia + i - 1;
							DataRow currRow = lLimits.Rows[iLimVal];
							lSb.Append("<td fontSize=\"" + lFontSize + "\" align=\"center\" border-bottom=\"1\" border-right=\"1\">" + Format2.SafeStringForXml(currRow["SUBLIMITNAMEEUR"].ToString().Replace("<br>", "\n")) + "</td>");
						}
						if (lCnt < 9) {
							for (int i = lCnt + 1; i <= 9; i++) {
								lSb.Append("<td></td>");
							}
						}
						lSb.Append("</tr>");


            //Data = pocet riadkov = dluznici
            int iGroup = 1;
            lHlaska = "Drawings Rows";
            foreach (DataRow lDrawRow in lDraws.Rows) {
              // lHlaska tracks the current stage and row, so the catch below can log where a
              // failure happened.
              lHlaska = "Drawings Rows " + iGroup.ToString();
              lSb.Append("<tr>");
              // dluznik
              lSb.Append("<td fontSize=\"" + lFontSize + "\" border-left=\"1\" border-bottom=\"1\" border-right=\"1\">" + Format2.SafeStringForXml(lDrawRow["PARTNER"].ToString()) + "</td>");
              // podrozvahovy = LO
              if (lDrawRow["LIMIT"] != DBNull.Value)
                lSb.Append("<td fontSize=\"" + lFontSize + "\" border-right=\"1\" border-bottom=\"1\" valign=\"middle\" align=\"right\">" + Format2.NumberToString(aDb, Convert.ToDecimal(lDrawRow["LIMIT"]) / lEUR, 2) + "</td>");
              else
                lSb.Append("<td fontSize=\"" + lFontSize + "\" border-right=\"1\" border-bottom=\"1\" align=\"center\"></td>");
							// dalsie sumy podla sloupcov
							for (int i = 1; i <= lCnt; i++) {
								int iLimVal = 9 * lIteracia + i - 1;
								DataRow currRow = lLimits.Rows[iLimVal];
								string lVal = "";

                DataRow[] lDRSums;
                // The value is looked up by IDOVERLIMIT when set; otherwise by IDDOCUMENTITEM with
                // IDCORPSUBLIMIT when that is set; otherwise by IDDOCUMENTITEM alone. Every branch
                // also matches the drawing's IDOVERDRAWING.
                if (currRow["IDOVERLIMIT"] != DBNull.Value)
                  lDRSums = lLimValues.Select("IDOVERLIMIT = " + currRow["IDOVERLIMIT"].ToString() + " AND IDOVERDRAWING = " + lDrawRow["IDOVERDRAWING"].ToString());
                else { 
                  if (currRow["IDCORPSUBLIMIT"] != DBNull.Value)
                    lDRSums = lLimValues.Select("IDDOCUMENTITEM = " + currRow["IDDOCUMENTITEM"].ToString() + " AND IDCORPSUBLIMIT = " + currRow["IDCORPSUBLIMIT"].ToString() + " AND IDOVERDRAWING = " + lDrawRow["IDOVERDRAWING"].ToString());
                  else
                    lDRSums = lLimValues.Select("IDDOCUMENTITEM = " + currRow["IDDOCUMENTITEM"].ToString() + " AND IDOVERDRAWING = " + lDrawRow["IDOVERDRAWING"].ToString());
                }

								// Only the first match is used; with no match or a null LIMIT the
								// cell stays empty.
								if (lDRSums.Length > 0) {
									if(lDRSums[0]["LIMIT"] != DBNull.Value) 
										lVal = Format2.NumberToStringR(aDb, Convert.ToDecimal(lDRSums[0]["LIMIT"]) / lEUR, 2);									
								}
								lSb.Append("<td fontSize=\"" + lFontSize + "\" align=\"right\" valign=\"middle\" border-bottom=\"1\" border-right=\"1\">" + lVal + "</td>");
							}
							if (lCnt < 9) {
								for (int i = lCnt + 1; i <= 9; i++) {
									lSb.Append("<td></td>");
								}
							}
							lSb.Append("</tr>");

              iGroup++;
            }
                        
						lSb.Append("</table>");

						PDF.Tabulka lTable = new PDF.Tabulka(lSb.ToString(), 0);
						lPdfDoc.PridejTabulku(lTable);
						// The next pass takes the next block of nine limits.
						lIteracia++;
					}
				}
			} catch (Exception e) {
				// Errors are logged, not rethrown, so the PDF is still produced with the tables
				// added so far plus the notes.
				if (aLog != null) aLog.Write("PrintOverSublimitToPdf - " + lHlaska + "\r\n" + e.Message);
			}
      //--------------------------------------

      //Cast - poznamka ku Registru sublimitov
      //------------------------------------------
      lSb = new StringBuilder("<table rows=\"1\" cols=\"1\" width=\"100\" colwidths=\"100\">");
			lSb.Append("<tr><td fontSize=\"" + lFontSize + "\" colspan=\"" + lColCount + "\">" + Format2.SafeStringForXml(lNotes) + "</td></tr>");
			lSb.Append("</table>");

			// The notes table is added even when there are no limits or drawings, so the output
			// always has at least this table.
			PDF.Tabulka lTableNotes = new PDF.Tabulka(lSb.ToString(), 0);
			lPdfDoc.PridejTabulku(lTableNotes);

			lPdfDoc.SetMargins(20, 20, 20, 20);
			string footerFakePattern = string.Empty;
			// Only the third footer argument carries text; the other three are empty strings.
			lPdfDoc.Print(footerFakePattern, footerFakePattern, lRegularStr, footerFakePattern);
			return ReadPdfFromFile(aPath + "Tmp.pdf", aDeleteTemps);
		}

		//===============================================================================
		private void WriteBytesToTemp(byte[] aFileContent, string aPath, string aFileName, Logger aLog) {
			//vypisanie doc na disk
			if (!Directory.Exists(aPath.Remove(aPath.Length - 1)))
				Directory.CreateDirectory(aPath.Remove(aPath.Length - 1));
			// The directory check above drops the last character of aPath, while Path.Combine here
			// uses aPath unchanged, so aPath is expected to end with a separator.
			string tempFilePath = Path.Combine(aPath, aFileName);

			if (aLog != null)
				aLog.Write(string.Format("Writing temp file: {0}", tempFilePath));

			// FileMode.Create overwrites any existing file of the same name.
			BinaryWriter sw = new BinaryWriter(File.Open(tempFilePath, FileMode.Create));
			sw.Write(aFileContent);
			sw.Flush();
			sw.Close();
			sw = null;
		}

		//===============================================================================
		private byte[] ReadPdfFromFile(string aFullName, bool aDeleteTemps) {
			// A missing file returns null rather than an empty array.
			if (!File.Exists(aFullName))
				return null;

			FileStream lFs = null;
			bool fileOpened = false;
			// Retries File.Open with no delay for as long as it throws IOException, waiting for
			// another holder to release the file. Any other exception type leaves the method.
			while (!fileOpened) {
				try {
					lFs = File.Open(aFullName, FileMode.Open);
					fileOpened = true;
				} catch (IOException) { }
			}

			FileInfo lFi = new FileInfo(aFullName);
			BinaryReader lBr = new BinaryReader(lFs);

			// The length is cast to int, so the whole file is read in one call.
			byte[] lDataContent = lBr.ReadBytes((int)lFi.Length);

			lBr.Close();
			lBr = null;

			lFs.Close();
			lFs = null;

			//mazu tmp subor
			if (aDeleteTemps) {
				// Deletion is retried the same way, with every exception swallowed, until the file
				// no longer exists.
				while (File.Exists(aFullName)) {
					try {
						File.Delete(aFullName);
					} catch (Exception) { }
				}
			}
			return lDataContent;
		}


		//===============================================================================
		public byte[] GetUSDocFileContent(DBLib aDb, long aIdUSDoc, out string aFileName, Logger aLog) {
			aFileName = string.Empty;
			// The attachment row only points to a file store entry; the bytes themselves come from
			// FileStore.GetFile.
			string lSql = "SELECT IDFILESTORE FROM RM_ATTACHMENT WHERE IDATTACHMENT = @ID";
			ParameterCollection lPars = new ParameterCollection(aDb);
			lPars.AddLong("ID", aIdUSDoc);
			byte[] lFileContent = new byte[0];
			long lFileID = aDb.GetLongResult(lSql, lPars);
			// A result of zero or less means the attachment points to no stored file. In that case
			// the method logs, leaves aFileName empty and returns an empty array.
			if (lFileID > 0) {
				int iMimeType;
				string sMimeType;
				string uploadDoneErrorMsg;
				bool uploadDone = RB.Isor.Common.Services.FileStore.GetFile((int)lFileID, out aFileName, out iMimeType, out sMimeType, out lFileContent, out uploadDoneErrorMsg);
				// Any directory part is stripped, so callers receive just the file name and
				// combine it with their own path.
				aFileName = Path.GetFileName(aFileName);

				if (aLog != null) aLog.Write("File: (id:" + aIdUSDoc + ") " + aFileName + " / " + iMimeType);

				// A failed GetFile also ends in an empty array, after its error message is logged.
				if (uploadDone)
					return lFileContent;
				else
					if (aLog != null) aLog.Write("ERROR: " + (string.IsNullOrEmpty(uploadDoneErrorMsg) ? "" : uploadDoneErrorMsg));

			} else if (aLog != null) { aLog.Write("ERROR:  Pro IDATTACHMENT: " + aIdUSDoc + " neexistuje IDFILESTORE "); }
			return new byte[0];
		}

		//===============================================================================
		public static string GetAppDirPath()
		{
			// Walks up from the application base directory to the first directory containing a
			// temp subfolder. If no ancestor has one, Parent becomes null past the root and the
			// next check throws NullReferenceException.
			string sApplicationPath = AppDomain.CurrentDomain.BaseDirectory;

			// Create a new DirectoryInfo object.
			DirectoryInfo dir = new DirectoryInfo(sApplicationPath);

			bool foundTemp;
			while (true)
			{
				foundTemp = Directory.Exists(Path.Combine(dir.FullName, "temp"));
				if (foundTemp)
					break;
				dir = dir.Parent;
			}
			return dir.FullName;
		}

		//===============================================================================
    public byte[] MergePdfDocuments(Queue aPdfDocuments, bool aDeleteTemps) {
      // The generated temp file is deleted, and only its .pdf-named variant is written.
      string lMergedFilePath = cz.belletix.isor.Utils.Util.GetTempPathName();

      File.Delete(lMergedFilePath);
      lMergedFilePath = Path.ChangeExtension(lMergedFilePath, ".pdf");

      iTextSharp.text.Document lDoc = new iTextSharp.text.Document();

      try {
        iTextSharp.text.pdf.PdfWriter lWriter = iTextSharp.text.pdf.PdfWriter.GetInstance(lDoc, new FileStream(lMergedFilePath, FileMode.Create));
        lDoc.Open();

        iTextSharp.text.pdf.PdfContentByte directCB = lWriter.DirectContent;

        // Dequeue empties the caller's queue; documents are appended in queue order, page by page.
        while (aPdfDocuments.Count > 0) {
          iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader((byte[])aPdfDocuments.Dequeue());

          int pages = reader.NumberOfPages;

          for (int currPage = 1; currPage <= pages; currPage++) {
            // Each output page takes its source page's rotated size before NewPage starts it.
            lDoc.SetPageSize(reader.GetPageSizeWithRotation(currPage));
            lDoc.NewPage();

            iTextSharp.text.pdf.PdfImportedPage page = lWriter.GetImportedPage(reader, currPage);

            int rotation = reader.GetPageRotation(currPage);
            // For pages rotated 90 or 270 degrees, the matrix (0, -1, 1, 0, 0, height) turns the
            // imported content a quarter turn and lifts it by the page height to keep it inside
            // the page. Other pages are placed unchanged.
            if (rotation == 90 || rotation == 270) {
              directCB.AddTemplate(page, 0, -1f, 1f, 0, 0, reader.GetPageSizeWithRotation(currPage).Height);
            } else {
              directCB.AddTemplate(page, 1f, 0, 0, 1f, 0, 0);
            }
          }
        }
      } catch (Exception e) {
        throw new Exception("There has an unexpected exception occured during the pdf merging process.", e);
      } finally {
        // Closing the document finishes writing the file, so the read below sees complete content.
        // Doing it in finally also closes the document when merging throws.
        if (lDoc.IsOpen())
          lDoc.Close();
      }

      try {
        // The merged file is copied into memory in 1024-byte chunks. The finally below deletes it
        // after the read, but only when aDeleteTemps is set.
        using (var lFs = File.OpenRead(lMergedFilePath)) {
          using (MemoryStream ms = new MemoryStream()) {
            byte[] buffer = new byte[1024];
            int bytesRead = 0;

            while ((bytesRead = lFs.Read(buffer, 0, 1024)) > 0) ms.Write(buffer, 0, bytesRead);
            return ms.ToArray();
          }
        }
      } finally {
        if (aDeleteTemps)
          File.Delete(lMergedFilePath);
      }
    }


    //===============================================================================
    public byte[] PrintUSDocExcelSheetToPdf(DBLib aDb, string aPath, long aIdUSDoc, int aSheetIndex, bool aDeleteTemps, Logger aLog) {
			string lFileName = string.Empty;

			byte[] lFileContent = GetUSDocFileContent(aDb, aIdUSDoc, out lFileName, aLog);

			// Only the sheet at aSheetIndex is converted, straight from the fetched bytes.
			return RB.Isor.Common.Pdf.PdfUtils.PrintExcelSheetToPdf(lFileContent, aSheetIndex);
		}

  }

	//===============================================================================
	public class ExportRequest
	{
		/// <summary>
		/// Primary key of the claimed ID_EXPORTUAF row.
		/// </summary>
		public long IdExport;
		public long IdFolder;
		public long IdApprovalProcedure;
		/// <summary>
		/// Copied from EXPORTTYPE; PrintExecutiveSummaryToPdf accepts values such as CYRENOR or
		/// CYRENOR_LOC.
		/// </summary>
		public string ExportType;
		public string ExportFormat;
		public ExportCore exportCore;
	}
}
