/*
 * Reads credit-limit, sublimit, collateral, covenant, attribute-group, shift and approval data
 * through DBLib and returns it as DataTables, strings, ids or flags, with a few methods composing
 * label text for reports and exports. The class holds no state apart from two resource managers.
 * The database methods each build SQL, bind named values in a ParameterCollection created for the
 * same DBLib, and run it with FillDataTable, GetLongResult or GetResult. Several methods chain:
 * GetMainAnalysisIdUSDoc picks between GetApprovedDocumentId and GetFolderDocumentId,
 * GetMultiAttributeText calls the single-item lookups, and GetGroupAttributesNew filters rows
 * through the recursive IsAttributeVisible. Many lookups report "not found" as string.Empty,
 * long.MinValue or null instead of throwing, and some also swallow exceptions.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;

using cz.belletix.db;
using RB.Isor.Common.Lists;
using RB.Isor.Common.Services;
using System.Resources;

namespace EldeRio
{
	/// <summary>
	/// Language-dependent queries pick a column by suffix. Most methods map "CZ" to no suffix
	/// (NAME) and append any other code as given, so "ENG" selects NAMEENG. The attribute-group
	/// methods append the code unchanged, so "CZ" there selects GROUPNAMECZ or NAMECZ. The code is
	/// concatenated into the SQL, so it must match an existing column suffix.
	/// </summary>
	static class DataCore
	{
		/// <summary>
		/// Counts rows of the procedure that carry an approval date. The result is true only when
		/// the procedure exists and DATEAPPROVAL is set; an unknown id counts 0 and gives false.
		/// </summary>
		public static bool IsMainApprovalProcedureApproved(DBLib aDb, long aIdApprovalProcedure)
		{
			const string SQL = "SELECT COUNT(1) FROM RM_APPROVALPROCEDURE WHERE IDAPPROVALPROCEDURE = @IDAP AND DATEAPPROVAL IS NOT NULL";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			return aDb.GetLongResult(SQL, pm) > 0;
		}

		/// <summary>
		/// Finds the document of a given type code that is recorded as approved for a folder within
		/// one approval procedure. The type is matched by RM_DOCUMENTTYPE.CODE, not by id. When
		/// several rows match, the first row returned is used, and with no ORDER BY which one is
		/// not fixed. long.MinValue means no match, and callers must test for it before using the
		/// id.
		/// </summary>
		public static long GetApprovedDocumentId(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, string aDocumentTypeCode)
		{
			const string SQL = "SELECT AD.IDDOCUMENT FROM ID_APPROVEDDOCUMENT AD JOIN RM_DOCUMENTTYPE DT ON (AD.IDDOCUMENTTYPE = DT.IDDOCUMENTTYPE) WHERE AD.IDFOLDER = @IDF AND AD.IDAPPROVALPROCEDURE = @IDAP AND DT.CODE = @DOCUMENTCODE";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDF", aIdFolder);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			pm.AddString("DOCUMENTCODE", aDocumentTypeCode);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			// Convert.ToInt64 on a NULL IDDOCUMENT would throw, but the join and the filters only
			// produce rows with a document id set.
			if (dt.Rows.Count > 0) return Convert.ToInt64(dt.Rows[0]["IDDOCUMENT"]);
			return long.MinValue;
		}

		/// <summary>
		/// Looks up a document of the given type currently filed in the folder through
		/// RM_DOCINFOLDER, returning the first matching row or long.MinValue, as
		/// GetApprovedDocumentId does.
		/// </summary>
		public static long GetFolderDocumentId(DBLib aDb, long aIdFolder, bool aIncludeCanceled, string aDocumentTypeCode)
		{
			const string SQL = "SELECT DF.IDDOCUMENT FROM RM_DOCINFOLDER DF JOIN RM_DOCUMENT D ON (DF.IDDOCUMENT = D.IDDOCUMENT) JOIN RM_DOCUMENTTYPE DT ON (D.IDDOCUMENTTYPE = DT.IDDOCUMENTTYPE) JOIN RM_DOCUMENTSTATETYPE DS ON (D.IDDOCUMENTSTATETYPE = DS.IDDOCUMENTSTATETYPE) WHERE DF.IDFOLDER = @ID AND DT.CODE = @DOCUMENTCODE";

			string s = SQL;
			// The filter compares the document state code with the literal 'CANCELED' and is
			// appended after the existing WHERE, so it joins with AND. With aIncludeCanceled true
			// the clause is left out and documents in any state qualify.
			if (!aIncludeCanceled) s += " AND DS.CODE <> 'CANCELED'";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdFolder);
			pm.AddString("DOCUMENTCODE", aDocumentTypeCode);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, s, pm);
			if (dt.Rows.Count > 0) return Convert.ToInt64(dt.Rows[0]["IDDOCUMENT"]);
			return long.MinValue;
		}

		/// <summary>
		/// Returns one row, or none for an unknown id, with the procedure's dates, last step name
		/// and the closing user's display name. CLOSEDBY is a scalar subquery over RM_USER, surname
		/// then first name. It is NULL when IDUSERCLOSEDBY is NULL or matches no user.
		/// </summary>
		public static DataTable GetApprovalProcedureInfo(DBLib aDb, long aIdApprovalProcedure)
		{
			const string SQL = "SELECT IDAPPROVALPROCEDURE, CREATEDAT, DATECLOSED, IDUSERCLOSEDBY, LASTSTEPNAME, DATEAPPROVAL, (SELECT SURNAME || ' ' || FIRSTNAME FROM RM_USER WHERE IDUSER = IDUSERCLOSEDBY) CLOSEDBY FROM RM_APPROVALPROCEDURE WHERE IDAPPROVALPROCEDURE = @IDAP";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Returns the folder CODE as text, or string.Empty when the folder does not exist. A NULL
		/// code also becomes empty, because DBNull.ToString() returns an empty string.
		/// </summary>
		public static string GetFolderCode(DBLib aDb, long aIdFolder)
		{
			const string SQL = "SELECT CODE FROM RM_FOLDER WHERE IDFOLDER = @IDF";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDF", aIdFolder);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			if (dt.Rows.Count > 0) return dt.Rows[0]["CODE"].ToString();
			return string.Empty;
		}

		/// <summary>
		/// Convenience overload that only finds list items whose validity window contains the
		/// database time SYSDATE.
		/// </summary>
		public static string GetListItemName(DBLib aDb, string aListGroupCode, object aIdList, string aCodeLanguage)
		{
			return GetListItemName(aDb, aListGroupCode, aIdList, aCodeLanguage, true);
		}

		/// <summary>
		/// Resolves the display name of a list item within a list group identified by group code. A
		/// missing row and any exception raised while building or running the query both give
		/// string.Empty, so a caller cannot tell them apart. aIdList is an object so callers such
		/// as GetMultiAttributeText can pass string ids, and AddLong handles the conversion.
		/// </summary>
		public static string GetListItemName(DBLib aDb, string aListGroupCode, object aIdList, string aCodeLanguage, bool aValidOnly)
		{
			try
			{
				// "CZ" selects the plain NAME column, and another code such as "ENG" selects
				// NAMEENG. An unknown suffix makes the query fail, and the catch below turns that
				// failure into an empty result.
				string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
				string SQL = "SELECT NAME" + sLang + " NAME FROM RM_LIST WHERE IDLISTGROUP = (SELECT IDLISTGROUP FROM RM_LISTGROUP WHERE CODE = @GROUPCODE) AND IDLIST = @IDL";

				if (aValidOnly)
				{
					// Limits the result to items valid at SYSDATE. With aValidOnly false, expired
					// or not-yet-valid items are found as well.
					SQL += " AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
				}

				ParameterCollection pm = new ParameterCollection(aDb);
				pm.AddLong("IDL", aIdList);
				pm.AddString("GROUPCODE", aListGroupCode);
				DataTable dt = new DataTable();
				aDb.FillDataTable(dt, SQL, pm);
				// When a NULL name is found it is also returned as string.Empty, the same as no
				// row.
				if (dt.Rows.Count > 0) return dt.Rows[0]["NAME"].ToString();
			}
			catch (Exception) { }
			return string.Empty;
		}

		/// <summary>
		/// Returns the CODE of a list item in the group that is valid at SYSDATE, or string.Empty
		/// when there is none. Unlike GetListItemName, it always applies the validity window and
		/// lets exceptions propagate.
		/// </summary>
		public static string GetListItemCode(DBLib aDb, string aListGroupCode, long aIdList)
		{
			const string SQL = "SELECT CODE FROM RM_LIST WHERE IDLISTGROUP = (SELECT IDLISTGROUP FROM RM_LISTGROUP WHERE CODE = @GROUPCODE) AND SYSDATE BETWEEN VALIDFROM AND VALIDTO AND IDLIST = @IDL";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDL", aIdList);
			pm.AddString("GROUPCODE", aListGroupCode);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			if (dt.Rows.Count > 0) return dt.Rows[0]["CODE"].ToString();
			return string.Empty;
		}

		/// <summary>
		/// Same lookup as GetListItemCode, but returns the NOTE column. A NULL note also comes back
		/// as string.Empty.
		/// </summary>
		public static string GetListItemNote(DBLib aDb, string aListGroupCode, long aIdList)
		{
			const string SQL = "SELECT NOTE FROM RM_LIST WHERE IDLISTGROUP = (SELECT IDLISTGROUP FROM RM_LISTGROUP WHERE CODE = @GROUPCODE) AND SYSDATE BETWEEN VALIDFROM AND VALIDTO AND IDLIST = @IDL";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDL", aIdList);
			pm.AddString("GROUPCODE", aListGroupCode);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			if (dt.Rows.Count > 0) return dt.Rows[0]["NOTE"].ToString();
			return string.Empty;
		}

		/// <summary>
		/// Reverse lookup from a list code to its IDLIST within a group, valid at SYSDATE. Any
		/// exception from the query or from the scalar read makes the method return long.MinValue.
		/// </summary>
		public static long GetIdListByCode(DBLib aDb, string aListGroupCode, string aListCode)
		{
			try
			{
				const string SQL = "SELECT IDLIST FROM RM_LIST WHERE IDLISTGROUP = (SELECT IDLISTGROUP FROM RM_LISTGROUP WHERE CODE = @GROUPCODE) AND SYSDATE BETWEEN VALIDFROM AND VALIDTO AND CODE = @LISTCODE";
				ParameterCollection pm = new ParameterCollection(aDb);
				pm.AddString("GROUPCODE", aListGroupCode);
				pm.AddString("LISTCODE", aListCode);
				return aDb.GetLongResult(SQL, pm);
			}
			catch (Exception) { }
			return long.MinValue;
		}

		/// <summary>
		/// Lists partners tied to a limit document item by relation type 1 and not to a sublimit
		/// (IDCORPSUBLIMIT IS NULL), valid now and sorted by display name. PARTNERNAME and
		/// PARTNERIDENT use NAME and IDENTNUMBER when the partner type is 1 or 3, or when it is 4
		/// and the second type is 1 or 3. Every other partner gets surname plus first name and
		/// IDENTIFICATIONNUMBER.
		/// </summary>
		public static DataTable GetLimitPartners(DBLib aDb, long aIdDocumentItem)
		{
			DataTable dt = new DataTable();
			const string SQL = "SELECT P.IDPARTNER, P.IDPARTNERTYPE, P.CODE, DECODE(P.IDPARTNERTYPE, 1, P.NAME, 3, P.NAME, 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME, 3, P.NAME, P.SURNAME || ' ' || P.FIRSTNAME1), P.SURNAME || ' ' || P.FIRSTNAME1) PARTNERNAME, DECODE(P.IDPARTNERTYPE, 1, P.IDENTNUMBER, 3, P.IDENTNUMBER, 4, DECODE(P.IDPARTNERTYPE2, 1, P.IDENTNUMBER, 3, P.IDENTNUMBER, P.IDENTIFICATIONNUMBER), P.IDENTIFICATIONNUMBER) PARTNERIDENT FROM ID_CORPLIMITPARTNERREL REL JOIN RM_PARTNER P ON (REL.IDPARTNER = P.IDPARTNER) WHERE REL.IDDOCUMENTITEM = @IDDI AND REL.IDCORPLIMITPARTNERRELTYPE = 1 AND REL.IDCORPSUBLIMIT IS NULL AND SYSDATE BETWEEN REL.VALIDFROM AND REL.VALIDTO ORDER BY PARTNERNAME";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}
		
		/// <summary>
		/// Returns the sublimits of a document item that have a currently valid shift relation,
		/// with the shift type and relation type from ID_SHIFTRELATION and the product name in the
		/// requested language. The relation's ID0 holds the sublimit id, marked by TABLENAME
		/// 'ID_CORPSUBLIMIT'. A sublimit with several valid relations appears once for each
		/// relation.
		/// </summary>
		public static DataTable GetSubLimitShifts(DBLib aDb, long aIdDocumentItem, string aCodeLanguage)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = "SELECT S.IDCORPSUBLIMIT, S.NAME, S.CODE, S.IDSUBLIMITPRODUCT, R.IDSHIFTTYPE, R.IDSHIFTRELTYPE, L.NAME" + sLang + " PRODUCT FROM ID_SHIFTRELATION R JOIN ID_CORPSUBLIMIT S ON (S.IDCORPSUBLIMIT = R.ID0) JOIN RM_LIST L ON (L.IDLIST = S.IDSUBLIMITPRODUCT) WHERE R.TABLENAME = 'ID_CORPSUBLIMIT' AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO AND S.IDDOCUMENTITEM = @IDDI";
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Returns the valid sublimits of a document item in ORDERNUM order, with the currency
		/// code, the localized product name and a print label. TRUNC cuts WCV_CZK and UNSECURED to
		/// whole numbers. PRINTNAME is the product name, a space, the sublimit code with every 'P'
		/// removed, then a colon; code "P3" under product name X gives "X 3:".
		/// </summary>
		public static DataTable GetDrawingProducts(DBLib aDb, long aIdDocumentItem, string aCodeLanguage)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			string SQL = @"SELECT S.IDCORPSUBLIMIT, S.IDDOCUMENTITEM, S.ORDERNUM, S.IDSUBLIMITPRODUCT, S.NAME, S.CODE, S.IDCURRENCY, S.VALIDFROM, S.VALIDTO, 
									   S.NEW, S.EXISTING, S.OUTSTAND, S.SUBLIMIT_UID, S.MATURITY, S.AVAILABILITY, TRUNC(S.WCV_CZK) WCV_CZK, TRUNC(S.UNSECURED) UNSECURED,
									   P.NAME" + sLang + @" PRODUCT, C.CODE CURRENCY, P.NAME" + sLang + @" || ' ' || REPLACE(S.CODE, 'P', '') || ':' PRINTNAME
										FROM ID_CORPSUBLIMIT S 
										JOIN RM_CURRENCY C ON (C.IDCURRENCY = S.IDCURRENCY) 
										JOIN RM_LIST P ON (S.IDSUBLIMITPRODUCT = P.IDLIST) 
										WHERE S.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN S.VALIDFROM AND S.VALIDTO ORDER BY S.ORDERNUM";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Runs the same query text as GetDrawingProducts, with the same parameter and ordering, so
		/// both return the same columns and rows.
		/// </summary>
		public static DataTable GetDrawingProductsNew(DBLib aDb, long aIdDocumentItem, string aCodeLanguage)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			string SQL = @"SELECT S.IDCORPSUBLIMIT, S.IDDOCUMENTITEM, S.ORDERNUM, S.IDSUBLIMITPRODUCT, S.NAME, S.CODE, S.IDCURRENCY, S.VALIDFROM, S.VALIDTO, 
									   S.NEW, S.EXISTING, S.OUTSTAND, S.SUBLIMIT_UID, S.MATURITY, S.AVAILABILITY, TRUNC(S.WCV_CZK) WCV_CZK, TRUNC(S.UNSECURED) UNSECURED,
									   P.NAME" + sLang + @" PRODUCT, C.CODE CURRENCY, P.NAME" + sLang + @" || ' ' || REPLACE(S.CODE, 'P', '') || ':' PRINTNAME
								FROM ID_CORPSUBLIMIT S 
								JOIN RM_CURRENCY C ON (C.IDCURRENCY = S.IDCURRENCY) 
								JOIN RM_LIST P ON (S.IDSUBLIMITPRODUCT = P.IDLIST) 
								WHERE S.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN S.VALIDFROM AND S.VALIDTO ORDER BY S.ORDERNUM";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Builds the over-limit table for a document. It first adds one row, with OVER 'N', for
		/// each limit item or limit/sublimit pair that has overdraw values, then one row, with OVER
		/// 'Y', for each over-limit group, whose label lists its member limits joined by ' + '.
		/// Each amount is multiplied by its currency rate valid at aDateForRate for the CZK label,
		/// and also divided by the EUR rate for the EUR and EUR-million labels. The three LIMITNAME
		/// columns start equal and differ only by the amount appended to them.
		/// </summary>
		public static DataTable GetOverLimits(DBLib aDb, long aIdDocument, string aCodeLanguage, DateTime aDateForRate)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;

			// LIMIT is the item's BOOKING_NEW numeric property, and LIMITRATE and SUBLIMITRATE
			// default to 1 when no rate row covers @D. The left join repeats each limit once per
			// valid sublimit; rows without a sublimit get empty sublimit names, a SUBLIMIT of 0
			// and a rate of 0. SLIMCNT counts the item's valid sublimits that have a non-null
			// overdraw value in this document. Only items of type 'C_LIM' or 'C_NWULIM', in a
			// state other than 4, with a matching overdraw value are kept. They are ordered by
			// LIMITSECTION ('TORTELIX', 'RLCZ', 'RECZ', then others), then item order, then
			// sublimit order.
			string SQL = @"SELECT OL.IDOVERLIMIT, DI.IDDOCUMENTITEM, SL.IDCORPSUBLIMIT, P.NAME" + sLang + @" LIMITNAMECZK, P.NAME" + sLang + @" LIMITNAMEEUR, P.NAME" + sLang + @" LIMITNAMEEURMIO, 
										(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'BOOKING_NEW')) ""LIMIT"", NVL(CR.RATE, 1) LIMITRATE,
										DECODE(SL.IDCORPSUBLIMIT, NULL, '', SP.NAME" + sLang + @") SUBLIMITNAMECZK, DECODE(SL.IDCORPSUBLIMIT, NULL, '', SP.NAME" + sLang + @") SUBLIMITNAMEEUR, DECODE(SL.IDCORPSUBLIMIT, NULL, '', SP.NAME" + sLang + @") SUBLIMITNAMEEURMIO, DECODE(SL.IDCORPSUBLIMIT, NULL, 0, SL.NEW) SUBLIMIT, DECODE(SL.IDCORPSUBLIMIT, NULL, 0, NVL(SCR.RATE, 1)) SUBLIMITRATE,
										(SELECT COUNT(1) FROM ID_CORPSUBLIMIT ""SSL"" WHERE ""SSL"".IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND SYSDATE BETWEEN ""SSL"".VALIDFROM AND ""SSL"".VALIDTO AND (SELECT COUNT(1) FROM ID_OVERDRAWLIMIT L WHERE L.IDDOCUMENT = @IDDOC AND L.IDDOCUMENTITEM = ""SSL"".IDDOCUMENTITEM AND L.IDCORPSUBLIMIT = ""SSL"".IDCORPSUBLIMIT AND L.LIMIT IS NOT NULL) > 0) SLIMCNT,
										'N' ""OVER""
									FROM RM_DOCUMENTITEM DI
									JOIN RM_DOCUMENT D ON(D.IDDOCUMENT = DI.IDDOCUMENT)
									JOIN RM_DOCUMENTITEMTYPE DIT ON(DIT.IDDOCUMENTITEMTYPE = DI.IDDOCUMENTITEMTYPE)
									JOIN ID_CORPLIMITPROPERTY CP ON(CP.IDDOCUMENTITEM = DI.IDDOCUMENTITEM)
									LEFT OUTER JOIN RM_CURRENCYRATE CR ON (CR.IDCURRENCY = CP.IDLIMITCURRENCY AND @D BETWEEN CR.VALIDFROM AND CR.VALIDTO)
									JOIN RM_LIST P ON (P.IDLIST = CP.IDPRODUCT)
									LEFT OUTER JOIN ID_CORPSUBLIMIT SL ON (SL.IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND SYSDATE BETWEEN SL.VALIDFROM AND SL.VALIDTO)
									LEFT OUTER JOIN RM_LIST SP ON (SP.IDLIST = SL.IDSUBLIMITPRODUCT)
									LEFT OUTER JOIN RM_CURRENCYRATE SCR ON (SCR.IDCURRENCY = SL.IDCURRENCY AND @D BETWEEN SCR.VALIDFROM AND SCR.VALIDTO)
									LEFT OUTER JOIN ID_OVERLIMIT OL ON (OL.IDOVERLIMIT = 0)
									WHERE DI.IDDOCUMENT = @IDDOC AND DIT.CODE IN ('C_LIM', 'C_NWULIM') AND DI.IDDOCUMENTITEMSTATETYPE <> 4 AND ((SELECT COUNT(1) FROM ID_OVERDRAWLIMIT L WHERE L.IDDOCUMENT = @IDDOC AND L.IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND (SL.IDCORPSUBLIMIT IS NULL OR SL.IDCORPSUBLIMIT = L.IDCORPSUBLIMIT) AND L.LIMIT IS NOT NULL) > 0)
									ORDER BY DECODE((SELECT STRINGVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'LIMITSECTION')), 'TORTELIX', 1, 'RLCZ', 2, 'RECZ', 3, 4), DI.ORDERNUM, SL.ORDERNUM";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDOC", aIdDocument);
			pm.AddDateTime("D", aDateForRate);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);

			// One EUR rate for aDateForRate, fetched once and used in both passes. Every EUR
			// figure below is divided by it.
			decimal eurRate = CurrencyRate.GetCurrencyRate(aDb, "EUR", aDateForRate);

			// Rewrites the label columns in place. For example, with LIMIT 10,000,000, LIMITRATE 1
			// and eurRate 25, LIMITNAMECZK gets "<br>(" plus 10,000,000 formatted with no decimals
			// plus ")". LIMITNAMEEUR gets the same with 400,000. LIMITNAMEEURMIO gets " (" plus
			// 0.4 formatted with no decimals, after a space instead of a line break.
			foreach (DataRow dr in dt.Rows)
			{
				if (dr["LIMIT"] != DBNull.Value)
				{
					dr["LIMITNAMECZK"] = dr["LIMITNAMECZK"] + "<br>(" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr["LIMIT"]) * Convert.ToDecimal(dr["LIMITRATE"])), 0) + ")";
					dr["LIMITNAMEEUR"] = dr["LIMITNAMEEUR"] + "<br>(" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr["LIMIT"]) * Convert.ToDecimal(dr["LIMITRATE"]) / eurRate), 0) + ")";
					dr["LIMITNAMEEURMIO"] = dr["LIMITNAMEEURMIO"] + " (" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr["LIMIT"]) * Convert.ToDecimal(dr["LIMITRATE"]) / eurRate / 1000000), 0) + ")";
				}
				else
				{
					// A NULL limit still ends the label with empty parentheses, so every label
					// gets a suffix.
					dr["LIMITNAMECZK"] = dr["LIMITNAMECZK"] + " ()";
					dr["LIMITNAMEEUR"] = dr["LIMITNAMEEUR"] + " ()";
					dr["LIMITNAMEEURMIO"] = dr["LIMITNAMEEURMIO"] + " ()";
				}

				// Sublimit labels change only on rows that joined a sublimit. Rows without one
				// keep the empty text selected for them.
				if (dr["IDCORPSUBLIMIT"] != DBNull.Value)
				{
					if (dr["SUBLIMIT"] != DBNull.Value)
					{
						dr["SUBLIMITNAMECZK"] = dr["SUBLIMITNAMECZK"] + "<br>(" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr["SUBLIMIT"]) * Convert.ToDecimal(dr["SUBLIMITRATE"])), 0) + ")";
						dr["SUBLIMITNAMEEUR"] = dr["SUBLIMITNAMEEUR"] + "<br>(" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr["SUBLIMIT"]) * Convert.ToDecimal(dr["SUBLIMITRATE"]) / eurRate), 0) + ")";
						dr["SUBLIMITNAMEEURMIO"] = dr["SUBLIMITNAMEEURMIO"] + " (" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr["SUBLIMIT"]) * Convert.ToDecimal(dr["SUBLIMITRATE"]) / eurRate / 1000000), 0) + ")";
					}
					else
					{
						dr["SUBLIMITNAMECZK"] = dr["SUBLIMITNAMECZK"] + " ()";
						dr["SUBLIMITNAMEEUR"] = dr["SUBLIMITNAMEEUR"] + " ()";
						dr["SUBLIMITNAMEEURMIO"] = dr["SUBLIMITNAMEEURMIO"] + " ()";
					}
				}
			}

			// Second query: the document's valid over-limit groups that have at least one non-null
			// overdraw value. Its column names mirror the first table: the item and sublimit ids
			// come from scalar subqueries that match no row and so yield NULL, the amounts are
			// 0.0, SLIMCNT is 0 and OVER is 'Y'. This lets the rows be merged into dt later. The
			// blank labels are overwritten in the loop below.
			SQL = @"SELECT OL.IDOVERLIMIT, 
										(SELECT IDDOCUMENTITEM FROM RM_DOCUMENTITEM WHERE IDDOCUMENTITEM IS NULL) IDDOCUMENTITEM, 
										(SELECT IDCORPSUBLIMIT FROM ID_CORPSUBLIMIT WHERE IDCORPSUBLIMIT IS NULL) IDCORPSUBLIMIT, 
										' ' LIMITNAMECZK, ' ' LIMITNAMEEUR, ' ' LIMITNAMEEURMIO, 0.0 ""LIMIT"", 0.0 LIMITRATE,
										' ' SUBLIMITNAMECZK, ' ' SUBLIMITNAMEEUR, ' ' SUBLIMITNAMEEURMIO, 0.0 SUBLIMIT, 0.0 SUBLIMITRATE,
										0000000000 SLIMCNT, 'Y' ""OVER""
									FROM ID_OVERLIMIT OL
									WHERE OL.IDDOCUMENT = @IDDOC AND SYSDATE BETWEEN OL.VALIDFROM AND OL.VALIDTO AND ((SELECT COUNT(1) FROM ID_OVERDRAWLIMIT L WHERE L.IDDOCUMENT = @IDDOC AND L.IDOVERLIMIT = OL.IDOVERLIMIT AND L.LIMIT IS NOT NULL) > 0) ";
			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDOC", aIdDocument);
			DataTable t = new DataTable();
			aDb.FillDataTable(t, SQL, pm);

			// Member query, run once per group. The UNION ALL lists first the limit items in the
			// group (BOOKING_NEW amount with the limit currency rate), then the valid sublimits in
			// it (NEW amount with the sublimit currency rate), each with a localized name. Rates
			// are again taken at @D and default to 1.
			SQL = @"SELECT P.NAME" + sLang + @" LIMITNAME, (SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'BOOKING_NEW')) ""LIMIT"", NVL(CR.RATE, 1) LIMITRATE
									FROM ID_OVERITEMINLIMIT OIL 
									JOIN RM_DOCUMENTITEM DI ON (OIL.IDDOCUMENTITEM = DI.IDDOCUMENTITEM) 
									JOIN ID_CORPLIMITPROPERTY CP ON (CP.IDDOCUMENTITEM = DI.IDDOCUMENTITEM)
									LEFT OUTER JOIN RM_CURRENCYRATE CR ON (CR.IDCURRENCY = CP.IDLIMITCURRENCY AND @D BETWEEN CR.VALIDFROM AND CR.VALIDTO)
									JOIN RM_LIST P ON (P.IDLIST = CP.IDPRODUCT) 
									WHERE OIL.IDOVERLIMIT = @IDOL 
									UNION ALL
									SELECT SP.NAME" + sLang + @" as LIMITNAME, SL.NEW as ""LIMIT"", NVL(CR.RATE, 1) AS LIMITRATE
									FROM ID_OVERITEMINLIMIT OIL 
									JOIN ID_CORPSUBLIMIT SL ON SL.IDCORPSUBLIMIT = OIL.IDCORPSUBLIMIT
									JOIN RM_LIST SP ON SP.IDLIST = SL.IDSUBLIMITPRODUCT
									LEFT OUTER JOIN RM_CURRENCYRATE CR ON (CR.IDCURRENCY = SL.IDCURRENCY AND @D BETWEEN CR.VALIDFROM AND CR.VALIDTO)
									WHERE OIL.IDOVERLIMIT = @IDOL AND SYSDATE BETWEEN SL.VALIDFROM AND SL.VALIDTO ";

			// For each group row, the member labels are joined with ' + ' in the order the member
			// query returns them. For example, member A with amount 1,000,000 and member B with
			// none give "A<br>(formatted 1,000,000) + B ()". A group with no members is left with
			// empty labels.
			foreach (DataRow r in t.Rows)
			{
				// s, s2 and s3 collect the new LIMITNAMECZK, LIMITNAMEEUR and LIMITNAMEEURMIO
				// texts.
				string s = ""; string s2 = ""; string s3 = "";

				pm = new ParameterCollection(aDb);
				pm.AddLong("IDOL", r["IDOVERLIMIT"]);
				pm.AddDateTime("D", aDateForRate);

				DataTable dt2 = new DataTable();
				aDb.FillDataTable(dt2, SQL, pm);

				foreach (DataRow dr2 in dt2.Rows)
				{
					string s4 = "";
					string s5 = "";
					string s6 = "";

					// A separator goes before every member except the first. The three strings
					// grow together, so testing s alone is enough.
					if (s.Length > 0) { s += " + "; s2 += " + "; s3 += " + "; }

					if (dr2["LIMIT"] != DBNull.Value)
					{
						s4 = dr2["LIMITNAME"] + "<br>(" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr2["LIMIT"]) * Convert.ToDecimal(dr2["LIMITRATE"])), 0) + ")";
						s5 = dr2["LIMITNAME"] + "<br>(" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr2["LIMIT"]) * Convert.ToDecimal(dr2["LIMITRATE"]) / eurRate), 0) + ")";
						s6 = dr2["LIMITNAME"] + " (" + Format2.NumberToStringR(aDb, (Convert.ToDecimal(dr2["LIMIT"]) * Convert.ToDecimal(dr2["LIMITRATE"]) / eurRate / 1000000), 0) + ")";
					}
					else
					{
						s4 = dr2["LIMITNAME"] + " ()";
						s5 = dr2["LIMITNAME"] + " ()";
						s6 = dr2["LIMITNAME"] + " ()";
					}

					s += s4; s2 += s5; s3 += s6;
				}

				r["LIMITNAMECZK"] = s;
				r["LIMITNAMEEUR"] = s2;
				r["LIMITNAMEEURMIO"] = s3;
			}

			// Merge combines the group rows into dt by column name, so the returned table holds
			// both kinds of row, told apart by OVER. Both queries must keep matching column names
			// and compatible types for this to work.
			dt.Merge(t);

			return dt;
		}

		/// <summary>
		/// Returns every stored overdraw value row of the document, with all ID_OVERDRAWLIMIT
		/// columns and no validity filter.
		/// </summary>
		public static DataTable GetOverDrawLimitValues(DBLib aDb, long aIdDocument)
		{
			string s;

			s = @"SELECT * FROM ID_OVERDRAWLIMIT WHERE IDDOCUMENT = @IDDOC";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDOC", aIdDocument);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, s, pm);
			return dt;
		}

		/// <summary>
		/// Lists the document's valid overdrawings that have a limit or at least one non-null
		/// overdraw value. LIMITEUR divides LIMIT by the EUR rate valid at SYSDATE and stays NULL
		/// when LIMIT is NULL. Rows with a partner get OVER 'N' and a label "name(ident)" built by
		/// the partner-type rule. Rows without a partner get OVER 'Y' and a NULL label, and sort
		/// after the 'N' rows.
		/// </summary>
		public static DataTable GetOverDrawings(DBLib aDb, long aIdDocument)
		{
			string s = @"SELECT D.IDOVERDRAWING, D.IDPARTNER, D.LIMIT, DECODE(D.LIMIT, NULL, NULL, D.LIMIT/(SELECT R.RATE FROM RM_CURRENCYRATE R JOIN RM_CURRENCY C ON (C.IDCURRENCY = R.IDCURRENCY) WHERE C.CODE = 'EUR' AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO)) LIMITEUR, DECODE(D.IDPARTNER, NULL, 'Y', 'N') ""OVER"", DECODE(D.IDPARTNER, NULL, NULL, DECODE(P.IDPARTNERTYPE, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')'), P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')')) PARTNER FROM ID_OVERDRAWING D LEFT OUTER JOIN RM_PARTNER P ON (P.IDPARTNER = D.IDPARTNER) WHERE D.IDDOCUMENT = @IDDOC AND SYSDATE BETWEEN VALIDFROM AND VALIDTO AND (D.LIMIT IS NOT NULL OR (SELECT COUNT(1) FROM ID_OVERDRAWLIMIT L WHERE L.IDDOCUMENT = @IDDOC AND L.IDOVERDRAWING = D.IDOVERDRAWING AND L.LIMIT IS NOT NULL) > 0) ORDER BY ""OVER"", PARTNER";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDOC", aIdDocument);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, s, pm);

			// Member labels of the group behind an overdrawing that has no direct partner, read
			// from ID_OVERDRAWINGROUP with the same label rule.
			s = @"SELECT DECODE(P.IDPARTNERTYPE, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')'), P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')') PARTNER FROM ID_OVERDRAWINGROUP G JOIN RM_PARTNER P ON (P.IDPARTNER = G.IDPARTNER) WHERE G.IDOVERDRAWING = @IDOD";
			foreach (DataRow dr in dt.Rows)
			{
				// A NULL PARTNER reads as empty through ToString, which is how group rows are
				// picked here. Their members are joined with ' + ', for example "A(1) + B(2)". A
				// group without members ends up with an empty label.
				if (dr["PARTNER"].ToString().Length == 0)
				{
					string s2 = "";
					pm = new ParameterCollection(aDb);
					pm.AddLong("IDOD", dr["IDOVERDRAWING"]);
					DataTable t = new DataTable();
					aDb.FillDataTable(t, s, pm);
					foreach (DataRow r in t.Rows)
					{
						if (s2.Length > 0) s2 += " + ";
						s2 += r["PARTNER"].ToString();
					}
					dr["PARTNER"] = s2;
				}
			}

			return dt;
		}	

		/// <summary>
		/// Returns the NOTE of the document; a NULL note gives string.Empty. Rows[0] is read
		/// without a count check, so an unknown document id throws IndexOutOfRangeException instead
		/// of returning empty.
		/// </summary>
		public static string GetOverLimitNote(DBLib aDb, long aIdDocument)
		{
			string s;

			s = @"SELECT NOTE FROM RM_DOCUMENT WHERE IDDOCUMENT = @ID";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdDocument);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, s, pm);
			return dt.Rows[0]["NOTE"].ToString();
		}

		/// <summary>
		/// Lists the document's valid attachments for one approval procedure, ordered by ORDERNUM,
		/// under renamed columns. IDATTACHMENT becomes IDUSDOC, ORIGINALFILENAME becomes FILENAME,
		/// SERVERFILENAME becomes IDSTEPCREATEDAT, CONTENTTYPE becomes MIMETYPE, CONTENTLENGTH
		/// becomes FILESIZE, and IDLIST becomes IDUSDOCTYPE. OTHERCHANNEL is the fixed text 'Ano'
		/// for content length 0 and 'Ne' otherwise, whatever the language. MAIN is 'Y' only when
		/// exactly one valid ID_ANAMAINUSDOC row links the attachment; zero or several such rows
		/// give 'N'.
		/// </summary>
		public static DataTable GetDocumentUSDocs(DBLib aDb, long aIdDocument, long aIdApprovalProcedure, string aCodeLanguage)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			string SQL = "SELECT A.IDDOCUMENT, A.IDATTACHMENT IDUSDOC, A.CODE, A.NAME, A.NOTE, A.ORIGINALFILENAME FILENAME, A.SERVERFILENAME IDSTEPCREATEDAT, A.IDREQSTANDPOINT, A.CONTENTTYPE MIMETYPE, A.CONTENTLENGTH FILESIZE, A.IDUSERCREATEDBY, U.SURNAME || ' ' || U.FIRSTNAME CREATEDBY, A.CREATEDAT, A.FLAG, A.IDLIST IDUSDOCTYPE, L.NAME" + sLang + @" USDOCTYPE, DECODE(A.CONTENTLENGTH, 0, 'Ano', 'Ne') OTHERCHANNEL, DECODE((SELECT COUNT(1) FROM ID_ANAMAINUSDOC M WHERE A.IDDOCUMENT = M.IDDOCUMENT AND A.IDATTACHMENT = M.IDUSDOC AND SYSDATE BETWEEN M.VALIDFROM AND M.VALIDTO), 1, 'Y', 'N') MAIN, A.IDPARTNER, A.IDAPPROVALPROCEDURE, A.ORDERNUM, DECODE(A.IDPARTNER, NULL, NULL, DECODE(P.IDPARTNERTYPE, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')'), P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')')) PARTNER FROM RM_ATTACHMENT A LEFT OUTER JOIN RM_LIST L ON (A.IDLIST = L.IDLIST) LEFT OUTER JOIN RM_USER U ON (U.IDUSER = A.IDUSERCREATEDBY) LEFT OUTER JOIN RM_PARTNER P ON (P.IDPARTNER = A.IDPARTNER) WHERE A.IDDOCUMENT = @IDDOC AND A.IDAPPROVALPROCEDURE = @IDAP AND SYSDATE BETWEEN A.VALIDFROM AND A.VALIDTO ORDER BY A.ORDERNUM";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDOC", aIdDocument);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		public static DataTable GetFolderAnalyses(DBLib aDb, long aIdFolder, long aIdApprovalProcedure)
		{
			const string SQL = @"SELECT A.IDCORPANALYSISREL, A.IDANALYSIS, A.ANALYSISCODE, FS.IDFOLDERSTATETYPE STATETYPE, 
								DECODE(FS.IDFOLDERSTATETYPE, 2, NULL, 3, FS.VALIDFROM) CLOSEDAT, 
								DECODE(FS.IDFOLDERSTATETYPE, 2, NULL, 3, FS.IDUSER) IDUSERCLOSEDBY, 
								A.IDPARTNER, A.ORDERNUM, 
								DECODE(FS.IDFOLDERSTATETYPE, 2, NULL, 3, U.SURNAME || ' ' || U.FIRSTNAME) CLOSEDBY, 
								DECODE(P.IDPARTNERTYPE, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME || '(' || P.IDENTNUMBER || ')', 3, P.NAME || '(' || P.IDENTNUMBER || ')', P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')'), P.SURNAME || ' ' || P.FIRSTNAME1 || '(' || P.IDENTIFICATIONNUMBER || ')') PARTNER 
								FROM ID_CORPANALYSISREL A 
								JOIN RM_PARTNER P ON (A.IDPARTNER = P.IDPARTNER) 
								JOIN RM_USER U ON (U.IDUSER = A.IDUSERCLOSEDBY) 
								JOIN RM_FOLDERSTATE FS ON (FS.IDFOLDER = A.IDANALYSIS AND @NOW BETWEEN FS.VALIDFROM AND FS.VALIDTO)
								WHERE A.IDFOLDER = @ID AND A.IDAPPROVALPROCEDURE = @IDAP AND @NOW BETWEEN A.VALIDFROM AND A.VALIDTO 
								ORDER BY A.ORDERNUM";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdFolder);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			pm.AddDateTime("NOW", DateTime.Now);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Reads the ANALYSISPROCESS string property stored on the analysis folder. A missing or
		/// empty value is reported as "CORPORATE", so a successful call never returns an empty
		/// type.
		/// </summary>
		public static string GetFolderAnalyseType(DBLib aDb, long aIdAnalysis)
		{
			const string SQL = @"SELECT STRINGVALUE ANALYSISTYPE FROM ID_VALUE V WHERE V.IDPROPERTY = (SELECT P.IDPROPERTY FROM ID_PROPERTY P WHERE CODE = 'ANALYSISPROCESS')
																				AND V.IDFOLDER = @IDANALYSIS";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDANALYSIS", aIdAnalysis);
			string s = aDb.GetResult(SQL, pm);
			if (string.IsNullOrEmpty(s)) return "CORPORATE";
			return s;
		}

		/// <summary>
		/// Finds the main attachment id for the folder's analysis document of type "C_ANAL/001".
		/// When the approval procedure is approved, the document recorded as approved for it is
		/// used. Otherwise the document currently in the folder is used, excluding canceled ones.
		/// If that lookup finds nothing, long.MinValue is bound as the document id. Any exception
		/// leaves the result at long.MinValue.
		/// </summary>
		public static long GetMainAnalysisIdUSDoc(DBLib aDb, long aIdFolder, long aIdApprovalProcedure)
		{
			long res = long.MinValue;
			try
			{
				bool approved = IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure);
				string SQL = "SELECT IDUSDOC FROM ID_ANAMAINUSDOC WHERE IDDOCUMENT = @IDDOC AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
				ParameterCollection pm = new ParameterCollection(aDb);
				pm.AddLong("IDDOC", approved ? GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_ANAL/001") : GetFolderDocumentId(aDb, aIdFolder, false, "C_ANAL/001"));
				res = aDb.GetLongResult(SQL, pm);
			}
			catch (Exception) { }
			return res;
		}

		/// <summary>
		/// Display names of the partners in the folder's group for the approval procedure whose
		/// OUTFROMGROUP flag is 'N'. NAME follows the partner-type rule, while the sort uses the
		/// raw P.NAME column rather than the computed name.
		/// </summary>
		public static DataTable GetLMGroupMembers(DBLib aDb, long aIdFolder, long aIdApprovalProcedure)
		{
			const string SQL = "SELECT DECODE(P.IDPARTNERTYPE, 1, P.NAME, 3, P.NAME, 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME, 3, P.NAME, P.SURNAME || ' ' || P.FIRSTNAME1), P.SURNAME || ' ' || P.FIRSTNAME1) NAME FROM ID_LMGROUP G JOIN ID_LMGROUPMEMBER GM ON (GM.IDLMGROUP = G.IDLMGROUP) JOIN RM_PARTNER P ON (P.IDPARTNER = GM.IDPARTNER) WHERE G.IDFOLDER = @IDF AND G.IDAPPROVALPROCEDURE = @IDAP AND GM.OUTFROMGROUP = 'N' ORDER BY P.NAME";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDF", aIdFolder);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Returns the document's limit items of type 'C_LIM', in a state other than 4, whose
		/// LIMITSECTION property is 'TORTELIX', in item order. Each row has all
		/// ID_CORPLIMITPROPERTY columns, localized names of the referenced list items, and the
		/// BOOKING_* and FACE_* numeric properties. Limits whose product has a valid category of
		/// type 6 are dropped: the left join finds that category and the IS NULL test removes the
		/// row. The outer SELECT is needed because a column alias cannot be filtered in the WHERE
		/// of its own SELECT.
		/// </summary>
		public static DataTable GetTORTELIXLimits(DBLib aDb, long aIdDocument, string aCodeLanguage)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			string SQL = @"SELECT * FROM (SELECT CP.*, C.CODE LIMITCURRENCY, P.NAME" + sLang + @" PRODUCT, P.CODE PRODUCTCODE, LT.NAME" + sLang + @" LIMITTREE, LP.NAME" + sLang + @" LENDING, BS.NAME" + sLang + @" BANKSYSTEM, DI.ORDERNUM, 
								COM.NAME" + sLang + @" COMMITED, LAW.NAME" + sLang + @" LAW, LAN.NAME" + sLang + @" LANGUAGE, CPC.CODE PROCESSINGFEECURRENCY, CPA.CODE ADMINISTRATIONFEECURRENCY, VAR.NAME" + sLang + @" VARIABLE, 
								(SELECT STRINGVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'LIMITSECTION')) AS LIMITSECTION, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'BOOKING_NEW')) AS BOOKING_NEW, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'BOOKING_NEWEUR')) AS BOOKING_NEWEUR, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'BOOKING_OUTSTANDEUR')) AS BOOKING_OUTSTANDEUR, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'BOOKING_EXISTINGEUR')) AS BOOKING_EXISTINGEUR, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'BOOKING_CHANGEEUR')) AS BOOKING_CHANGEEUR, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'FACE_NEW')) AS FACE_NEW, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'FACE_NEWEUR')) AS FACE_NEWEUR, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'FACE_OUTSTANDEUR')) AS FACE_OUTSTANDEUR, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'FACE_EXISTINGEUR')) AS FACE_EXISTINGEUR, 
								(SELECT NUMERICVALUE FROM ID_VALUE_VALID WHERE IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND IDPROPERTY = (SELECT IDPROPERTY FROM ID_PROPERTY WHERE CODE = 'FACE_CHANGEEUR')) AS FACE_CHANGEEUR,
								GCC.IDPRODUCTCATEGORY
								FROM RM_DOCUMENTITEM DI 
								JOIN RM_DOCUMENT D ON(D.IDDOCUMENT = DI.IDDOCUMENT) 
								JOIN RM_DOCUMENTITEMTYPE DIT ON(DIT.IDDOCUMENTITEMTYPE = DI.IDDOCUMENTITEMTYPE) 
								JOIN ID_CORPLIMITPROPERTY CP ON(CP.IDDOCUMENTITEM = DI.IDDOCUMENTITEM) 
								LEFT OUTER JOIN RM_CURRENCY C ON (C.IDCURRENCY = CP.IDLIMITCURRENCY) 
								LEFT OUTER JOIN RM_LIST P ON (P.IDLIST = CP.IDPRODUCT) 
								LEFT OUTER JOIN RM_LIST LT ON (LT.IDLIST = CP.IDLIMITTREE) 
								LEFT OUTER JOIN RM_LIST LP ON (LP.IDLIST = CP.IDLENDINGPOLICY) 
								LEFT OUTER JOIN RM_LIST COM ON (COM.IDLIST = CP.IDCOMMITED) 
								LEFT OUTER JOIN RM_LIST LAW ON (LAW.IDLIST = CP.IDLAW) 
								LEFT OUTER JOIN RM_LIST LAN ON (LAN.IDLIST = CP.IDLANGUAGE) 
								LEFT OUTER JOIN RM_LIST BS ON (BS.IDLIST = CP.IDBANKSYSTEM) 
								LEFT OUTER JOIN RM_LIST CPC ON (CPC.IDLIST = CP.IDPROCFEECURRENCY) 
								LEFT OUTER JOIN RM_LIST CPA ON (CPA.IDLIST = CP.IDADMINFEECURRENCY) 
								LEFT OUTER JOIN RM_LIST VAR ON (VAR.IDLIST = CP.IDVARIABLE) 
								LEFT JOIN ID_PRODUCTCATEGORY GCC ON GCC.IDPRODUCT = CP.IDPRODUCT AND SYSDATE BETWEEN GCC.VALIDFROM AND GCC.VALIDTO AND GCC.IDPRODUCTCATEGORYTYPE = 6
								WHERE DI.IDDOCUMENT = @IDDOC 
								AND DIT.CODE IN ('C_LIM') 
								AND DI.IDDOCUMENTITEMSTATETYPE <> 4 AND GCC.IDPRODUCTCATEGORY IS NULL) 
								WHERE LIMITSECTION IN ('TORTELIX') ORDER BY ORDERNUM";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDOC", aIdDocument);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Lending-policy deviations recorded for a document item and valid now, with the deviation
		/// name in the requested language, in id order.
		/// </summary>
		public static DataTable GetLendingPolicyDeviations(DBLib aDb, long aIdDocumentItem, string aCodeLanguage)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			string SQL = "SELECT D.IDLPDEVIATION, D.IDDEVIATION, L.NAME" + sLang + " DEVIATION, D.DESCRIPTION, D.REASON FROM ID_LPDEVIATION D JOIN RM_LIST L ON (D.IDDEVIATION = L.IDLIST) WHERE D.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN D.VALIDFROM AND D.VALIDTO ORDER BY D.IDLPDEVIATION";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Partners linked to the item by relation type 2, with every relation column, the partner
		/// code as IDSD, and name and identifier chosen by the partner-type rule. Unlike
		/// GetLimitPartners, sublimit-level relations are included and no order is set.
		/// </summary>
		public static DataTable GetSignedPartners(DBLib aDb, long aIdDocumentItem)
		{
			const string SQL = "SELECT R.*, P.CODE IDSD, DECODE(P.IDPARTNERTYPE, 1, P.NAME, 3, P.NAME, 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME, 3, P.NAME, P.SURNAME || ' ' || P.FIRSTNAME1), P.SURNAME || ' ' || P.FIRSTNAME1) PARTNERNAME, DECODE(P.IDPARTNERTYPE, 1, P.IDENTNUMBER, 3, P.IDENTNUMBER, 4, DECODE(P.IDPARTNERTYPE2, 1, P.IDENTNUMBER, 3, P.IDENTNUMBER, P.IDENTIFICATIONNUMBER), P.IDENTIFICATIONNUMBER) PARTNERIDENT FROM ID_CORPLIMITPARTNERREL R JOIN RM_PARTNER P ON (P.IDPARTNER = R.IDPARTNER) WHERE R.IDDOCUMENTITEM = @IDDI AND R.IDCORPLIMITPARTNERRELTYPE = 2 AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		public static DataTable GetLimitAttrGroups(DBLib aDb, long aIdDocumentItem, string aAttrGroupTypeCodes, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = @"SELECT DISTINCT GT.IDLIMATTRGROUPTYPE, GT.GROUPNAME" + aCodeLanguage + @" GROUPNAME, GT.ORDERNUM, G.IDCORPLIMITATTRGROUP, NULL IDCORPSUBLIMIT, G.VALIDFROM
									FROM ID_LIMATTRGROUPTYPE GT
									JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE)
									JOIN ID_ATTRGROUPPARTNERREL R1 ON R1.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP
									JOIN ID_CORPLIMITPARTNERREL R2 ON R2.IDPARTNER = R1.IDPARTNER
									JOIN ID_CORPLIMITPARTNERRELTYPE RT ON RT.IDCORPLIMITPARTNERRELTYPE = R2.IDCORPLIMITPARTNERRELTYPE
									WHERE G.IDDOCUMENTITEM = @IDDI AND GT.CODE IN (" + aAttrGroupTypeCodes + @") AND @NOW BETWEEN G.VALIDFROM AND G.VALIDTO
									AND R2.IDDOCUMENTITEM = G.IDDOCUMENTITEM 
									AND @NOW BETWEEN R2.VALIDFROM AND R2.VALIDTO AND RT.CODE = 'DRAW'
									AND @NOW BETWEEN R1.VALIDFROM AND R1.VALIDTO
									ORDER BY GT.ORDERNUM, G.VALIDFROM";
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddDateTime("NOW", DateTime.Now);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}
		
		/// <summary>
		/// Same selection as the first GetLimitAttrGroups overload, narrowed to groups that hold at
		/// least one valid attribute with a non-null VALUE, so empty groups are left out.
		/// </summary>
		public static DataTable GetLimitAttrGroupsNew(DBLib aDb, long aIdDocumentItem, string aAttrGroupTypeCodes, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = @"SELECT DISTINCT GT.IDLIMATTRGROUPTYPE, GT.GROUPNAME" + aCodeLanguage + @" GROUPNAME, GT.ORDERNUM, G.IDCORPLIMITATTRGROUP, NULL IDCORPSUBLIMIT, G.VALIDFROM
									FROM ID_LIMATTRGROUPTYPE GT
									JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE)
									JOIN ID_ATTRGROUPPARTNERREL R1 ON R1.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP
									JOIN ID_CORPLIMITPARTNERREL R2 ON R2.IDPARTNER = R1.IDPARTNER
									JOIN ID_CORPLIMITPARTNERRELTYPE RT ON RT.IDCORPLIMITPARTNERRELTYPE = R2.IDCORPLIMITPARTNERRELTYPE
									WHERE G.IDDOCUMENTITEM = @IDDI AND GT.CODE IN (" + aAttrGroupTypeCodes + @") AND @NOW BETWEEN G.VALIDFROM AND G.VALIDTO
									AND R2.IDDOCUMENTITEM = G.IDDOCUMENTITEM 
									AND @NOW BETWEEN R2.VALIDFROM AND R2.VALIDTO AND RT.CODE = 'DRAW'
									AND @NOW BETWEEN R1.VALIDFROM AND R1.VALIDTO
									AND EXISTS (SELECT * FROM ID_CORPLIMITATTRIBUTE WHERE IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP AND VALUE IS NOT NULL AND @NOW BETWEEN VALIDFROM AND VALIDTO)
									ORDER BY GT.ORDERNUM, G.VALIDFROM";
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddDateTime("NOW", DateTime.Now);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Selects groups by the code of their super-group list item rather than by type code, then
		/// drops the group types listed in aAttrGroupTypeCodesOut. Both lists are spliced into the
		/// SQL and must be non-empty lists of quoted literals. An empty string would leave IN () or
		/// NOT IN (), which Oracle rejects.
		/// </summary>
		public static DataTable GetLimitAttrGroups(DBLib aDb, long aIdDocumentItem, string aSuperGroupCodes, string aAttrGroupTypeCodesOut, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = @"SELECT DISTINCT GT.IDLIMATTRGROUPTYPE, GT.GROUPNAME" + aCodeLanguage + @" GROUPNAME, GT.ORDERNUM, G.IDCORPLIMITATTRGROUP, NULL IDCORPSUBLIMIT, G.VALIDFROM
									FROM ID_LIMATTRGROUPTYPE GT
									JOIN RM_LIST SG ON (SG.IDLIST = GT.IDSUPERGROUP)
									JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE)
									JOIN ID_ATTRGROUPPARTNERREL R1 ON R1.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP
									JOIN ID_CORPLIMITPARTNERREL R2 ON R2.IDPARTNER = R1.IDPARTNER
									JOIN ID_CORPLIMITPARTNERRELTYPE RT ON RT.IDCORPLIMITPARTNERRELTYPE = R2.IDCORPLIMITPARTNERRELTYPE
									WHERE G.IDDOCUMENTITEM = @IDDI AND SG.CODE IN (" + aSuperGroupCodes + @")
									AND R2.IDDOCUMENTITEM = G.IDDOCUMENTITEM 
									AND @NOW BETWEEN R2.VALIDFROM AND R2.VALIDTO AND RT.CODE = 'DRAW'
									AND @NOW BETWEEN R1.VALIDFROM AND R1.VALIDTO
									AND GT.CODE NOT IN (" + aAttrGroupTypeCodesOut + @") AND @NOW BETWEEN G.VALIDFROM AND G.VALIDTO
									ORDER BY GT.ORDERNUM, G.VALIDFROM";
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddDateTime("NOW", DateTime.Now);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}
		
		/// <summary>
		/// Super-group variant with the same non-empty-attribute filter as GetLimitAttrGroupsNew.
		/// </summary>
		public static DataTable GetLimitAttrGroupsNew(DBLib aDb, long aIdDocumentItem, string aSuperGroupCodes, string aAttrGroupTypeCodesOut, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = @"SELECT DISTINCT GT.IDLIMATTRGROUPTYPE, GT.GROUPNAME" + aCodeLanguage + @" GROUPNAME, GT.ORDERNUM, G.IDCORPLIMITATTRGROUP, NULL IDCORPSUBLIMIT, G.VALIDFROM
									FROM ID_LIMATTRGROUPTYPE GT
									JOIN RM_LIST SG ON (SG.IDLIST = GT.IDSUPERGROUP)
									JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE)
									JOIN ID_ATTRGROUPPARTNERREL R1 ON R1.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP
									JOIN ID_CORPLIMITPARTNERREL R2 ON R2.IDPARTNER = R1.IDPARTNER
									JOIN ID_CORPLIMITPARTNERRELTYPE RT ON RT.IDCORPLIMITPARTNERRELTYPE = R2.IDCORPLIMITPARTNERRELTYPE
									WHERE G.IDDOCUMENTITEM = @IDDI AND SG.CODE IN (" + aSuperGroupCodes + @")
									AND R2.IDDOCUMENTITEM = G.IDDOCUMENTITEM 
									AND @NOW BETWEEN R2.VALIDFROM AND R2.VALIDTO AND RT.CODE = 'DRAW'
									AND @NOW BETWEEN R1.VALIDFROM AND R1.VALIDTO
									AND GT.CODE NOT IN (" + aAttrGroupTypeCodesOut + @") AND @NOW BETWEEN G.VALIDFROM AND G.VALIDTO
									AND EXISTS (SELECT * FROM ID_CORPLIMITATTRIBUTE WHERE IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP AND VALUE IS NOT NULL AND @NOW BETWEEN VALIDFROM AND VALIDTO)
									ORDER BY GT.ORDERNUM, G.VALIDFROM";
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddDateTime("NOW", DateTime.Now);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Sublimits of the document item that the attribute group reaches through valid partner
		/// relations, in sublimit order. The label is built like PRINTNAME in GetDrawingProducts
		/// but from the untranslated P.NAME. DISTINCT removes repeats when several relations point
		/// at one sublimit.
		/// </summary>
		public static DataTable GetAttrGroupSublimitRels(DBLib aDb, long aIdAttrGroup, long aIdDocumentItem)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			const string SQL = @"SELECT DISTINCT SL.IDCORPSUBLIMIT, P.NAME || ' ' || REPLACE(SL.CODE, 'P', '') || ':' SUBLIMIT, SL.ORDERNUM 
									FROM ID_ATTRGROUPPARTNERREL R 
									JOIN ID_CORPSUBLIMIT SL ON (SL.IDCORPSUBLIMIT = R.IDCORPSUBLIMIT) 
									JOIN RM_LIST P ON SL.IDSUBLIMITPRODUCT = P.IDLIST
									WHERE R.IDCORPLIMITATTRGROUP = @IDAG AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO AND SYSDATE BETWEEN SL.VALIDFROM AND SL.VALIDTO 
									AND SL.IDDOCUMENTITEM = @IDDOCUMENTITEM 
									ORDER BY SL.ORDERNUM";

			pm.AddLong("IDAG", aIdAttrGroup);
			pm.AddLong("IDDOCUMENTITEM", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Collateral counterpart of GetAttrGroupSublimitRels: the item's sublimits tied to one
		/// collateral through valid ID_CORPLIMITCOLLATERALREL rows, with the same label and order.
		/// </summary>
		public static DataTable GetCollateralSublimitRels(DBLib aDb, long aIdCollateral, long aIdDocumentItem)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			const string SQL = @"SELECT DISTINCT SL.IDCORPSUBLIMIT, P.NAME || ' ' || REPLACE(SL.CODE, 'P', '') || ':' SUBLIMIT, SL.ORDERNUM 
									FROM ID_CORPLIMITCOLLATERALREL R 
									JOIN ID_CORPSUBLIMIT SL ON (SL.IDCORPSUBLIMIT = R.IDCORPSUBLIMIT) 
									JOIN RM_LIST P ON SL.IDSUBLIMITPRODUCT = P.IDLIST
									WHERE R.IDCORPLIMITCOLLATERAL = @IDC AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO AND SYSDATE BETWEEN SL.VALIDFROM AND SL.VALIDTO 
									AND SL.IDDOCUMENTITEM = @IDDOCUMENTITEM 
									ORDER BY SL.ORDERNUM";

			pm.AddLong("IDC", aIdCollateral);
			pm.AddLong("IDDOCUMENTITEM", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}
		
		/// <summary>
		/// Collaterals of a document item, with every collateral column, the type code, CT.NAME as
		/// TYPENAMECZ and CT.NAMEENG as TYPENAMEENG. KZTYPENAME comes from a left join on KZTYPKOD
		/// and is NULL when ID_KZTYPECODE has no such code. Rows are ordered by ITEMORDER, then
		/// VALIDFROM.
		/// </summary>
		public static DataTable GetLimitCollateralsTbl(DBLib aDb, long aIdDocumentItem)
		{
			const string SQL = @"SELECT COL.NAME COLLATERALNAME, COL.*, CT.CODE COLLTYPECODE, KT.KZTYPENAME, CT.NAME TYPENAMECZ, CT.NAMEENG TYPENAMEENG
								FROM ID_CORPLIMITCOLLATERAL COL 
								JOIN RM_LIST CT ON CT.IDLIST = COL.IDCOLLATERALTYPE
								LEFT JOIN ID_KZTYPECODE KT ON KT.KZTYPECODE = COL.KZTYPKOD
								WHERE COL.IDCORPLIMITCOLLATERAL IN (SELECT C.IDCORPLIMITCOLLATERAL
																					FROM ID_CORPLIMITCOLLATERAL C 
																					JOIN ID_CORPLIMITCOLLATERALREL REL ON REL.IDCORPLIMITCOLLATERAL = COL.IDCORPLIMITCOLLATERAL
																					WHERE REL.IDDOCUMENTITEM = @IDDI
																					AND @NOW BETWEEN REL.VALIDFROM AND REL.VALIDTO 
																					AND @NOW BETWEEN C.VALIDFROM AND C.VALIDTO)
								ORDER BY COL.ITEMORDER, COL.VALIDFROM";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddDateTime("NOW", DateTime.Now);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Covenants attached to partners of a document item and valid now, with type code and
		/// localized type name. The left join pulls the partner-specific
		/// ID_CORPLIMITPARTNERCOVENANT row when one exists. SAVED is 'Y' in that case and 'N'
		/// otherwise, with the detail columns NULL.
		/// </summary>
		public static DataTable GetLimitCovenants(DBLib aDb, long aIdDocumentItem, string aCodeLanguage)
		{
			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			string SQL = @"SELECT PC.IDCORPLIMITPARTNERCOVENANT, R.IDPARTNER, L.CODE TYPECODE, L.NAME" + sLang + @" TYPENAME, DECODE(PC.IDPARTNER, NULL, 'N', 'Y') SAVED, 
								PC.NAME, PC.IDOPERATOR, PC.VALUE, PC.IDUNIT, PC.IDCURRENCY, PC.DESCRIPTION, PC.IDCHECKFREQ, PC.CHECKDATE, PC.CHECKFREQDESCR, PC.SHORTCUT 
								FROM ID_COVENANTPARTNERREL R 
								JOIN ID_CORPLIMITCOVENANT C ON (C.IDCORPLIMITCOVENANT = R.IDCORPLIMITCOVENANT) 
								JOIN RM_LIST L ON (C.IDCOVENANT = L.IDLIST) 
								LEFT OUTER JOIN ID_CORPLIMITPARTNERCOVENANT PC ON (PC.IDCORPLIMITCOVENANT = C.IDCORPLIMITCOVENANT AND PC.IDPARTNER = R.IDPARTNER) 
								WHERE R.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN C.VALIDFROM AND C.VALIDTO AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Attribute groups reached through any valid partner relation on the item, of any type,
		/// with the super-group id. Rows are ordered by creation time, with the ORDER BY appended
		/// at the FillDataTable call.
		/// </summary>
		public static DataTable GetOthAttrGroups(DBLib aDb, long aIdDocumentItem, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = @"SELECT DISTINCT G.IDCORPLIMITATTRGROUP, GT.IDLIMATTRGROUPTYPE, GT.GROUPNAME" + aCodeLanguage + @" GROUPNAME, GT.IDSUPERGROUP, GT.ORDERNUM, G.CREATEDAT
								FROM ID_LIMATTRGROUPTYPE GT 
								JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE) 
								JOIN ID_ATTRGROUPPARTNERREL PR ON (PR.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP) 
								WHERE PR.IDDOCUMENTITEM = @IDDI 
								AND SYSDATE BETWEEN PR.VALIDFROM AND PR.VALIDTO AND SYSDATE BETWEEN G.VALIDFROM AND G.VALIDTO";
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL + " ORDER BY G.CREATEDAT", pm);
			return dt;
		}

		/// <summary>
		/// Lists the document's items that are not in the 'CANCELED' state and fills their PARTNERS
		/// column, selected as NULL, with a comma-joined list of the item's valid partner names.
		/// This costs one extra query per item.
		/// </summary>
		public static DataTable GetTrackRecordItems(DBLib aDb, object aIdDocument)
		{
			string SQL;
			ParameterCollection pm = new ParameterCollection(aDb);

			SQL = @"SELECT IDDOCUMENTITEM, CODE, NULL PARTNERS FROM RM_DOCUMENTITEM WHERE IDDOCUMENT = @ID AND IDDOCUMENTITEMSTATETYPE <> (SELECT IDDOCUMENTITEMSTATETYPE FROM RM_DOCUMENTITEMSTATETYPE WHERE CODE = 'CANCELED')";
			pm.AddLong("ID", aIdDocument);

			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);

			SQL = @"SELECT DECODE(P.IDPARTNERTYPE, 1, P.NAME, 3, P.NAME, 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME, 3, P.NAME, P.SURNAME || ' ' || P.FIRSTNAME1), P.SURNAME || ' ' || P.FIRSTNAME1) PARTNERNAME FROM RM_DOCITEMPARTNER D JOIN RM_PARTNER P ON (P.IDPARTNER = D.IDPARTNER) WHERE D.IDDOCUMENTITEM = @ID AND SYSDATE BETWEEN D.VALIDFROM AND D.VALIDTO";

			foreach (DataRow r in dt.Rows)
			{
				pm = new ParameterCollection(aDb);
				pm.AddLong("ID", r["IDDOCUMENTITEM"]);

				DataTable dtPrt = new DataTable();
				aDb.FillDataTable(dtPrt, SQL, pm);

				string s = string.Empty;
				foreach (DataRow rPrt in dtPrt.Rows)
				{
					if (s.Length > 0) s += ",";
					s += rPrt["PARTNERNAME"].ToString();
				}

				// A list longer than 50 characters is cut to its first 48 characters plus "...". A
				// 60-character list therefore becomes 51 characters, while a list of 50 characters
				// or fewer is kept whole.
				if (s.Length > 50) s = s.Substring(0, 48) + "...";
				r["PARTNERS"] = s;
			}

			return dt;
		}

		public static DataTable GetQuestionnaire(DBLib aDb, long aIdDocumentItem, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			const string SQL = @"SELECT LQ.VALUE QUESTION, DECODE(A.IDTEMPLATEANSWER,NULL,A.NAME,(SELECT VALUE FROM RM_LANGUAGETEXT WHERE ID0 = A.IDTEMPLATEANSWER AND OBJECTTYPE = 'TEMPLATEANSWER' AND SYSDATE BETWEEN VALIDFROM AND VALIDTO AND CODELANGUAGE = @LANG)) ANSWER, A.NOTE QUESTIONNOTE FROM RM_QUESTION Q JOIN RM_TEMPLATEQUESTION TQ ON (TQ.IDTEMPLATEQUESTION = Q.IDTEMPLATEQUESTION) JOIN RM_TEMPLATEQUESTIONTYPE TQT ON (TQT.IDTEMPLATEQUESTIONTYPE = TQ.IDTEMPLATEQUESTIONTYPE) JOIN RM_LANGUAGETEXT LQ ON (LQ.ID0 = TQ.IDTEMPLATEQUESTION AND LQ.OBJECTTYPE = 'TEMPLATEQUESTION') LEFT OUTER JOIN RM_ANSWER A ON (A.IDQUESTION = Q.IDQUESTION) WHERE Q.IDQUESTIONNAIRE = (SELECT IDQUESTIONNAIRE FROM RM_DOCUMENTITEMEX WHERE IDDOCUMENTITEM = @ID) AND LQ.CODELANGUAGE = @LANG AND SYSDATE BETWEEN LQ.VALIDFROM AND LQ.VALIDTO ORDER BY TQ.QINDEX";
			pm.AddLong("ID", aIdDocumentItem);
			pm.AddString("LANG", aCodeLanguage);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Shift partner rows for the item, with all ID_SHIFTLIMPARTNER columns and a partner
		/// display name built by the partner-type rule.
		/// </summary>
		public static DataTable GetShiftLimitPartner(DBLib aDb, long aIdDocumentItem)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = "SELECT S.*, DECODE(P.IDPARTNERTYPE, 1, P.NAME, 3, P.NAME, 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME, 3, P.NAME, P.SURNAME || ' ' || P.FIRSTNAME1), P.SURNAME || ' ' || P.FIRSTNAME1) PARTNER FROM ID_SHIFTLIMPARTNER S JOIN RM_PARTNER P ON (P.IDPARTNER = S.IDPARTNER) WHERE IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
			pm.AddLong("IDDI", aIdDocumentItem);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}
		
		/// <summary>
		/// Currency CODE for an id, or string.Empty when the id matches nothing. The id is an
		/// object so GetMultiAttributeText can pass the string ids it split.
		/// </summary>
		public static string GetCurrencyCode(DBLib aDb, object aIdCurrency)
		{
			string s = "SELECT CODE FROM RM_CURRENCY WHERE IDCURRENCY = @ID";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdCurrency);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, s, pm);
			if (dt.Rows.Count > 0) return dt.Rows[0]["CODE"].ToString();
			return string.Empty;
		}

		/// <summary>
		/// Country name for a code, checked for validity at the application clock. Returns
		/// string.Empty when no valid country matches.
		/// </summary>
		public static string GetCountryName(DBLib aDb, string countryCode)
		{
			string SQL = "SELECT NAME FROM RM_COUNTRY WHERE @NOW BETWEEN VALIDFROM AND VALIDTO AND CODE = @C";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddDateTime("NOW", DateTime.Now);
			pm.AddString("C", countryCode);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			if (dt.Rows.Count > 0) return dt.Rows[0]["NAME"].ToString();
			return string.Empty;
		}

		/// <summary>
		/// All shift property rows valid now for one object, identified by its table name and its
		/// id in ID0.
		/// </summary>
		public static DataTable GetShiftProperty(DBLib aDb, string aTableName, long aIdObject)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			const string SQL = "SELECT * FROM ID_SHIFTPROPERTY WHERE TABLENAME = @TABLENAME AND ID0 = @IDOBJECT AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
			pm.AddString("TABLENAME", aTableName);
			pm.AddLong("IDOBJECT", aIdObject);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Collects the shifts of one shift type for attribute groups of the given type codes in
		/// three tables: group-level relations, partner relations of those groups, and attribute
		/// values with their ORIGINALIDLIST and ORIGINALVALUE. Each out table gets a fresh
		/// DataTable before its query, so all three are set even when nothing is found. The result
		/// is true when any of them has rows. Type codes are spliced into the SQL as in
		/// GetLimitAttrGroups.
		/// </summary>
		public static bool GetLimitAttrGroupsShifts2(DBLib aDb, long aIdDocumentItem, string aAttrGroupTypeCodes, long aIdShiftType, string aCodeLanguage,
			out DataTable aLimitAttrGroupsShifts, out DataTable aPartnerRelsShifts, out DataTable aAttributesShifts)
		{
			bool found = false;
			aLimitAttrGroupsShifts = new DataTable();

			string SQL = @"SELECT GT.IDLIMATTRGROUPTYPE, GT.GROUPNAME" + aCodeLanguage + @" GROUPNAME, GT.ORDERNUM, G.IDCORPLIMITATTRGROUP, NULL as IDCORPSUBLIMIT, NULL as SUBLIMIT, R.IDSHIFTRELTYPE
								FROM ID_LIMATTRGROUPTYPE GT JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE) JOIN ID_SHIFTRELATION R ON (R.ID0 = G.IDCORPLIMITATTRGROUP) WHERE G.IDDOCUMENTITEM = @IDDI AND GT.CODE IN (" + aAttrGroupTypeCodes + @") AND R.TABLENAME = 'ID_CORPLIMITATTRGROUP' AND R.IDSHIFTTYPE = @ST
								AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);
			aDb.FillDataTable(aLimitAttrGroupsShifts, SQL, pm);
			if (aLimitAttrGroupsShifts.Rows.Count > 0) found = true;			

			aPartnerRelsShifts = new DataTable();

			// Partner relations match ID_SHIFTRELATION rows whose ID0 is the relation id. The left
			// join to ID_CORPSUBLIMIT filters nothing, and PR.IDCORPSUBLIMIT is returned as
			// stored.
			SQL = @"SELECT PR.IDCORPLIMITATTRGROUP, PR.IDCORPSUBLIMIT, P.IDPARTNER, R.IDSHIFTRELTYPE FROM ID_LIMATTRGROUPTYPE GT JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE) JOIN ID_ATTRGROUPPARTNERREL PR ON (PR.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP) JOIN ID_SHIFTRELATION R ON (R.ID0 = PR.IDATTRGROUPPARTNERREL)  LEFT OUTER JOIN ID_CORPSUBLIMIT SL ON (SL.IDCORPSUBLIMIT = PR.IDCORPSUBLIMIT) JOIN RM_PARTNER P ON (P.IDPARTNER = PR.IDPARTNER) WHERE G.IDDOCUMENTITEM = @IDDI AND GT.CODE IN (" + aAttrGroupTypeCodes + @") AND R.TABLENAME = 'ID_ATTRGROUPPARTNERREL' AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO AND IDSHIFTTYPE = @ST";

			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aPartnerRelsShifts, SQL, pm);
			if (aPartnerRelsShifts.Rows.Count > 0) found = true;			

			aAttributesShifts = new DataTable();

			// Attribute shifts are limited only by the validity window and shift type of the
			// ID_SHIFTATTRIBUTE row, not by the validity of the attribute or the group.
			SQL = @"SELECT A.IDCORPLIMITATTRGROUP, NULL as IDCORPSUBLIMIT, A.IDCORPLIMITATTRIBUTE, S.ORIGINALIDLIST, S.ORIGINALVALUE
							FROM ID_LIMATTRGROUPTYPE GT
							JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE) 
							JOIN ID_CORPLIMITATTRIBUTE A ON (A.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP)JOIN ID_SHIFTATTRIBUTE S ON (S.ID0 = A.IDCORPLIMITATTRIBUTE) WHERE G.IDDOCUMENTITEM = @IDDI AND GT.CODE IN (" + aAttrGroupTypeCodes + @") AND SYSDATE BETWEEN S.VALIDFROM AND S.VALIDTO AND S.IDSHIFTTYPE = @ST";
			
			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aAttributesShifts, SQL, pm);
			if (aAttributesShifts.Rows.Count > 0) found = true;

			return found;
		}

		/// <summary>
		/// Super-group variant that returns the same three tables and flag, with groups chosen by
		/// super-group code and excluded type codes, as in the matching GetLimitAttrGroups
		/// overload.
		/// </summary>
		public static bool GetLimitAttrGroupsShifts2(DBLib aDb, long aIdDocumentItem, string aSuperGroupCodes, string aAttrGroupTypeCodesOut, long aIdShiftType, string aCodeLanguage,
			out DataTable aLimitAttrGroupsShifts, out DataTable aPartnerRelsShifts, out DataTable aAttributesShifts)
		{
			bool found = false;

			aLimitAttrGroupsShifts = new DataTable();

			string SQL = @"SELECT GT.IDLIMATTRGROUPTYPE, GT.GROUPNAME" + aCodeLanguage + @" GROUPNAME, GT.ORDERNUM, G.IDCORPLIMITATTRGROUP,NULL as IDCORPSUBLIMIT, NULL as SUBLIMIT, R.IDSHIFTRELTYPE 
									FROM ID_LIMATTRGROUPTYPE GT 
									JOIN RM_LIST SG ON (SG.IDLIST = GT.IDSUPERGROUP) 
									JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE) 
									JOIN ID_SHIFTRELATION R ON (R.ID0 = G.IDCORPLIMITATTRGROUP) 
									WHERE G.IDDOCUMENTITEM = @IDDI AND SG.CODE IN (" + aSuperGroupCodes + @") AND GT.CODE NOT IN (" + aAttrGroupTypeCodesOut + @") 
									AND R.TABLENAME = 'ID_CORPLIMITATTRGROUP' AND R.IDSHIFTTYPE = @ST AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO";																	
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);
			aDb.FillDataTable(aLimitAttrGroupsShifts, SQL, pm);
			if (aLimitAttrGroupsShifts.Rows.Count > 0) found = true;
			
			aPartnerRelsShifts = new DataTable();

			SQL = @"SELECT PR.IDCORPLIMITATTRGROUP, PR.IDCORPSUBLIMIT, P.IDPARTNER, R.IDSHIFTRELTYPE FROM ID_LIMATTRGROUPTYPE GT JOIN RM_LIST SG ON (SG.IDLIST = GT.IDSUPERGROUP) JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE) JOIN ID_ATTRGROUPPARTNERREL PR ON (PR.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP) JOIN ID_SHIFTRELATION R ON (R.ID0 = PR.IDATTRGROUPPARTNERREL) LEFT OUTER JOIN ID_CORPSUBLIMIT SL ON (SL.IDCORPSUBLIMIT = PR.IDCORPSUBLIMIT) JOIN RM_PARTNER P ON (P.IDPARTNER = PR.IDPARTNER) WHERE G.IDDOCUMENTITEM = @IDDI AND SG.CODE IN (" + aSuperGroupCodes + @") AND GT.CODE NOT IN (" + aAttrGroupTypeCodesOut + @") AND R.TABLENAME = 'ID_ATTRGROUPPARTNERREL' AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO AND IDSHIFTTYPE = @ST";

			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aPartnerRelsShifts, SQL, pm);
			if (aPartnerRelsShifts.Rows.Count > 0) found = true;
			
			aAttributesShifts = new DataTable();

			SQL = @"SELECT A.IDCORPLIMITATTRGROUP, NULL as IDCORPSUBLIMIT, A.IDCORPLIMITATTRIBUTE, S.ORIGINALIDLIST, S.ORIGINALVALUE
									FROM ID_LIMATTRGROUPTYPE GT 
									JOIN RM_LIST SG ON (SG.IDLIST = GT.IDSUPERGROUP) 
									JOIN ID_CORPLIMITATTRGROUP G ON (G.IDLIMATTRGROUPTYPE = GT.IDLIMATTRGROUPTYPE) 
									JOIN ID_CORPLIMITATTRIBUTE A ON (A.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP)JOIN ID_SHIFTATTRIBUTE S ON (S.ID0 = A.IDCORPLIMITATTRIBUTE) WHERE G.IDDOCUMENTITEM = @IDDI AND SG.CODE IN (" + aSuperGroupCodes + @") AND GT.CODE NOT IN (" + aAttrGroupTypeCodesOut + @") AND SYSDATE BETWEEN S.VALIDFROM AND S.VALIDTO AND S.IDSHIFTTYPE = @ST";

			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aAttributesShifts, SQL, pm);
			if (aAttributesShifts.Rows.Count > 0) found = true;

			return found;
		}

		/// <summary>
		/// Removes duplicate rows by comparing every column, using DataView.ToTable with distinct
		/// set. The result is a new table with the same columns, so callers must replace their
		/// reference with it.
		/// </summary>
		static private DataTable GetDistinctRecords(DataTable dt)
		{
			var selectedColumns = dt.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();
			return dt.DefaultView.ToTable(true, selectedColumns);
		}

		/// <summary>
		/// Gathers collateral shifts of one shift type in three tables: collaterals shifted as a
		/// whole, collateral relations shifted on the item, and changed collateral properties from
		/// ID_SHIFTPROPERTY. The result is true when any of them has rows. The first two tables are
		/// deduplicated because the joins can repeat a collateral once per matching relation row.
		/// </summary>
		public static bool GetLimitCollateralsShifts2(DBLib aDb, long aIdDocumentItem, long aIdShiftType, out DataTable aCollateralsShifts, out DataTable aCollateralsRelShifts, out DataTable aCollateralsAttrShifts)
		{
			bool found = false;

			string SQL = @"SELECT C.NAME COLLATERALNAME, C.*, R.IDSHIFTRELTYPE 
									FROM ID_CORPLIMITCOLLATERAL C
									JOIN ID_CORPLIMITCOLLATERALREL REL ON (REL.IDCORPLIMITCOLLATERAL = C.IDCORPLIMITCOLLATERAL) 
									JOIN ID_SHIFTRELATION R ON (R.ID0 = C.IDCORPLIMITCOLLATERAL) 
									WHERE REL.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN REL.VALIDFROM AND REL.VALIDTO 
									AND R.TABLENAME = 'ID_CORPLIMITCOLLATERAL' AND R.IDSHIFTTYPE = @ST AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO";

			aCollateralsShifts = new DataTable();
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aCollateralsShifts, SQL, pm);
			// The out table is replaced by the deduplicated copy only when rows exist. An empty
			// result stays as the filled table, with its columns.
			if (aCollateralsShifts.Rows.Count > 0)
			{
				aCollateralsShifts = GetDistinctRecords(aCollateralsShifts);
				found = true;
			}

			// Here ID0 holds the relation id rather than the collateral id, and the relation's own
			// validity is not checked, so shifts of relations that are no longer valid are
			// returned too.
			SQL = @"SELECT C.NAME COLLATERALNAME, C.*, R.IDSHIFTRELTYPE 
							FROM ID_CORPLIMITCOLLATERAL C 
							JOIN ID_CORPLIMITCOLLATERALREL REL ON (REL.IDCORPLIMITCOLLATERAL = C.IDCORPLIMITCOLLATERAL) 
							JOIN ID_SHIFTRELATION R ON (R.ID0 = REL.IDCORPLIMITCOLLATERALREL) 
							WHERE REL.IDDOCUMENTITEM = @IDDI 
							AND R.TABLENAME = 'ID_CORPLIMITCOLLATERALREL' AND R.IDSHIFTTYPE = @ST AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO";

			aCollateralsRelShifts = new DataTable();
			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aCollateralsRelShifts, SQL, pm);
			if (aCollateralsRelShifts.Rows.Count > 0)
			{
				aCollateralsRelShifts = GetDistinctRecords(aCollateralsRelShifts);
				found = true;
			}

			SQL = @"SELECT SH.* FROM ID_SHIFTPROPERTY SH JOIN ID_CORPLIMITCOLLATERAL C ON (SH.ID0 = C.IDCORPLIMITCOLLATERAL) JOIN ID_CORPLIMITCOLLATERALREL REL ON (REL.IDCORPLIMITCOLLATERAL = C.IDCORPLIMITCOLLATERAL) WHERE REL.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN REL.VALIDFROM AND REL.VALIDTO AND SH.TABLENAME = 'ID_CORPLIMITCOLLATERAL' AND SYSDATE BETWEEN SH.VALIDFROM AND SH.VALIDTO AND SH.IDSHIFTTYPE = @ST";

			aCollateralsAttrShifts = new DataTable();
			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aCollateralsAttrShifts, SQL, pm);
			if (aCollateralsAttrShifts.Rows.Count > 0) found = true;

			return found;
		} 

		/// <summary>
		/// Collects covenant shifts of one shift type for the item. The first table holds
		/// partner-covenant relations with their shift row, the partner, the LIMITNAME from
		/// ID_CORPLIMITPROPERTY as PRODUCT, and any partner-specific detail. The second holds the
		/// shifted properties of those partner covenants. The result is true when either table has
		/// rows.
		/// </summary>
		public static bool GetLimitCovenantsShifts2(DBLib aDb, long aIdDocumentItem, long aIdShiftType, string aCodeLanguage, out DataTable aShiftCovenants, out DataTable aShiftCovenantsDetails)
		{
			bool found = false;

			string sLang = aCodeLanguage == "CZ" ? "" : aCodeLanguage;
			
			string SQL = @"SELECT C.IDCORPLIMITCOVENANT, CR.IDDOCUMENTITEM, R.IDSHIFTTYPE, R.IDSHIFTRELTYPE, P.IDPARTNER, PR.LIMITNAME PRODUCT, DECODE(P.IDPARTNERTYPE, 1, P.NAME, 3, P.NAME, 4, DECODE(P.IDPARTNERTYPE2, 1, P.NAME, 3, P.NAME, P.SURNAME || ' ' || P.FIRSTNAME1), P.SURNAME || ' ' || P.FIRSTNAME1) PARTNER, L.CODE TYPECODE, L.NAME" + sLang + @" TYPENAME, PC.NAME, PC.IDOPERATOR, PC.VALUE, PC.IDUNIT, PC.IDCURRENCY, PC.DESCRIPTION, PC.IDCHECKFREQ, PC.CHECKDATE, PC.CHECKFREQDESCR, PC.SHORTCUT FROM ID_CORPLIMITCOVENANT C JOIN ID_COVENANTPARTNERREL CR ON (CR.IDCORPLIMITCOVENANT = C.IDCORPLIMITCOVENANT) JOIN ID_SHIFTRELATION R ON (R.ID0 = CR.IDCOVENANTPARTNERREL) JOIN ID_CORPLIMITPROPERTY PR ON (PR.IDDOCUMENTITEM = CR.IDDOCUMENTITEM) JOIN RM_PARTNER P ON (P.IDPARTNER = CR.IDPARTNER) JOIN RM_LIST L ON (C.IDCOVENANT = L.IDLIST) LEFT OUTER JOIN ID_CORPLIMITPARTNERCOVENANT PC ON (PC.IDCORPLIMITCOVENANT = C.IDCORPLIMITCOVENANT AND PC.IDPARTNER = P.IDPARTNER) WHERE CR.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN C.VALIDFROM AND C.VALIDTO AND R.TABLENAME = 'ID_COVENANTPARTNERREL' AND R.IDSHIFTTYPE = @ST AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO";

			aShiftCovenants = new DataTable();
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aShiftCovenants, SQL, pm);
			if (aShiftCovenants.Rows.Count > 0) found = true;

			// Details are the ID_SHIFTPROPERTY rows of table 'ID_CORPLIMITPARTNERCOVENANT' whose
			// ID0 is a partner covenant belonging to a valid covenant relation on the item.
			SQL = @"SELECT * FROM ID_SHIFTPROPERTY WHERE TABLENAME = 'ID_CORPLIMITPARTNERCOVENANT' AND SYSDATE BETWEEN VALIDFROM AND VALIDTO AND IDSHIFTTYPE = @ST AND ID0 IN (SELECT PC.IDCORPLIMITPARTNERCOVENANT FROM ID_COVENANTPARTNERREL R JOIN ID_CORPLIMITCOVENANT C ON (C.IDCORPLIMITCOVENANT = R.IDCORPLIMITCOVENANT) LEFT OUTER JOIN ID_CORPLIMITPARTNERCOVENANT PC ON (PC.IDCORPLIMITCOVENANT = C.IDCORPLIMITCOVENANT AND PC.IDPARTNER = R.IDPARTNER) WHERE R.IDDOCUMENTITEM = @IDDI AND SYSDATE BETWEEN C.VALIDFROM AND C.VALIDTO AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO)";

			aShiftCovenantsDetails = new DataTable();
			pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("ST", aIdShiftType);

			aDb.FillDataTable(aShiftCovenantsDetails, SQL, pm);
			if (aShiftCovenantsDetails.Rows.Count > 0) found = true;

			return found;
		}
		
		/// <summary>
		/// Valid partner relations of an attribute group, each with its optional sublimit id.
		/// </summary>
		public static DataTable GetAttrGroupPartnerRels(DBLib aDb, long aIdAttrGroup)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			const string SQL = "SELECT IDPARTNER, IDCORPLIMITATTRGROUP, IDCORPSUBLIMIT FROM ID_ATTRGROUPPARTNERREL WHERE IDCORPLIMITATTRGROUP = @IDG AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
			pm.AddLong("IDG", aIdAttrGroup);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Valid partner relations of an attribute group, each with the document item it belongs
		/// to.
		/// </summary>
		public static DataTable GetOthAttrGroupPartnerRels(DBLib aDb, long aIdAttrGroup)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			const string SQL = "SELECT IDPARTNER, IDDOCUMENTITEM FROM ID_ATTRGROUPPARTNERREL WHERE IDCORPLIMITATTRGROUP = @IDG AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
			pm.AddLong("IDG", aIdAttrGroup);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Lists every valid, non-obsolete attribute type of the group's type in ORDERNUM order,
		/// with the group's stored value and list id where one exists. The left join keeps types
		/// that have no value. With aWithoutInvisible, visibility is checked in SQL against
		/// ID_LIMITATTRIBUTECOND, two levels deep, rather than by the full recursion of
		/// IsAttributeVisible.
		/// </summary>
		public static DataTable GetGroupAttributes(DBLib aDb, long aIdAttrGroup, bool aWithoutInvisible, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = "SELECT AT.IDLIMATTRIBUTETYPE, AT.NAME" + aCodeLanguage + " NAME, AT.CODE, AT.VALUETYPE, AT.LISTGROUPCODE, AT.LEN, G.IDCORPLIMITATTRGROUP, A.IDLIST, A.VALUE, A.IDCORPLIMITATTRIBUTE FROM ID_LIMATTRIBUTETYPE AT JOIN ID_CORPLIMITATTRGROUP G ON (AT.IDLIMATTRGROUPTYPE = G.IDLIMATTRGROUPTYPE) LEFT OUTER JOIN ID_CORPLIMITATTRIBUTE A ON (A.IDLIMATTRIBUTETYPE = AT.IDLIMATTRIBUTETYPE AND A.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP AND SYSDATE BETWEEN A.VALIDFROM AND A.VALIDTO) WHERE G.IDCORPLIMITATTRGROUP = @IDG AND SYSDATE BETWEEN AT.VALIDFROM AND AT.VALIDTO AND AT.OBSOLETE='N' ";
			// A type is kept when no valid condition names it as the dependent type
			// (IDLIMATTRIBUTETYPE2). It is also kept when a condition on it has IDLISTVISIBLE
			// equal to the value chosen in this group for its controlling attribute, and that
			// controller is not hidden by a condition whose visible value differs from its own
			// controller's chosen value.
			if (aWithoutInvisible) SQL += "AND (AT.IDLIMATTRIBUTETYPE NOT IN (SELECT IDLIMATTRIBUTETYPE2 FROM ID_LIMITATTRIBUTECOND WHERE SYSDATE BETWEEN VALIDFROM AND VALIDTO) OR AT.IDLIMATTRIBUTETYPE IN (SELECT C.IDLIMATTRIBUTETYPE2 FROM ID_LIMITATTRIBUTECOND C JOIN ID_LIMATTRIBUTETYPE AT2 ON (AT2.IDLIMATTRIBUTETYPE = C.IDLIMATTRIBUTETYPE1) JOIN ID_CORPLIMITATTRGROUP G2 ON (AT2.IDLIMATTRGROUPTYPE = G2.IDLIMATTRGROUPTYPE) WHERE G2.IDCORPLIMITATTRGROUP = @IDG AND SYSDATE BETWEEN AT2.VALIDFROM AND AT2.VALIDTO AND SYSDATE BETWEEN C.VALIDFROM AND C.VALIDTO AND C.IDLISTVISIBLE IN (SELECT IDLIST FROM ID_CORPLIMITATTRIBUTE WHERE IDLIMATTRIBUTETYPE = C.IDLIMATTRIBUTETYPE1 AND IDCORPLIMITATTRGROUP = G2.IDCORPLIMITATTRGROUP AND SYSDATE BETWEEN VALIDFROM AND VALIDTO) AND C.IDLIMATTRIBUTETYPE1 NOT IN (SELECT C3.IDLIMATTRIBUTETYPE2 FROM ID_LIMITATTRIBUTECOND C3 JOIN ID_LIMATTRIBUTETYPE AT3 ON (AT3.IDLIMATTRIBUTETYPE = C3.IDLIMATTRIBUTETYPE1) JOIN ID_CORPLIMITATTRGROUP G3 ON (AT3.IDLIMATTRGROUPTYPE = G3.IDLIMATTRGROUPTYPE) WHERE G3.IDCORPLIMITATTRGROUP = @IDG AND SYSDATE BETWEEN AT3.VALIDFROM AND AT3.VALIDTO AND SYSDATE BETWEEN C3.VALIDFROM AND C3.VALIDTO AND C3.IDLISTVISIBLE NOT IN (SELECT IDLIST FROM ID_CORPLIMITATTRIBUTE WHERE IDLIMATTRIBUTETYPE = C3.IDLIMATTRIBUTETYPE1 AND IDCORPLIMITATTRGROUP = G3.IDCORPLIMITATTRGROUP AND SYSDATE BETWEEN VALIDFROM AND VALIDTO)))) ";
			// The ORDER BY is appended last, after the optional filter. The filter text ends with
			// a space so the two join correctly.
			SQL += "ORDER BY AT.ORDERNUM";
			pm.AddLong("IDG", aIdAttrGroup);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Returns only the group's attributes that have a valid, non-null value, adding the
		/// validation type and both language names. Without aWithoutInvisible the query result is
		/// returned as it is. Otherwise each row is kept only if IsAttributeVisible accepts its
		/// type, which costs at least one more query per row.
		/// </summary>
		public static DataTable GetGroupAttributesNew(DBLib aDb, long aIdAttrGroup, bool aWithoutInvisible, string aCodeLanguage)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = @"SELECT AT.IDLIMATTRIBUTETYPE, AT.NAME" + aCodeLanguage + @" NAME, AT.CODE, AT.VALUETYPE, AT.LISTGROUPCODE, AT.LEN, 
								G.IDCORPLIMITATTRGROUP, A.IDLIST, A.VALUE, A.IDCORPLIMITATTRIBUTE, AT.VALIDATETYPE, AT.NAMECZ, AT.NAMEENG
								FROM ID_LIMATTRIBUTETYPE AT 
								JOIN ID_CORPLIMITATTRGROUP G ON (AT.IDLIMATTRGROUPTYPE = G.IDLIMATTRGROUPTYPE) 
								JOIN ID_CORPLIMITATTRIBUTE A ON (A.IDLIMATTRIBUTETYPE = AT.IDLIMATTRIBUTETYPE AND A.IDCORPLIMITATTRGROUP = G.IDCORPLIMITATTRGROUP AND SYSDATE BETWEEN A.VALIDFROM AND A.VALIDTO) 
								WHERE G.IDCORPLIMITATTRGROUP = @IDG AND SYSDATE BETWEEN AT.VALIDFROM AND AT.VALIDTO 
								AND A.VALUE IS NOT NULL
								AND AT.OBSOLETE = 'N' 
								ORDER BY AT.ORDERNUM";

			pm.AddLong("IDG", aIdAttrGroup);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);

			if (!aWithoutInvisible) return dt;

			// Clone copies the schema without rows, and ImportRow copies each accepted row with
			// its values, so the original order is kept.
			DataTable dtNew = dt.Clone();
			foreach (DataRow dr in dt.Rows)
			{
				if (IsAttributeVisible(aDb, aIdAttrGroup, Convert.ToInt64(dr["IDLIMATTRIBUTETYPE"]))) dtNew.ImportRow(dr);
			}

			return dtNew;
		}

		/// <summary>
		/// Decides recursively whether an attribute type is shown in a group. The first query lists
		/// the controlling types from valid conditions that name this type as dependent, each with
		/// the value the controller holds in the group (NULL if unset), set values first. With no
		/// conditions the type is visible. Otherwise every controller must have a value, that value
		/// must appear as IDLISTVISIBLE in a condition for this type, and the controller must
		/// itself be visible. Example: with C depending on B and B on A, C shows only when B's
		/// value enables C, A's value enables B, and A has no conditions.
		/// </summary>
		private static bool IsAttributeVisible(DBLib aDb, long aIdAttrGroup, long aIdAttributeType)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			string SQL = @"SELECT DISTINCT C.IDLIMATTRIBUTETYPE1, A.IDLIST 
								FROM ID_LIMITATTRIBUTECOND C 
								JOIN ID_LIMATTRIBUTETYPE AT ON (AT.IDLIMATTRIBUTETYPE = C.IDLIMATTRIBUTETYPE1) 
								LEFT OUTER JOIN ID_CORPLIMITATTRIBUTE A ON (A.IDCORPLIMITATTRGROUP = @IDG AND @NOW BETWEEN A.VALIDFROM AND A.VALIDTO AND AT.IDLIMATTRIBUTETYPE = A.IDLIMATTRIBUTETYPE) 
								WHERE C.IDLIMATTRIBUTETYPE2 = @IDAT 
								AND @NOW BETWEEN AT.VALIDFROM AND AT.VALIDTO 
								AND @NOW BETWEEN C.VALIDFROM AND C.VALIDTO 
								ORDER BY DECODE(A.IDLIST, NULL, 2, 1)";

			pm.AddLong("IDG", aIdAttrGroup);
			pm.AddLong("IDAT", aIdAttributeType);
			pm.AddDateTime("NOW", DateTime.Now);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			// No condition names this type as dependent, so it is always visible.
			if (dt.Rows.Count == 0) return true;

			SQL = @"SELECT COUNT(1) 
						FROM ID_LIMITATTRIBUTECOND C 
						JOIN ID_LIMATTRIBUTETYPE AT ON (AT.IDLIMATTRIBUTETYPE = C.IDLIMATTRIBUTETYPE1) 
						JOIN ID_CORPLIMITATTRGROUP G ON (AT.IDLIMATTRGROUPTYPE = G.IDLIMATTRGROUPTYPE) 
						WHERE G.IDCORPLIMITATTRGROUP = @IDG AND C.IDLIMATTRIBUTETYPE2 = @IDAT AND C.IDLISTVISIBLE = @IDL 
						AND @NOW BETWEEN AT.VALIDFROM AND AT.VALIDTO 
						AND @NOW BETWEEN C.VALIDFROM AND C.VALIDTO";

			foreach (DataRow dr in dt.Rows)
			{
				// An unset controller hides the attribute at once.
				if (dr["IDLIST"] == DBNull.Value) return false;

				pm = new ParameterCollection(aDb);
				pm.AddLong("IDG", aIdAttrGroup);
				pm.AddLong("IDAT", aIdAttributeType);
				pm.AddLong("IDL", dr["IDLIST"]);
				pm.AddDateTime("NOW", DateTime.Now);
				// The controller's value must be one that makes this type visible; a count of zero
				// hides it.
				if (aDb.GetLongResult(SQL, pm) == 0) return false;

				if (dr["IDLIMATTRIBUTETYPE1"] != DBNull.Value)
				{
					// Recursing on the controller checks a chain of conditions up to its root,
					// with each level running its own queries.
					if (!IsAttributeVisible(aDb, aIdAttrGroup, Convert.ToInt64(dr["IDLIMATTRIBUTETYPE1"]))) return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Reads the original NEW, EXISTING, OUTSTAND and IDCURRENCY values of a sublimit from its
		/// valid shift properties of shift type 1, as four scalar subqueries over DUAL. The result
		/// always has exactly one row, and a column is NULL when no matching property exists. Each
		/// subquery must match at most one row, or Oracle raises an error.
		/// </summary>
		public static DataTable GetSublimitBigShift(DBLib aDb, long aIdSublimit)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			const string SQL = "SELECT (SELECT ORIGINALNVALUE FROM ID_SHIFTPROPERTY WHERE TABLENAME = 'ID_CORPSUBLIMIT' AND COLUMNNAME = 'NEW' AND ID0 = @IDSLIM AND IDSHIFTTYPE = @BS AND SYSDATE BETWEEN VALIDFROM AND VALIDTO) NEW, (SELECT ORIGINALNVALUE FROM ID_SHIFTPROPERTY WHERE TABLENAME = 'ID_CORPSUBLIMIT' AND COLUMNNAME = 'EXISTING' AND ID0 = @IDSLIM AND IDSHIFTTYPE = @BS AND SYSDATE BETWEEN VALIDFROM AND VALIDTO) EXISTING, (SELECT ORIGINALNVALUE FROM ID_SHIFTPROPERTY WHERE TABLENAME = 'ID_CORPSUBLIMIT' AND COLUMNNAME = 'OUTSTAND' AND ID0 = @IDSLIM AND IDSHIFTTYPE = @BS AND SYSDATE BETWEEN VALIDFROM AND VALIDTO) OUTSTAND, (SELECT ORIGINALNVALUE FROM ID_SHIFTPROPERTY WHERE TABLENAME = 'ID_CORPSUBLIMIT' AND COLUMNNAME = 'IDCURRENCY' AND ID0 = @IDSLIM AND IDSHIFTTYPE = @BS AND SYSDATE BETWEEN VALIDFROM AND VALIDTO) IDCURRENCY FROM DUAL";
			pm.AddLong("BS", 1);
			pm.AddLong("IDSLIM", aIdSublimit);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Attribute controls configured for a collateral type and valid now, with all columns, in
		/// ORDERNUM order.
		/// </summary>
		public static DataTable GetCollateralTypeControl(DBLib aDb, object aIdCollateralType)
		{
			const string SQL = "SELECT * FROM ID_CORPCOLLATTRCONTROL WHERE IDCOLLATERALTYPE = @IDCT AND SYSDATE BETWEEN VALIDFROM AND VALIDTO ORDER BY ORDERNUM";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDCT", aIdCollateralType);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Visibility conditions between the collateral attribute controls of a type: the
		/// controlling control's COLUMNNAME and DATATYPE, both control ids and VALUEVISIBLE. Rows
		/// are filtered on the validity of both the condition and the controlling control.
		/// </summary>
		public static DataTable GetCollateralTypeControlConds(DBLib aDb, object aIdCollateralType)
		{
			const string SQL = "SELECT CN.COLUMNNAME, CN.DATATYPE, C.IDCOLLATTRCONTROL1, C.IDCOLLATTRCONTROL2, C.VALUEVISIBLE FROM ID_COLLATTRIBUTECOND C JOIN ID_CORPCOLLATTRCONTROL CN ON (CN.IDCORPCOLLATTRCONTROL = C.IDCOLLATTRCONTROL1) WHERE CN.IDCOLLATERALTYPE = @IDCT AND SYSDATE BETWEEN C.VALIDFROM AND C.VALIDTO AND SYSDATE BETWEEN CN.VALIDFROM AND CN.VALIDTO";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDCT", aIdCollateralType);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			return dt;
		}

		/// <summary>
		/// Label "CODE (NAME)" for a bank valid now, or string.Empty when there is none. Oracle's
		/// || treats a NULL column as empty text.
		/// </summary>
		public static string GetBankItemCodeCombi(DBLib aDb, object aIdBank)
		{
			string s = "SELECT CODE || ' (' || NAME || ')' CODECOMBI FROM RM_BANK WHERE IDBANK = @ID AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdBank);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, s, pm);
			if (dt.Rows.Count > 0) return dt.Rows[0]["CODECOMBI"].ToString();
			return string.Empty;
		}

		/// <summary>
		/// Translates 'Y' and 'N' to "Yes" and "No" for "ENG", and to "Ano" and "Ne" for "CZ". Any
		/// other flag value or language code, null included, is returned unchanged.
		/// </summary>
		public static string GetYesNoValue(string aYesNo, string aCodeLanguage)
		{
			if (aYesNo == "Y" && aCodeLanguage == "ENG") return "Yes"; 
			else if (aYesNo == "N" && aCodeLanguage == "ENG") return "No";
			else if (aYesNo == "Y" && aCodeLanguage == "CZ") return "Ano";
			else if (aYesNo == "N" && aCodeLanguage == "CZ") return "Ne";
			else return aYesNo;
		}

		/// <summary>
		/// Partner display name followed by the identifier in parentheses, "name (ident)", chosen
		/// by partner type as elsewhere; no address columns are read. An unknown partner and any
		/// exception both give string.Empty.
		/// </summary>
		public static string GetSubjectDisplayWithAddress(DBLib aDb, long aIdPartner)
		{
			try
			{
				ParameterCollection pm = new ParameterCollection(aDb);
				DataTable dtPAdr = new DataTable();
				string SQL = @"SELECT DECODE(IDPARTNERTYPE, 1, NAME, 3, NAME, 4, DECODE(IDPARTNERTYPE2, 1, NAME, 3, NAME, SURNAME || ' ' || FIRSTNAME1), SURNAME || ' ' || FIRSTNAME1) || ' (' || DECODE(IDPARTNERTYPE, 1, IDENTNUMBER, 3, IDENTNUMBER, 4, DECODE(IDPARTNERTYPE2, 1, IDENTNUMBER, 3, IDENTNUMBER, IDENTIFICATIONNUMBER), IDENTIFICATIONNUMBER) || ')' PARTNERNAME FROM RM_PARTNER WHERE IDPARTNER = @IDP";
				pm.AddLong("IDP", aIdPartner);
				aDb.FillDataTable(dtPAdr, SQL, pm);
				if (dtPAdr.Rows.Count == 0) return string.Empty;
				return dtPAdr.Rows[0]["PARTNERNAME"].ToString();
			}
			catch (Exception) { }
			return string.Empty;
		}

		/// <summary>
		/// Builds the export text of one fee from a limit row, chosen by fee name; an unknown aFee
		/// gives string.Empty. The row must contain every column the chosen case reads, or the
		/// DataRow indexer throws.
		/// </summary>
		public static string GetFeeStringForExport(string aFee, DataRow aLimit, bool isLocal)
		{
			string s = string.Empty;

			switch (aFee)
			{
				case "ProcessingFee":
				case "FlatFee":
					// Processing and flat fees share the processing-fee columns. A value accepted
					// by Format2.IsValidNumber gets its currency code appended, so "500" with
					// "EUR" gives "500 EUR". Any other value is only translated: for local output
					// "None" becomes "Není", and otherwise "Není" becomes "No". A non-empty
					// description is added after a line break.
					s = aLimit["PROCESSINGFEE"].ToString();
					if (Format2.IsValidNumber(aLimit["PROCESSINGFEE"])) s = s + " " + aLimit["PROCESSINGFEECURRENCY"].ToString();
					else
					{
						if (isLocal) s = s == "None" ? "Není" : s;
						else s = s == "Není" ? "No" : s;
					}
					if (aLimit["PROCFEEDESCR"].ToString().Length > 0) s = s + "\n" + aLimit["PROCFEEDESCR"].ToString();
					break;
				case "CommittmentFee":
					// The commitment fee gets only the "None"/"Není" translation, with no currency
					// or description. The column is read under the name COMMITEMENTFEE, as
					// spelled.
					s = aLimit["COMMITEMENTFEE"].ToString();
					if (isLocal) s = s == "None" ? "Není" : s;
					else s = s == "Není" ? "No" : s;
					break;
				case "AdministrationFee":
					// The administration fee follows the processing-fee rule, using its own
					// currency column and the ADMINFEEDESCR description.
					s = aLimit["ADMINISTRATIONFEE"].ToString();
					if (Format2.IsValidNumber(aLimit["ADMINISTRATIONFEE"])) s = s + " " + aLimit["ADMINISTRATIONFEECURRENCY"].ToString();
					else
					{
						if (isLocal) s = s == "None" ? "Není" : s;
						else s = s == "Není" ? "No" : s;
					}
					if (aLimit["ADMINFEEDESCR"].ToString().Length > 0) s = s + "\n" + aLimit["ADMINFEEDESCR"].ToString();
					break;
			}
			return s;
		}

		/// <summary>
		/// Turns a comma-separated id list into text joined by ", ", choosing the lookup by list
		/// group. "CURRENCY" and "CURRENCY3" give currency codes, "BANK" gives "CODE (NAME)"
		/// labels, and any other group gives list item names valid now. Ids are not trimmed, and
		/// each id costs one query. A lookup that finds nothing adds no text, though a separator
		/// still goes in front of it once earlier ids have added text.
		/// </summary>
		public static string GetMultiAttributeText(DBLib aDB, string aListGroupCode, string aIdLists, string aCodeLanguage)
		{
			string text = string.Empty;
			string[] ids = aIdLists.Split(',');

			switch (aListGroupCode)
			{
				case "CURRENCY":
				case "CURRENCY3":
					foreach (string id in ids)
					{
						if (text.Length > 0) text += ", ";
						text += GetCurrencyCode(aDB, id);
					}
					break;
				case "BANK":
					foreach (string id in ids)
					{
						if (text.Length > 0) text += ", ";
						text += GetBankItemCodeCombi(aDB, id);
					}
					break;				
				default:
					foreach (string id in ids)
					{
						if (text.Length > 0) text += ", ";
						text += GetListItemName(aDB, aListGroupCode, id, aCodeLanguage);
					}
					break;
			}
			return text;
		}

		/// <summary>
		/// Reads a localized string from the embedded resources. Only "CZ" and "ENG" are supported,
		/// and any other code throws. A name missing from the resources yields string.Empty rather
		/// than null.
		/// </summary>
		public static string GetString(string aName, string aLanguage)
		{
			ResourceManager resManager;
			switch (aLanguage)
			{
				case "CZ":
					resManager = mResourceCz;
					break;
				case "ENG":
					resManager = mResourceEn;
					break;
				default:
					throw new Exception("Language " + aLanguage + " not implemented!");
			}

			string res = resManager.GetString(aName);
			return res != null ? res : string.Empty;
		}

		/// <summary>
		/// Partner display name by the partner-type rule, without the identifier; string.Empty for
		/// an unknown partner. Unlike GetSubjectDisplayWithAddress, it lets exceptions propagate.
		/// </summary>
		public static string GetPartnerName(DBLib aDb, long aIdPartner)
		{
			ParameterCollection pm = new ParameterCollection(aDb);
			DataTable dtPAdr = new DataTable();
			const string SQL = "SELECT DECODE(IDPARTNERTYPE, 1, NAME, 3, NAME, 4, DECODE(IDPARTNERTYPE2, 1, NAME, 3, NAME, SURNAME || ' ' || FIRSTNAME1), SURNAME || ' ' || FIRSTNAME1) PARTNERNAME FROM RM_PARTNER WHERE IDPARTNER = @IDP";
			pm.AddLong("IDP", aIdPartner);
			aDb.FillDataTable(dtPAdr, SQL, pm);
			if (dtPAdr.Rows.Count == 0) return string.Empty;
			return dtPAdr.Rows[0]["PARTNERNAME"].ToString();
		}

		/// <summary>
		/// True when the product of the limit item, read from its ID_CORPLIMITPROPERTY row, is the
		/// old product of a valid substitution of type 1.
		/// </summary>
		public static bool OldConditions(DBLib aDb, long aIdLimit)
		{
			const string SQL = @"SELECT COUNT(1) FROM ID_PRODUCTSUBST  P
										JOIN ID_CORPLIMITPROPERTY CP ON CP.IDPRODUCT = P.IDProductOld
										WHERE CP.IDDOCUMENTITEM = @ID AND @NOW BETWEEN P.VALIDFROM AND P.VALIDTO AND P.IDPRODUCTSUBSTTYPE = 1";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdLimit);
			pm.AddDateTime("NOW", DateTime.Now);
			return aDb.GetLongResult(SQL, pm) > 0;
		}

		/// <summary>
		/// True when the product has a category of the given category type code that is valid at
		/// the application clock.
		/// </summary>
		public static bool IsProductInCategory(DBLib aDb, long aIdProduct, string aCategoryCode)
		{
			const string SQL = @"SELECT COUNT(1) FROM ID_PRODUCTCATEGORY C 
							JOIN ID_PRODUCTCATEGORYTYPE T ON T.IDPRODUCTCATEGORYTYPE = C.IDPRODUCTCATEGORYTYPE
							WHERE C.IDPRODUCT = @ID AND T.CODE = @CAT AND @NOW BETWEEN C.VALIDFROM AND C.VALIDTO";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdProduct);
			pm.AddString("CAT", aCategoryCode);
			pm.AddDateTime("NOW", DateTime.Now);
			return aDb.GetLongResult(SQL, pm) > 0;
		}

		/// <summary>
		/// Returns the procedure's approval date, or null in two cases that end in the catch below:
		/// no row exists, so Rows[0] throws, or DATEAPPROVAL is NULL, which Convert.ToDateTime
		/// rejects as DBNull. Query errors are not caught, because FillDataTable runs outside the
		/// try.
		/// </summary>
		public static DateTime? GetApprovalDate(DBLib aDb, long aIdApprovalProcedure)
		{
			const string SQL = @"SELECT DATEAPPROVAL FROM RM_APPROVALPROCEDURE WHERE IDAPPROVALPROCEDURE = @ID";

			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("ID", aIdApprovalProcedure);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);
			try
			{
				return Convert.ToDateTime(dt.Rows[0]["DATEAPPROVAL"]);
			}
			catch (Exception) { }
			return null;
		}

		/// <summary>
		/// Resource managers for the Czech and English string tables embedded in this assembly.
		/// They are created once, before the class is first used, and shared by every GetString
		/// call.
		/// </summary>
		static ResourceManager mResourceCz = new ResourceManager("EldeRio.Res.App_cz", Assembly.GetExecutingAssembly());
		static ResourceManager mResourceEn = new ResourceManager("EldeRio.Res.App_en", Assembly.GetExecutingAssembly());
	}
}
