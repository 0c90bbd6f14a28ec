/*
 * Builds the plain-text collateral and covenant sections of a credit-limit document, inserting
 * inline markers such as [TACi], [TACb] and [N] into the text. The two collateral methods walk the
 * collateral rows. They can restrict and prefix each row by its sublimit relations for the
 * document item, print the type name, and then print each attribute that IsCollAttrVisible allows,
 * formatted by its data type. The covenant methods group covenants by partner in the order of the
 * limit-partner table; the shift variant also marks changed covenants with their original values
 * and lists deleted ones. Every method is static, shares no state, and reads lookups through aDb
 * via DataCore and Format2.
 */
using cz.belletix.db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Collections;
using RB.Isor.Common.Pdf;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {
        /// <summary>
        /// Returns one block per printed collateral: an optional sublimit prefix, the type name,
        /// "\nß", then the visible attributes joined by ", ", and a closing newline. Here
        /// aSublimits acts only as a switch. When it is non-null, the names come from the SUBLIMIT
        /// column of the relation rows, not from aSublimits itself.
        /// </summary>
        private static string GetLimitCollaterals(DBLib aDb, DataTable aSublimits, DataTable aCollaterals, string aCodeLanguage, long aIdDocumentItem)
        {
            StringBuilder vReturn = new StringBuilder();
            // t holds the sublimit relations of the current collateral. vControls and vConditions
            // are reloaded for every collateral from its IDCOLLATERALTYPE, so each row costs two
            // more lookups.
            DataTable vControls, vConditions, t;
            // vFirst keeps the ", " separator from appearing before the first printed attribute of
            // each collateral.
            bool vFirst;

            foreach (DataRow r in aCollaterals.Rows)
            {
                // SUBLIMIT
                if (aSublimits != null)
                {
                    // Relations are looked up for this collateral within the document item
                    // aIdDocumentItem. Convert.ToInt64 throws if IDCORPLIMITCOLLATERAL is DBNull.
                    t = DataCore.GetCollateralSublimitRels(aDb, Convert.ToInt64(r["IDCORPLIMITCOLLATERAL"]), aIdDocumentItem);
                    // A collateral with no relation to any sublimit is skipped entirely, with no
                    // text and no newline. This filter applies only while aSublimits is non-null;
                    // with a null table every collateral is printed.
                    if (t.Rows.Count == 0)
                    {
                        continue;
                    }
                    foreach (DataRow i in t.Rows)
                    {
                        // Example: relations whose SUBLIMIT values are "A" and "B" append "A, B,
                        // ". The trimming below removes the last ", " and " - " follows, giving
                        // "A, B - " before the type name.
                        vReturn.Append(i["SUBLIMIT"].ToString() + ", ");
                    }
                    // At least one relation row was appended, so the builder ends with ", " here,
                    // and the two removed characters are that separator.
                    if (vReturn.Length > 1) vReturn.Remove(vReturn.Length - 2, 2);
                    vReturn.Append(" - ");
                }

                // TYPENAME
                vReturn.Append(aCodeLanguage == "CZ" ? r["TYPENAMECZ"].ToString() : r["TYPENAMEENG"].ToString());
                // Only "CZ" selects TYPENAMECZ on the previous line; any other language code gets
                // TYPENAMEENG. The "\nß" sequence then separates the type name from the attribute
                // list.
                vReturn.Append("\nß");

                // CONTROLS
                vControls = DataCore.GetCollateralTypeControl(aDb, r["IDCOLLATERALTYPE"]);
                // The control rows define the attributes of this collateral type. The condition
                // rows feed IsCollAttrVisible, which decides per attribute whether it is printed.
                vConditions = DataCore.GetCollateralTypeControlConds(aDb, r["IDCOLLATERALTYPE"]);

                vFirst = true;

                // Each control row describes one attribute. COLUMNNAME names the column of the
                // collateral row that holds the value, DATATYPE selects the formatting, and the
                // column "NAME" + aCodeLanguage holds the label. A language code without a
                // matching NAME column makes the row indexer throw.
                foreach (DataRow rc in vControls.Rows)
                {
                    if (IsCollAttrVisible(r, rc, vControls, vConditions))
                    {
                        // The separator is appended before the switch runs. A DATATYPE that no
                        // case lists therefore still adds ", " but no label or value.
                        if (!vFirst) vReturn.Append(", ");
                        vFirst = false;

                        // Each case writes " [TACi]label[N]: value". The cases differ only in how
                        // the raw column value becomes text.
                        switch (rc["DATATYPE"].ToString())
                        {
                            case "IDBANK":
                                // The raw column object goes to the bank lookup, which returns the
                                // text printed after the label.
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetBankItemCodeCombi(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            // The currency lookup receives the raw column object and supplies the
                            // printed currency code.
                            case "IDCURRENCY":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCurrencyCode(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            // The country is passed as the column's text rather than as an id.
                            case "COUNTRY":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCountryName(aDb, r[rc["COLUMNNAME"].ToString()].ToString()));
                                break;
                            case "IDLIST":
                                // The value is converted to Int64 for the list lookup only when
                                // Format2.IsValidInteger accepts its text. Otherwise only the
                                // label and ": " are printed, so Convert.ToInt64 is not reached
                                // with text that was rejected. LISTCODE on the control row names
                                // the list to search.
                                if (Format2.IsValidInteger(r[rc["COLUMNNAME"].ToString()].ToString()))
                                    vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetListItemName(aDb, rc["LISTCODE"].ToString(), Convert.ToInt64(r[rc["COLUMNNAME"].ToString()]), aCodeLanguage));
                                else
                                    vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: ");
                                break;
                            case "LONGSTRING":
                            // LONGSTRING and STRING print the column text unchanged; a DBNull
                            // value prints as an empty string.
                            case "STRING":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + r[rc["COLUMNNAME"].ToString()].ToString());
                                break;
                            case "YESNO":
                                // The stored text and the language code go to GetYesNoValue, which
                                // supplies the printed wording.
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetYesNoValue(r[rc["COLUMNNAME"].ToString()].ToString(), aCodeLanguage));
                                break;
                            case "DATE":
                                // Date and number formatting are delegated to Format2, which also
                                // receives aDb.
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.DateToStringShortSafe(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            case "NUMBER":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.NumberToStringR(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            case "SUBJECT":
                                string subjName = string.Empty;
                                // Any exception from the Int64 conversion, for example on a DBNull
                                // or non-numeric value, or from the subject lookup is swallowed.
                                // subjName then stays empty and the label still prints with no
                                // value.
                                try
                                {
                                    subjName = DataCore.GetSubjectDisplayWithAddress(aDb, Convert.ToInt64(r[rc["COLUMNNAME"].ToString()]));
                                }
                                catch (Exception) { }
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + subjName);
                                break;
                        }
                    }
                }

                // Each printed collateral ends with one newline; a collateral skipped for lack of
                // relations adds none.
                vReturn.Append("\n");
            }

            return vReturn.ToString();
        }

        /// <summary>
        /// Walks the collaterals like GetLimitCollaterals, with four differences. Sublimit names
        /// are PRINTNAME values from aSublimits matched by IDCORPSUBLIMIT. An optional KZTYPENAME
        /// follows the type name. Attributes named ReSpec, Count or NemType and attributes with
        /// empty values are left out. Each printed attribute starts a new line after "\nß".
        /// </summary>
        private static string GetLimitCollateralsNew(DBLib aDb, DataTable aSublimits, DataTable aCollaterals, string aCodeLanguage, long aIdDocumentItem)
        {
            StringBuilder vReturn = new StringBuilder();
            DataTable vControls, vConditions, t;
            bool vFirst;


            foreach (DataRow r in aCollaterals.Rows)
            {
                // SUBLIMIT
                if (aSublimits != null)
                {
                    // Relations are read per collateral and document item, as in
                    // GetLimitCollaterals, and Convert.ToInt64 throws on a DBNull id.
                    t = DataCore.GetCollateralSublimitRels(aDb, Convert.ToInt64(r["IDCORPLIMITCOLLATERAL"]), aIdDocumentItem);
                    // As before, when aSublimits is non-null a collateral without relations
                    // produces no output at all.
                    if (t.Rows.Count == 0)
                    {
                        continue;
                    }
                    foreach (DataRow i in t.Rows)
                    {
                        // The filter expression is built from the relation's IDCORPSUBLIMIT and
                        // the code takes element [0]. Each related sublimit must therefore be
                        // present in aSublimits; with no match the array indexer throws
                        // IndexOutOfRangeException.
                        vReturn.Append(aSublimits.Select("IDCORPSUBLIMIT = " + i["IDCORPSUBLIMIT"].ToString())[0]["PRINTNAME"].ToString() + ", ");
                    }
                    // At least one name plus ", " was appended, so this trims exactly that
                    // trailing separator before " - ".
                    if (vReturn.Length > 1) vReturn.Remove(vReturn.Length - 2, 2);
                    vReturn.Append(" - ");
                }

                // TYPENAME
                vReturn.Append(aCodeLanguage == "CZ" ? r["TYPENAMECZ"].ToString() : r["TYPENAMEENG"].ToString());
                // KZTYPENAME
                if (!string.IsNullOrEmpty(r["KZTYPENAME"].ToString())) vReturn.Append("\nß" + r["KZTYPENAME"].ToString());

                // CONTROLS
                vControls = DataCore.GetCollateralTypeControl(aDb, r["IDCOLLATERALTYPE"]);
                // Unlike GetLimitCollaterals, "\nß" follows the type name only when KZTYPENAME is
                // non-empty, and then carries that text. Each printed attribute below adds its own
                // "\nß" line start.
                vConditions = DataCore.GetCollateralTypeControlConds(aDb, r["IDCOLLATERALTYPE"]);

                // vFirst is reset so that the first printed attribute of every collateral gets no
                // leading comma.
                vFirst = true;

                foreach (DataRow rc in vControls.Rows)
                {
                    if (IsCollAttrVisible(r, rc, vControls, vConditions))
                    {
                        // Attributes named ReSpec, Count and NemType are never printed, even when
                        // visible. The test uses ATTRIBUTENAME, not COLUMNNAME.
                        if (rc["ATTRIBUTENAME"].ToString() == "ReSpec" || rc["ATTRIBUTENAME"].ToString() == "Count" || rc["ATTRIBUTENAME"].ToString() == "NemType")
                        {
                            continue;
                        }
                        // Attributes whose value text is empty are skipped, and a DBNull value
                        // also converts to an empty string. The test runs before the separator, so
                        // skipped attributes leave no stray ", ".
                        if (string.IsNullOrEmpty(r[rc["COLUMNNAME"].ToString()].ToString()))
                        {
                            continue;
                        }
                        // Example: two printed attributes after a type name T give "T\nß
                        // [TACi]L1[N]: v1, \nß [TACi]L2[N]: v2\n". The comma ends the previous
                        // line, and each attribute begins a new line with "ß".
                        if (!vFirst) vReturn.Append(", ");
                        vReturn.Append("\nß");
                        vFirst = false;

                        // The cases match GetLimitCollaterals. A DATATYPE not listed still leaves
                        // the "\nß" line start it was given, with nothing after it.
                        switch (rc["DATATYPE"].ToString())
                        {
                            case "IDBANK":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetBankItemCodeCombi(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            case "IDCURRENCY":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCurrencyCode(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            case "COUNTRY":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCountryName(aDb, r[rc["COLUMNNAME"].ToString()].ToString()));
                                break;
                            case "IDLIST":
                                // Empty values were filtered out above, so the label-only branch
                                // here is reached only for non-empty text that IsValidInteger
                                // rejects.
                                if (Format2.IsValidInteger(r[rc["COLUMNNAME"].ToString()].ToString()))
                                    vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetListItemName(aDb, rc["LISTCODE"].ToString(), Convert.ToInt64(r[rc["COLUMNNAME"].ToString()]), aCodeLanguage));
                                else
                                    vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: ");
                                break;
                            case "LONGSTRING":
                            case "STRING":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + r[rc["COLUMNNAME"].ToString()].ToString());
                                break;
                            case "YESNO":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetYesNoValue(r[rc["COLUMNNAME"].ToString()].ToString(), aCodeLanguage));
                                break;
                            case "DATE":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.DateToStringShortSafe(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            case "NUMBER":
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.NumberToStringR(aDb, r[rc["COLUMNNAME"].ToString()]));
                                break;
                            case "SUBJECT":
                                // Conversion or lookup failures are swallowed, leaving subjName
                                // empty while the label is still printed.
                                string subjName = string.Empty;
                                try
                                {
                                    subjName = DataCore.GetSubjectDisplayWithAddress(aDb, Convert.ToInt64(r[rc["COLUMNNAME"].ToString()]));
                                }
                                catch (Exception) { }
                                vReturn.Append(" [TACi]" + rc["NAME" + aCodeLanguage].ToString() + "[N]: " + subjName);
                                break;
                        }
                    }
                }

                // One newline closes each printed collateral block.
                vReturn.Append("\n");
            }

            return vReturn.ToString();
        }

        /// <summary>
        /// An attribute is visible when every controlling attribute named in its conditions has at
        /// least one condition that the collateral satisfies. Conditions on the same controlling
        /// attribute act as alternatives, and different controlling attributes must all be
        /// satisfied. An attribute with no conditions is always visible.
        /// </summary>
        private static bool IsCollAttrVisible(DataRow aCollateral, DataRow aAttribute, DataTable aControls, DataTable aConditions)
        {
            // The conditions governing this attribute are those whose IDCOLLATTRCONTROL2 equals
            // its IDCORPCOLLATTRCONTROL. IDCOLLATTRCONTROL1 identifies the controlling attribute,
            // and the condition's COLUMNNAME and DATATYPE describe the collateral column to test.
            DataRow[] vConds = aConditions.Select("IDCOLLATTRCONTROL2 = " + aAttribute["IDCORPCOLLATTRCONTROL"].ToString());
            if (vConds.Length == 0) return true;
            else
            {
                // vCorrectControls holds controlling attributes with a matching condition.
                // vNotCorrectControls holds those with no match seen so far. Both store the ids as
                // strings, so Contains and Remove compare by string value.
                ArrayList vCorrectControls = new ArrayList();
                ArrayList vNotCorrectControls = new ArrayList();

                foreach (DataRow r in vConds)
                {
                    // Once a controlling attribute has matched, its remaining conditions are
                    // ignored, so a later mismatch cannot undo the match.
                    if (vCorrectControls.Contains(r["IDCOLLATTRCONTROL1"].ToString()))
                        continue;

                    if (r["DATATYPE"].ToString() == "YESNO")
                    {
                        // For YESNO conditions, VALUEVISIBLE "1" requires the column to hold "Y",
                        // and any other VALUEVISIBLE requires "N". String.Equals compares exactly
                        // and with case, so "y" would not match.
                        string vFlag = r["VALUEVISIBLE"].ToString() == "1" ? "Y" : "N";

                        if (aCollateral[r["COLUMNNAME"].ToString()].ToString().Equals(vFlag))
                        {
                            // A match moves the controlling attribute out of the failed set,
                            // cancelling a miss recorded by an earlier alternative for it.
                            vCorrectControls.Add(r["IDCOLLATTRCONTROL1"].ToString());
                            if (vNotCorrectControls.Contains(r["IDCOLLATTRCONTROL1"].ToString()))
                                vNotCorrectControls.Remove(r["IDCOLLATTRCONTROL1"].ToString());
                        }
                        else
                        {
                            // A miss is recorded at most once per controlling attribute, so a
                            // single later match is enough to clear it.
                            if (!vNotCorrectControls.Contains(r["IDCOLLATTRCONTROL1"].ToString()))
                                vNotCorrectControls.Add(r["IDCOLLATTRCONTROL1"].ToString());
                        }
                    }
                    else
                    {
                        // Other data types compare the column text with VALUEVISIBLE exactly. A
                        // value whose text differs only in format, such as "1.0" against "1", does
                        // not match.
                        if (aCollateral[r["COLUMNNAME"].ToString()].ToString().Equals(r["VALUEVISIBLE"].ToString()))
                        {
                            vCorrectControls.Add(r["IDCOLLATTRCONTROL1"].ToString());
                            if (vNotCorrectControls.Contains(r["IDCOLLATTRCONTROL1"].ToString()))
                                vNotCorrectControls.Remove(r["IDCOLLATTRCONTROL1"].ToString());
                        }
                        else
                        {
                            if (!vNotCorrectControls.Contains(r["IDCOLLATTRCONTROL1"].ToString()))
                                vNotCorrectControls.Add(r["IDCOLLATTRCONTROL1"].ToString());
                        }
                    }
                }

                // Example: conditions control 5 = "2", control 5 = "3" and control 7 YESNO with
                // VALUEVISIBLE "1", on a collateral holding "3" and "N". The first row fails 5,
                // the second clears it, and the third fails 7, so the method returns false; with
                // "Y" in that column it would return true.
                if (vNotCorrectControls.Count == 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns one line per covenant, grouped under partners in the order of aLimitPartners.
        /// Current covenants come from aCovenants, and deleted ones from aShiftCovenants rows with
        /// IDSHIFTRELTYPE 12. A saved covenant with rows in aShiftCovenantsDetails, keyed by ID0 =
        /// IDCORPLIMITPARTNERCOVENANT, prints its current values inside [TACb]...[N], followed by
        /// "(originally ...)" built from the stored former values.
        /// </summary>
        private static string GetShiftLimitCovenants(DBLib aDb, DataTable aCovenants, DataTable aLimitPartners, DataTable aShiftCovenants, DataTable aShiftCovenantsDetails, string aCodeLanguage)
        {
            StringBuilder vReturn = new StringBuilder();
            // vC holds the partner's current covenants; vC1 holds its shift rows with relation
            // type 12, which are printed as deleted.
            DataRow[] vC;
            DataRow[] vC1;

            foreach (DataRow r in aLimitPartners.Rows)
            {
                // IDPARTNER is inserted into the filter unquoted, so it must be non-empty numeric
                // text for DataTable.Select to parse the expression.
                vC = aCovenants.Select("IDPARTNER = " + r["IDPARTNER"].ToString());
                vC1 = aShiftCovenants.Select("IDPARTNER = " + r["IDPARTNER"].ToString() + " AND IDSHIFTRELTYPE = 12");
                // A partner is printed only when it has current or deleted covenants. Its name
                // appears once, followed by a space, on the same line as its first covenant.
                if (vC.Length != 0 || vC1.Length != 0)
                {
                    vReturn.Append(r["PARTNERNAME"].ToString() + " ");
                    foreach (DataRow c in vC)
                    {
                        // The relation type 11 check looks at the partner, not at this covenant.
                        // It therefore gives the same result for every covenant of the partner and
                        // wraps each name in [TACb]...[N] whenever any such row exists.
                        if (aShiftCovenants.Select("IDPARTNER = " + r["IDPARTNER"].ToString() + " AND IDSHIFTRELTYPE = 11").Length != 0)
                            vReturn.Append("[TACb]" + c["NAME"].ToString() + "[N] ");
                        else
                            vReturn.Append(c["NAME"].ToString() + " ");
                        
                        // Only SAVED "Y" prints details. For saved covenants, IDOPERATOR, IDUNIT
                        // and IDCHECKFREQ pass through Convert.ToInt64, which throws on DBNull;
                        // only IDCURRENCY and CHECKFREQDESCR are checked for DBNull.
                        if (c["SAVED"].ToString() == "Y")
                        {
                            // kontrola změny...
                            if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString()).Length != 0)
                            {
                                // Any detail row for this covenant marks it as changed. The
                                // current operator, value, unit, frequency and description follow
                                // "[TACb]", and "[N]" closes them before the originals.
                                vReturn.Append("[TACb]" + DataCore.GetListItemNote(aDb, "C_TC_COVOPERATOR", Convert.ToInt64(c["IDOPERATOR"])) + " ");
                                vReturn.Append(c["VALUE"].ToString() + " ");

                                // Unit codes C_TC_CU1 and C_TC_CU4 print the unit's note. C_TC_CU3
                                // prints the currency code when IDCURRENCY is set, and any other
                                // unit code prints nothing.
                                if ((DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU1")
                                    || (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU4"))
                                {
                                    vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) + " ");
                                }
                                else if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU3")
                                {
                                    if (c["IDCURRENCY"] != DBNull.Value)
                                        vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(c["IDCURRENCY"])) + " ");
                                }

                                // The frequency name is always printed. Code C_TC_CF5 adds the
                                // check date, and C_TC_CF6 adds the free-text frequency
                                // description when present.
                                vReturn.Append(DataCore.GetListItemName(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"]), aCodeLanguage) + " ");
                                if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF5")
                                    vReturn.Append(Format2.DateToStringShortSafe(aDb, c["CHECKDATE"]) + " ");
                                else if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF6")
                                {
                                    if (c["CHECKFREQDESCR"] != DBNull.Value) vReturn.Append(c["CHECKFREQDESCR"].ToString() + " ");
                                }
                                // For covenant type C_TC_COV8 the DESCRIPTION text is appended
                                // with no trailing space.
                                if (c["TYPECODE"].ToString() == "C_TC_COV8") vReturn.Append(c["DESCRIPTION"].ToString());
                                
                                // The parenthesis rebuilds only the operator, unit or currency,
                                // and frequency with its date or description. The former VALUE and
                                // DESCRIPTION are not printed there.
                                vReturn.Append("[N] (originally ");

                                // Each detail row names a changed column in COLUMNNAME and keeps
                                // the former value in ORIGINALNVALUE for ids, ORIGINALDVALUE for
                                // dates or ORIGINALSVALUE for text. A column without a detail row
                                // falls back to the current covenant value.
                                if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDOPERATOR'").Length != 0)
                                {
                                    vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVOPERATOR", Convert.ToInt64(aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDOPERATOR'")[0]["ORIGINALNVALUE"])) + " ");
                                }
                                else
                                {
                                    vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVOPERATOR", Convert.ToInt64(c["IDOPERATOR"])) + " ");
                                }
                                if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDUNIT'").Length != 0)
                                {
                                    // vUnit is the former unit. Its list code decides between the
                                    // unit note and a currency, exactly as for the current unit.
                                    long vUnit = Convert.ToInt64(aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDUNIT'")[0]["ORIGINALNVALUE"]);

                                    if ((DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", vUnit) == "C_TC_CU1") || (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", vUnit) == "C_TC_CU4"))
                                    {
                                        vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVUNIT", vUnit) + " ");
                                    }
                                    else if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", vUnit) == "C_TC_CU3")
                                    {
                                        // With a former unit of code C_TC_CU3, the currency comes
                                        // from an IDCURRENCY detail row when one exists, and
                                        // otherwise from the current IDCURRENCY.
                                        if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDCURRENCY'").Length != 0)
                                        {
                                            vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDCURRENCY'")[0]["ORIGINALNVALUE"])) + " ");
                                        }
                                        else
                                        {
                                            if (c["IDCURRENCY"] != DBNull.Value)
                                                vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(c["IDCURRENCY"])) + " ");
                                        }
                                    }
                                }
                                else
                                {
                                    // When the unit is unchanged, the current unit code decides. A
                                    // changed currency still shows its former value, so an
                                    // unchanged C_TC_CU3 unit with a changed currency prints the
                                    // original currency code.
                                    if ((DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU1") || (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU4"))
                                    {
                                        vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) + " ");
                                    }
                                    else if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU3")
                                    {
                                        if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDCURRENCY'").Length != 0)
                                        {
                                            vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDCURRENCY'")[0]["ORIGINALNVALUE"])) + " ");
                                        }
                                        else
                                        {
                                            if (c["IDCURRENCY"] != DBNull.Value)
                                                vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(c["IDCURRENCY"])) + " ");
                                        }
                                    }
                                }

                                // A changed frequency prints the former frequency name. Its code
                                // then decides whether a date or a description follows.
                                if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDCHECKFREQ'").Length != 0)
                                {
                                    // vFrequency is the former frequency id. A C_TC_CF5 code takes
                                    // CHECKDATE, and a C_TC_CF6 code takes CHECKFREQDESCR, each
                                    // from its own detail row if changed, otherwise from the
                                    // current covenant.
                                    long vFrequency = Convert.ToInt64(aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'IDCHECKFREQ'")[0]["ORIGINALNVALUE"]);

                                    vReturn.Append(DataCore.GetListItemName(aDb, "C_TC_COVFREQ", vFrequency, aCodeLanguage) + " ");
                                    if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", vFrequency) == "C_TC_CF5")
                                    {
                                        if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKDATE'").Length != 0)
                                        {
                                            vReturn.Append(Format2.DateToStringShortSafe(aDb, aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKDATE'")[0]["ORIGINALDVALUE"]) + " ");
                                        }
                                        else
                                        {
                                            vReturn.Append(Format2.DateToStringShortSafe(aDb, c["CHECKDATE"]) + " ");
                                        }
                                    }
                                    else if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", vFrequency) == "C_TC_CF6")
                                    {
                                        if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKFREQDESCR'").Length != 0)
                                        {
                                            vReturn.Append(aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKFREQDESCR'")[0]["ORIGINALSVALUE"].ToString() + " ");
                                        }
                                        else
                                        {
                                            if (c["CHECKFREQDESCR"] != DBNull.Value) vReturn.Append(c["CHECKFREQDESCR"].ToString() + " ");
                                        }
                                    }
                                }
                                else
                                {
                                    // When the frequency is unchanged, its current name and code
                                    // are used, but CHECKDATE or CHECKFREQDESCR can still show
                                    // their original values from detail rows.
                                    vReturn.Append(DataCore.GetListItemName(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"]), aCodeLanguage) + " ");
                                    if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF5")
                                    {
                                        if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKDATE'").Length != 0)
                                        {
                                            vReturn.Append(Format2.DateToStringShortSafe(aDb, aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKDATE'")[0]["ORIGINALDVALUE"]) + " ");
                                        }
                                        else
                                        {
                                            vReturn.Append(Format2.DateToStringShortSafe(aDb, c["CHECKDATE"]) + " ");
                                        }
                                    }
                                    else if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF6")
                                    {
                                        if (aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKFREQDESCR'").Length != 0)
                                        {
                                            vReturn.Append(aShiftCovenantsDetails.Select("ID0 = " + c["IDCORPLIMITPARTNERCOVENANT"].ToString() + " AND COLUMNNAME = 'CHECKFREQDESCR'")[0]["ORIGINALSVALUE"].ToString() + " ");
                                        }
                                        else
                                        {
                                            if (c["CHECKFREQDESCR"] != DBNull.Value) vReturn.Append(c["CHECKFREQDESCR"].ToString() + " ");
                                        }
                                    }
                                }

                                // This closes the "(originally" part; the newline for the covenant
                                // is appended after the SAVED branches.
                                vReturn.Append(")");
                            }
                            else
                            {
                                // zápis výsledku

                                vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVOPERATOR", Convert.ToInt64(c["IDOPERATOR"])) + " ");
                                // A saved covenant without detail rows prints its current values
                                // without markers, in the same form as GetLimitCovenants.
                                vReturn.Append(c["VALUE"].ToString() + " ");
                                if ((DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU1")
                                    || (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU4"))
                                {
                                    vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) + " ");
                                }
                                else if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU3")
                                {
                                    if (c["IDCURRENCY"] != DBNull.Value)
                                        vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(c["IDCURRENCY"])) + " ");
                                }
                                vReturn.Append(DataCore.GetListItemName(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"]), aCodeLanguage) + " ");
                                if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF5")
                                    vReturn.Append(Format2.DateToStringShortSafe(aDb, c["CHECKDATE"]) + " ");
                                else if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF6")
                                {
                                    if (c["CHECKFREQDESCR"] != DBNull.Value) vReturn.Append(c["CHECKFREQDESCR"].ToString() + " ");
                                }
                                if (c["TYPECODE"].ToString() == "C_TC_COV8") vReturn.Append(c["DESCRIPTION"].ToString());
                            }
                        }
                        else
                        {
                            // For an unsaved covenant, "CZ" selects the Czech notice and any other
                            // code the English one.
                            vReturn.Append(aCodeLanguage == "CZ" ? "- detail ukazatele nebyl uživatelem vyplněn" : "- covenant detail wasn't saved by user");
                        }
                        // Each current covenant ends its line, so later covenants of the partner
                        // start on new lines without the partner name.
                        vReturn.Append("\n");
                    }
                    // Deleted covenants follow the partner's current ones. Example: name N,
                    // operator note O, value V, unit note U and frequency name F give
                    // "[TACb]Deleted[N] (N O V U F ) \n".
                    foreach (DataRow c in vC1)
                    {
                        vReturn.Append("[TACb]Deleted[N] (" + c["NAME"].ToString() + " ");
                        
                        // The saved details of a deleted row are taken from its own columns;
                        // aShiftCovenantsDetails is not consulted here.
                        if (c["SAVED"].ToString() == "Y")
                        {
                            vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVOPERATOR", Convert.ToInt64(c["IDOPERATOR"])) + " ");
                            vReturn.Append(c["VALUE"].ToString() + " ");

                            // The unit rules match the current covenants: C_TC_CU1 or C_TC_CU4
                            // print the note, and C_TC_CU3 prints the currency only when
                            // IDCURRENCY is not DBNull.
                            if ((DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU1")
                                || (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU4"))
                            {
                                vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) + " ");
                            }
                            else if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU3")
                            {
                                if (c["IDCURRENCY"] != DBNull.Value)
                                    vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(c["IDCURRENCY"])) + " ");
                            }

                            // The frequency name is always printed, followed by the check date for
                            // C_TC_CF5 or the description for C_TC_CF6.
                            vReturn.Append(DataCore.GetListItemName(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"]), aCodeLanguage) + " ");
                            if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF5")
                                vReturn.Append(Format2.DateToStringShortSafe(aDb, c["CHECKDATE"]) + " ");
                            else if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF6")
                            {
                                if (c["CHECKFREQDESCR"] != DBNull.Value) vReturn.Append(c["CHECKFREQDESCR"].ToString() + " ");
                            }
                            if (c["TYPECODE"].ToString() == "C_TC_COV8") vReturn.Append(c["DESCRIPTION"].ToString());
                        }
                        else
                        {
                            vReturn.Append(aCodeLanguage == "CZ" ? "- detail ukazatele nebyl uživatelem vyplněn" : "- covenant detail wasn't saved by user");
                        }

                        // This closes the parenthesis opened after "Deleted" and ends the line.
                        vReturn.Append(") \n");
                    }
                }
            }

            // The result is an empty string when no partner has current or deleted covenants.
            return vReturn.ToString();
        }

        /// <summary>
        /// Lists the covenants of each partner in aLimitPartners order. Example in English: partner
        /// P with a saved covenant N1 (operator note O, value V, unit code C_TC_CU1 with note U,
        /// frequency F other than C_TC_CF5 and C_TC_CF6) and an unsaved N2 gives "P N1 O V U F \nN2
        /// - covenant detail wasn't saved by user\n".
        /// </summary>
        private static string GetLimitCovenants(DBLib aDb, DataTable aCovenants, DataTable aLimitPartners, string aCodeLanguage)
        {
            StringBuilder vReturn = new StringBuilder();
            DataRow[] vC;

            foreach (DataRow r in aLimitPartners.Rows)
            {
                // IDPARTNER is placed unquoted in the filter expression, so it must be numeric
                // text.
                vC = aCovenants.Select("IDPARTNER = " + r["IDPARTNER"].ToString());
                // Partners without covenants add nothing, not even their name.
                if (vC.Length != 0)
                {
                    vReturn.Append(r["PARTNERNAME"].ToString() + " ");
                    foreach (DataRow c in vC)
                    {
                        vReturn.Append(c["NAME"].ToString() + " ");
                        // Saved covenants need non-null IDOPERATOR, IDUNIT and IDCHECKFREQ,
                        // because Convert.ToInt64 throws on DBNull.
                        if (c["SAVED"].ToString() == "Y")
                        {
                            vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVOPERATOR", Convert.ToInt64(c["IDOPERATOR"])) + " ");
                            vReturn.Append(c["VALUE"].ToString() + " ");
                            // Units with code C_TC_CU1 or C_TC_CU4 print their note, C_TC_CU3
                            // prints the currency code if one is set, and other units print
                            // nothing.
                            if ((DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU1")
                                || (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU4"))
                            {
                                vReturn.Append(DataCore.GetListItemNote(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) + " ");
                            }
                            else if (DataCore.GetListItemCode(aDb, "C_TC_COVUNIT", Convert.ToInt64(c["IDUNIT"])) == "C_TC_CU3")
                            {
                                if (c["IDCURRENCY"] != DBNull.Value)
                                    vReturn.Append(DataCore.GetCurrencyCode(aDb, Convert.ToInt64(c["IDCURRENCY"])) + " ");
                            }
                            // The frequency name is always printed. C_TC_CF5 adds CHECKDATE via
                            // Format2, and C_TC_CF6 adds CHECKFREQDESCR when it is not DBNull.
                            vReturn.Append(DataCore.GetListItemName(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"]), aCodeLanguage) + " ");
                            if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF5")
                                vReturn.Append(Format2.DateToStringShortSafe(aDb, c["CHECKDATE"]) + " ");
                            else if (DataCore.GetListItemCode(aDb, "C_TC_COVFREQ", Convert.ToInt64(c["IDCHECKFREQ"])) == "C_TC_CF6")
                            {
                                if (c["CHECKFREQDESCR"] != DBNull.Value) vReturn.Append(c["CHECKFREQDESCR"].ToString() + " ");
                            }
                            // Only covenant type C_TC_COV8 appends DESCRIPTION, with no trailing
                            // space.
                            if (c["TYPECODE"].ToString() == "C_TC_COV8") vReturn.Append(c["DESCRIPTION"].ToString());
                        }
                        else
                        {
                            // Only "CZ" selects the Czech notice; any other language code falls to
                            // the English default.
                            switch (aCodeLanguage)
                            {
                                case "CZ":
                                    vReturn.Append("- detail ukazatele nebyl uživatelem vyplněn");
                                    break;
                                default:
                                    vReturn.Append("- covenant detail wasn't saved by user");
                                    break;
                            }
                        }
                        // Every covenant ends with a newline, whether or not it was saved.
                        vReturn.Append("\n");
                    }
                }
            }

            return vReturn.ToString();
        }
    }
}
