/*
 * Builds text pieces for a credit-limit export. It lists each partner's covenant details,
 * resolving codes through list lookups. It also numbers a copy of the partner table in input order
 * and sorts that copy's default view by identifier. Finally it formats booking and face value
 * strings in comma-separated and period-separated forms. The methods are independent static
 * helpers, and each R variant calls its comma-based counterpart and then replaces the commas.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using cz.belletix.db;


using cz.belletix.OpenXML;
using cz.belletix.OpenXML.LibXLSX;




namespace EldeRio
{
  public partial class CreditLimitPurposeFormatter
  {
    //===============================================================================
    private static string GetLimitCovenantsNew(DBLib aDb, DataTable aCovenants, DataTable aLimitPartners, string aCodeLanguage) {
      StringBuilder lSb = new StringBuilder();

      DataRow[] lCovRows;
      // Partners are visited in aLimitPartners row order. A partner with no matching covenants
      // adds nothing, so no partners or no matches gives an empty string.
      foreach (DataRow lPartRow in aLimitPartners.Rows) {
        lCovRows = aCovenants.Select("IDPARTNER = " + lPartRow["IDPARTNER"].ToString());
        if (lCovRows.Length == 0) continue;

        // The partner name opens only the line of its first covenant. Each later covenant starts
        // its own line after the \n appended at the end of the previous one.
        lSb.Append(lPartRow["PARTNERNAME"].ToString() + " ");
        foreach (DataRow lCovRow in lCovRows) {
          lSb.Append(lCovRow["NAME"].ToString() + " ");

          // Only SAVED equal to Y gets details. Any other value, including null, takes the else
          // branch with a fixed note.
          if (lCovRow["SAVED"].ToString() == "Y") {
            lSb.Append(DataCore.GetListItemNote(aDb, "C_TC_COVOPERATOR", Convert.ToInt64(lCovRow["IDOPERATOR"])) + " ");
            lSb.Append(lCovRow["VALUE"].ToString() + " ");

            // The unit code picks the suffix: C_TC_CU1 and C_TC_CU4 append the unit's note, and
            // C_TC_CU3 appends the currency code only when IDCURRENCY is set. Any other code
            // appends nothing.
            if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(lCovRow["IDUNIT"])) == "C_TC_CU1" || DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(lCovRow["IDUNIT"])) == "C_TC_CU4")
              lSb.Append(DataCore.GetListItemNote(aDb, "C_TC_COVUNIT", Convert.ToInt64(lCovRow["IDUNIT"])) + " ");

            else if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(lCovRow["IDUNIT"])) == "C_TC_CU3" && lCovRow["IDCURRENCY"] != DBNull.Value)
              lSb.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(lCovRow["IDCURRENCY"])) + " ");

            lSb.Append(DataCore.GetListItemName(aDb, "C_TC_COVFREQ", Convert.ToInt64(lCovRow["IDCHECKFREQ"]), aCodeLanguage) + " ");

            // After the frequency name, C_TC_CF5 adds the formatted CHECKDATE, and C_TC_CF6 adds
            // CHECKFREQDESCR when it is not null.
            if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(lCovRow["IDCHECKFREQ"])) == "C_TC_CF5")
              lSb.Append(Format2.DateToStringShortSafe(aDb, lCovRow["CHECKDATE"]) + " ");

            else if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(lCovRow["IDCHECKFREQ"])) == "C_TC_CF6" && lCovRow["CHECKFREQDESCR"] != DBNull.Value)
              lSb.Append(lCovRow["CHECKFREQDESCR"].ToString() + " ");

          }
          else {
            // Only the code CZ selects the Czech note. Every other language code gets the English
            // one.
            switch (aCodeLanguage) {
              case "CZ":
                lSb.Append("- detail ukazatele nebyl uživatelem vyplněn");
                break;
              default:
                lSb.Append("- covenant detail wasn't saved by user");
                break;
            }
          }
          lSb.Append("\n");
        }
      }
      return lSb.ToString();
    }
    //===============================================================================
    private static DataTable AssignedPartners(DataTable aPartners) {
      // Clone copies the schema only, so the rows are imported one by one. The caller's table
      // never receives the NUM column added below.
      DataTable lPartTable = aPartners.Clone();
      Hashtable lHt;
      string lNum;
      foreach (DataRow lPartRow in aPartners.Rows)
        lPartTable.ImportRow(lPartRow);

      lHt = new Hashtable();
      lPartTable.Columns.Add("NUM");
      // Numbers follow row order, so the third row gets #3. The Hashtable is keyed by IDPARTNER,
      // so a repeated partner id makes Add throw.
      foreach (DataRow lPartRow in lPartTable.Rows) {
        lNum = "#" + Convert.ToString(lHt.Count + 1);
        lHt.Add(lPartRow["IDPARTNER"].ToString(), lNum);
        lPartRow["NUM"] = lNum;
      }
      // Only the default view is sorted. Rows keep their input order, so NUM reflects the original
      // order, not the PARTNERIDENT order.
      lPartTable.DefaultView.Sort = "PARTNERIDENT";
      return lPartTable;
    }

    public static string LimitNewForExportTaC(DBLib db, DataRow limit) {
      // Produces the formatted booking value, a comma, then the currency code from LIMITCURRENCY.
      return string.Format("{0},{1}", Format2.NumberToString(db, limit["BOOKING_NEW"]), limit["LIMITCURRENCY"]);
    }

    public static string LimitNewForExportTaCR(DBLib db, DataRow limit) {
      // Every comma is replaced, including any the number formatting produced, not just the one
      // before the currency.
      return LimitNewForExportTaC(db, limit).Replace(',', '.');
    }

    public static string LimitNewForExportTaCBookingFace(DBLib db, DataRow limit) {
      // Booking and face value share the currency placeholder {1}.
      return string.Format("Booking value {0},{1} (Face value {2},{1})", Format2.NumberToString(db, limit["BOOKING_NEW"]), limit["LIMITCURRENCY"], Format2.NumberToString(db, limit["FACE_NEW"]));
    }
    public static string LimitNewForExportTaCBookingFaceR(DBLib db, DataRow limit) {
      return LimitNewForExportTaCBookingFace(db, limit).Replace(',', '.');
    }

    /// <summary>
    /// Six bookmark names: five sections followed by the annex.
    /// </summary>
    private static string[] sBookmarks = new string[] { "SECT1", "SECT2", "SECT3", "SECT4", "SECT5", "ANNEX" };
  }
}
