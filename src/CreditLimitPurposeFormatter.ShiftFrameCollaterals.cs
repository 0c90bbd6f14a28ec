/*
 * Builds the display text for shifted credit-limit data: drawing sublimits with their currency
 * attributes, the limit and sublimit amounts, and the collaterals with their attributes. Each of
 * the three methods fills a StringBuilder from DataTables supplied by the caller. Values not
 * already in those tables are looked up through DataCore and formatted through Format2, both using
 * aDb. Shifted values are wrapped in [TACb]…[N] and followed by "(originally …)" built from the
 * ORIGINAL*VALUE columns of the shift rows. Items whose shift relation type is 12 are printed as
 * "Deleted (…)" after the current items.
 */
using cz.belletix.db;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace EldeRio {
    public partial class CreditLimitPurposeFormatter {
        /// <summary>
        /// Returns a comma-separated list with one entry per row of aSublimits, followed by one
        /// entry per deleted sublimit. An entry is the sublimit name, then one value per
        /// currency-for-drawing row, then a "Deleted (value)" part for each attribute group removed
        /// from that sublimit. The same text is produced for a current and a deleted sublimit,
        /// except for how the name is written. Returns an empty string when both aSublimits and the
        /// matching deleted-shift rows are empty.
        /// </summary>
        private static string GetShiftFrameDrawingAs(DBLib aDb, DataTable aSublimits, DataTable aSublimitsShifts,
            DataTable aCurrencyForDrawings, DataTable aShiftAttrGroups, DataTable aShiftAttributes, string aCodeLanguage) {
            StringBuilder sb = new StringBuilder();
            DataTable dtGroupAttributes;

            // The separator goes before every entry except the first. The check uses the builder
            // length, so it also applies to the deleted sublimits added by the second loop.
            foreach (DataRow dr in aSublimits.Rows) {
                if (sb.Length > 0)
                    sb.Append(", ");
                // The name is wrapped in [TACb]…[N] only when aSublimitsShifts has a row for this
                // sublimit with shift type 1 and relation type 11. IDCORPSUBLIMIT is spliced into
                // the filter as raw text, so it must be a non-null numeric value for the filter to
                // parse.
                if (aSublimitsShifts.Select("IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString() + " AND IDSHIFTTYPE = 1 AND IDSHIFTRELTYPE = 11").Length > 0)
                    sb.Append("[TACb]" + dr["NAME"].ToString() + "[N]");
                else
                    sb.Append(dr["NAME"].ToString());
                // Each currency row linked to this sublimit adds one space-prefixed value. When
                // there are no currency rows, the entry is just the name.
                foreach (DataRow currencyRow in aCurrencyForDrawings.Select("IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString())) {
                    // The group is read again from the database for every currency row. Only the
                    // first returned row is used for both the attribute id and the VALUE.
                    dtGroupAttributes = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(currencyRow["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                    // Groups with no rows, or whose first row has no attribute id, add nothing at
                    // all, not even a space.
                    if (dtGroupAttributes.Rows.Count > 0 && dtGroupAttributes.Rows[0]["IDCORPLIMITATTRIBUTE"] != DBNull.Value) {
                        // The cases are checked in order. If the attribute id has a shift row, the
                        // value is marked and the original is shown, e.g. " [TACb]EUR[N]
                        // (originally CZK)". Otherwise, if the group itself has a relation-11
                        // shift, only the marker is added. Otherwise the plain value is added.
                        // Only the first matching shift-attribute row's ORIGINALVALUE is used.
                        DataRow[] drs2 = aShiftAttributes.Select("IDCORPLIMITATTRIBUTE = " + dtGroupAttributes.Rows[0]["IDCORPLIMITATTRIBUTE"].ToString());
                        if (drs2.Length > 0)
                            sb.Append(" [TACb]" + dtGroupAttributes.Rows[0]["VALUE"].ToString() + "[N] (originally " + drs2[0]["ORIGINALVALUE"].ToString() + ")");
                        else if (aShiftAttrGroups.Select("IDCORPLIMITATTRGROUP = " + currencyRow["IDCORPLIMITATTRGROUP"].ToString() + " AND IDSHIFTRELTYPE = 11").Length > 0)
                            sb.Append(" [TACb]" + dtGroupAttributes.Rows[0]["VALUE"].ToString() + "[N]");
                        else
                            sb.Append(" " + dtGroupAttributes.Rows[0]["VALUE"].ToString());
                    }
                }
                // Attribute groups with relation type 12 for this sublimit appear after the
                // currency values as " [TACb]Deleted[N] (value)". If the group has no rows, the
                // result is " [TACb]Deleted[N] ()".
                foreach (DataRow agRow in aShiftAttrGroups.Select("IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString() + " AND IDSHIFTRELTYPE = 12")) {
                    sb.Append(" [TACb]Deleted[N] (");
                    dtGroupAttributes = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(agRow["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                    if (dtGroupAttributes.Rows.Count > 0)
                        sb.Append(dtGroupAttributes.Rows[0]["VALUE"].ToString());
                    sb.Append(")");
                }
            }

            // The second pass takes deleted sublimits from aSublimitsShifts itself rather than
            // from aSublimits. Those shift rows must therefore carry NAME and IDCORPSUBLIMIT
            // columns. These entries always come after all current sublimits.
            foreach (DataRow dr in aSublimitsShifts.Select("IDSHIFTTYPE = 1 AND IDSHIFTRELTYPE = 12")) {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append("[TACb]Deleted[N] (" + dr["NAME"].ToString() + ")");
                // Uses the same three-way currency formatting as the first loop, keyed by the
                // deleted sublimit's id.
                foreach (DataRow currencyRow in aCurrencyForDrawings.Select("IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString())) {
                    dtGroupAttributes = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(currencyRow["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                    if (dtGroupAttributes.Rows.Count > 0 && dtGroupAttributes.Rows[0]["IDCORPLIMITATTRIBUTE"] != DBNull.Value) {
                        DataRow[] drs2 = aShiftAttributes.Select("IDCORPLIMITATTRIBUTE = " + dtGroupAttributes.Rows[0]["IDCORPLIMITATTRIBUTE"].ToString());
                        if (drs2.Length > 0)
                            sb.Append(" [TACb]" + dtGroupAttributes.Rows[0]["VALUE"].ToString() + "[N] (originally " + drs2[0]["ORIGINALVALUE"].ToString() + ")");
                        else if (aShiftAttrGroups.Select("IDCORPLIMITATTRGROUP = " + currencyRow["IDCORPLIMITATTRGROUP"].ToString() + " AND IDSHIFTRELTYPE = 11").Length > 0)
                            sb.Append(" [TACb]" + dtGroupAttributes.Rows[0]["VALUE"].ToString() + "[N]");
                        else
                            sb.Append(" " + dtGroupAttributes.Rows[0]["VALUE"].ToString());
                    }
                }
                // Groups deleted from a deleted sublimit are listed the same way as in the first
                // loop.
                foreach (DataRow agRow in aShiftAttrGroups.Select("IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString() + " AND IDSHIFTRELTYPE = 12")) {
                    sb.Append(" [TACb]Deleted[N] (");
                    dtGroupAttributes = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(agRow["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                    if (dtGroupAttributes.Rows.Count > 0)
                        sb.Append(dtGroupAttributes.Rows[0]["VALUE"].ToString());
                    sb.Append(")");
                }
            }

            // An empty builder yields "", which the caller receives as no drawing text.
            return sb.ToString();
        }

        /// <summary>
        /// Returns the limit amount line followed by one line per sublimit. Whether the limit line
        /// shows originals depends on which COLUMNNAME rows of type 1 exist in aBasicInfoShifts:
        /// BOOKING_NEW for the amount, IDLIMITCURRENCY for the currency, and IDVARIABLE or
        /// VARIABLEDESCR for the variable description. The description of aLimitRow is appended
        /// after a newline only when its IdVariable equals the list id of code C_TC_VAR2 in list
        /// C_TC_VARIABLE. That id is fetched again for every comparison.
        /// </summary>
        private static string GetShiftFrameAmount(DBLib aDb, DataTable aSublimits, DataTable aSublimitsShifts, double aLimit,
            string aCurrency, DataRow aLimitRow, DataTable aBasicInfoShifts) {
            StringBuilder sb = new StringBuilder();

            // The marked form is used when the amount or the currency was shifted. Otherwise the
            // else branch prints the current amount and adds originals only when the variable
            // fields were shifted.
            if (aBasicInfoShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0
                || aBasicInfoShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1").Length > 0) {
                // Three cases. If both are shifted, the original amount and the original currency
                // code both come from ORIGINALNVALUE. If only BOOKING_NEW is shifted, the original
                // amount is shown with the current currency. If only the currency is shifted,
                // aLimit is repeated as the original. E.g. 100 EUR with only the currency shifted
                // gives "[TACb]100 EUR[N] (originally 100 CZK)". Inside each case, the original
                // description comes from the VARIABLEDESCR shift when there is one; otherwise
                // aLimitRow's current description is used.
                if (aBasicInfoShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0
                    && aBasicInfoShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1").Length > 0)
                    sb.Append("[TACb]" + Format2.NumberToString(aDb, aLimit) + " " + aCurrency
                        + (aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + aLimitRow["VariableDescr"].ToString() : "")
                        + "[N] (originally " + Format2.NumberToString(aDb, aBasicInfoShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]) + " "
                        + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(aBasicInfoShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]))
                        + (aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length == 0
                            && aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                            ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                            : aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length > 0
                                && aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString())
                                    ? (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                                    ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                                : "") + ")");
                else if (aBasicInfoShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0)
                    sb.Append("[TACb]" + Format2.NumberToString(aDb, aLimit) + " " + aCurrency
                        + (aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + aLimitRow["VariableDescr"].ToString() : "")
                        + "[N] (originally " + Format2.NumberToString(aDb, aBasicInfoShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]) + " "
                        + aCurrency
                        + (aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length == 0
                            && aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                            ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                            : aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length > 0
                                && aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString())
                                    ? (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                                    ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                                : "") + ")");
                else
                    sb.Append("[TACb]" + Format2.NumberToString(aDb, aLimit) + " " + aCurrency
                        + (aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + aLimitRow["VariableDescr"].ToString() : "")
                        + "[N] (originally " + Format2.NumberToString(aDb, aLimit) + " "
                        + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(aBasicInfoShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]))
                        + (aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length == 0
                            && aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                            ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                            : aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length > 0
                                && aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString())
                                    ? (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                                    ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                                : "") + ")");
            } else {
                // Without an amount or currency shift, the current amount, currency and optional
                // description are printed with no opening marker.
                sb.Append(Format2.NumberToString(aDb, aLimit) + " " + aCurrency
                    + (aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + aLimitRow["VariableDescr"].ToString() : ""));
                // A shifted IDVARIABLE or VARIABLEDESCR adds an "(originally …)" part that repeats
                // the current amount and currency, so only the description part can differ from
                // the current text.
                if (aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length > 0
                    || aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0)
                    sb.Append("[N] (originally " + Format2.NumberToString(aDb, aLimit) + " " + aCurrency
                        + (aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length == 0
                            && aLimitRow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                            ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                            : aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1").Length > 0
                                && aBasicInfoShifts.Select("COLUMNNAME = 'IDVARIABLE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString())
                                    ? (aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1").Length > 0
                                    ? aBasicInfoShifts.Select("COLUMNNAME = 'VARIABLEDESCR' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() : aLimitRow["VariableDescr"].ToString())
                                : "") + ")");
            }

            // Each sublimit starts on a new line, after the limit line, with its PRODUCT text
            // followed by its amount and currency.
            foreach (DataRow dr in aSublimits.Rows) {
                sb.Append("\n");
                // The shift data is read per sublimit from the database. Rows[0] requires that
                // call to return at least one row; an empty table throws here.
                DataRow shiftBigRow = DataCore.GetSublimitBigShift(aDb, Convert.ToInt64(dr["IDCORPSUBLIMIT"])).Rows[0];
                // Both strings carry their own leading space, or are empty when the column is
                // DBNull. A sublimit without NEW and CURRENCY therefore prints only the product.
                string newValue = dr["NEW"] != DBNull.Value ? " " + Format2.NumberToString(aDb, dr["NEW"]) : "";
                string currency = dr["CURRENCY"] != DBNull.Value ? " " + dr["CURRENCY"].ToString() : "";
                sb.Append(dr["PRODUCT"].ToString());
                // The branch depends on which original fields the shift row holds. With both NEW
                // and IDCURRENCY, both originals are shown. With only NEW, the current currency is
                // repeated. With only IDCURRENCY, the current amount is repeated, e.g. "[TACb] 50
                // EUR[N] (originally 50 CZK)". With neither, the plain amount and currency are
                // printed.
                if (shiftBigRow["NEW"] != DBNull.Value || shiftBigRow["IDCURRENCY"] != DBNull.Value) {
                    if (shiftBigRow["NEW"] != DBNull.Value && shiftBigRow["IDCURRENCY"] != DBNull.Value)
                        sb.Append("[TACb]" + newValue + " " + currency + "[N] (originally " + Format2.NumberToString(aDb, shiftBigRow["NEW"]) + " " + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(shiftBigRow["IDCURRENCY"])) + ")");
                    else if (shiftBigRow["NEW"] != DBNull.Value)
                        sb.Append("[TACb]" + newValue + " " + currency + "[N] (originally " + Format2.NumberToString(aDb, shiftBigRow["NEW"]) + " " + currency + ")");
                    else
                        sb.Append("[TACb]" + newValue + " " + currency + "[N] (originally" + newValue + " " + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(shiftBigRow["IDCURRENCY"])) + ")");
                } else
                    sb.Append(newValue + currency);
            }

            // The result always contains the limit line, even when aSublimits is empty.
            return sb.ToString();
        }

        /// <summary>
        /// Vrací text k posunu kolaterálu
        /// </summary>
        /// <param name="aCodeLanguage">CZ nebo ENG</param>
        /// <param name="aCollaterals">Kolaterály z Doc. Itemů, obsahují nové hodnoty</param>
        /// <param name="aShiftCollateral">CorpShiftCollatery nového Doc. Itemu</param>   
        /// <param name="aShiftCollateralRel">CorpShiftLimitCollRel, které se týkají tohoto Doc. Itemu</param>   
        /// <param name="aShiftCollateralAttrs">CorpShiftCollateralAttrs nového Doc. Itemu</param>       
        private static string GetShiftLimitCollaterals(DBLib aDb, DataTable aSublimits, DataTable aCollaterals, 
            DataTable aShiftCollateral, DataTable aShiftCollateralRel, DataTable aShiftCollateralAttrs, 
            string aCodeLanguage, long aIdDocumentItem) {
            // Each collateral in aCollaterals gets a header line, then a line of its visible
            // attributes. Deleted collaterals from aShiftCollateralRel follow in the same layout,
            // but show their stored values with no originals. aIdDocumentItem is used only for the
            // sublimit lookup. aShiftCollateralAttrs rows are matched through ID0 against the
            // collateral id.
            StringBuilder sb = new StringBuilder();
            DataTable dtAttributes, dtConditions, dtCollSublimits;
            DataRow[] drs;
            bool first;

            // Per collateral, the output is "[sublimits - ]type name", then "\nß", then the
            // attribute list, then "\n".
            foreach (DataRow collRow in aCollaterals.Rows) {
                if (aSublimits != null) {                   // if null, posouváme limit
                    // The sublimit names linked to this collateral for the document item are
                    // joined with ", ". The trailing two characters are removed only when at least
                    // one name was added. Sublimits S1 and S2 give "S1, S2 - "; none gives " - ".
                    dtCollSublimits = DataCore.GetCollateralSublimitRels(aDb, Convert.ToInt64(collRow["IDCORPLIMITCOLLATERAL"]), aIdDocumentItem);
                    foreach (DataRow collSublimitRow in dtCollSublimits.Rows)
                        sb.Append(collSublimitRow["SUBLIMIT"].ToString() + ", ");
                    if (dtCollSublimits.Rows.Count > 0)
                        sb.Remove(sb.Length - 2, 2);
                    sb.Append(" - ");
                }
                // The type name is marked when either the collateral shift or the limit-collateral
                // relation has a relation-11 row for this collateral id. The language only chooses
                // between the CZ and ENG name columns; any value other than "CZ" picks ENG.
                if (aShiftCollateral.Select("IDCORPLIMITCOLLATERAL = " + collRow["IDCORPLIMITCOLLATERAL"].ToString() + " AND IDSHIFTRELTYPE = 11").Length > 0
                    || aShiftCollateralRel.Select("IDCORPLIMITCOLLATERAL = " + collRow["IDCORPLIMITCOLLATERAL"].ToString() + " AND IDSHIFTRELTYPE = 11").Length > 0)     // ak je to new -> tučne
                    sb.Append("[TACb]" + (aCodeLanguage == "CZ" ? collRow["TYPENAMECZ"].ToString() : collRow["TYPENAMEENG"].ToString()) + "[N]");
                else
                    sb.Append(aCodeLanguage == "CZ" ? collRow["TYPENAMECZ"].ToString() : collRow["TYPENAMEENG"].ToString());
                // The same "\nß" sequence separates the header from the attribute list for deleted
                // collaterals too, so both kinds of entry share one layout.
                sb.Append("\nß");

                //                                                                                                    attributes changes
                dtAttributes = DataCore.GetCollateralTypeControl(aDb, collRow["IDCOLLATERALTYPE"]);
                // The control rows define which attributes the collateral type has, their labels,
                // DATATYPE, COLUMNNAME and LISTCODE. The conditions are handed to
                // IsCollAttrVisible together with the control rows to decide visibility.
                dtConditions = DataCore.GetCollateralTypeControlConds(aDb, collRow["IDCOLLATERALTYPE"]);
                first = true;
                foreach (DataRow controlRow in dtAttributes.Rows) {
                    // Hidden attributes add neither text nor a separator, so the list contains
                    // only visible fields.
                    if (IsCollAttrVisible(collRow, controlRow, dtAttributes, dtConditions)) {
                        // A matching row means this column of this collateral was shifted. Its
                        // ORIGINAL*VALUE column is then shown after the current value read from
                        // collRow by COLUMNNAME.
                        drs = aShiftCollateralAttrs.Select("ID0 = " + collRow["IDCORPLIMITCOLLATERAL"].ToString() + " AND COLUMNNAME = '" + controlRow["COLUMNNAME"].ToString() + "'");
                        // The separator is written before the switch. A DATATYPE not listed below
                        // therefore adds only the separator.
                        if (!first) sb.Append(", ");
                        first = false;
                        switch (controlRow["DATATYPE"].ToString()) {
                            case "IDBANK":
                                // Each shifted case has the same shape: the label as "
                                // [TACi]name[N]: ", then the current value as "[TACb]…[N]", then
                                // "(originally …)". The unshifted case prints the label and the
                                // current value only. The label column is "NAME" plus the language
                                // code, e.g. NAMECZ.
                                if (drs.Length>0) sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + DataCore.GetBankItemCodeCombi(aDb, collRow[controlRow["COLUMNNAME"].ToString()]) + "[N] (originally "
                                    + DataCore.GetBankItemCodeCombi(aDb, drs[0]["ORIGINALNVALUE"]) + ")");
                                else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetBankItemCodeCombi(aDb, collRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "IDCURRENCY":
                                if (drs.Length>0) sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + DataCore.GetCurrencyCode(aDb, collRow[controlRow["COLUMNNAME"].ToString()]) + "[N] (originally "
                                    + DataCore.GetCurrencyCode(aDb, drs[0]["ORIGINALNVALUE"]) + ")");
                                else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCurrencyCode(aDb, collRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "COUNTRY":
                                if (drs.Length>0) sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + DataCore.GetCountryName(aDb, collRow[controlRow["COLUMNNAME"].ToString()].ToString()) + "[N] (originally "
                                    + DataCore.GetCountryName(aDb, drs[0]["ORIGINALNVALUE"].ToString()) + ")");
                                else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCountryName(aDb, collRow[controlRow["COLUMNNAME"].ToString()].ToString()));
                                break;
                            case "IDLIST":
                                if (drs.Length>0) {
                                    // When either the current or the original value parses as an
                                    // integer, both are turned into list item names through
                                    // LISTCODE. When neither does, only the label and a colon are
                                    // printed, without marking.
                                    if (Format2.IsValidInteger(collRow[controlRow["COLUMNNAME"].ToString()].ToString()) || Format2.IsValidInteger(drs[0]["ORIGINALNVALUE"].ToString()))
                                        sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + DataCore.GetListItemName(aDb, controlRow["LISTCODE"].ToString(),
                                            collRow[controlRow["COLUMNNAME"].ToString()], aCodeLanguage) + "[N] (originally " + DataCore.GetListItemName(aDb, controlRow["LISTCODE"].ToString(),
                                            drs[0]["ORIGINALNVALUE"], aCodeLanguage) + ")");
                                    else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]:");
                                } else {
                                    // The integer check comes before Convert.ToInt64, so an empty
                                    // or non-numeric value prints a bare label instead of failing
                                    // the conversion.
                                    if (Format2.IsValidInteger(collRow[controlRow["COLUMNNAME"].ToString()].ToString()))
                                        sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetListItemName(aDb, controlRow["LISTCODE"].ToString(),
                                        Convert.ToInt64(collRow[controlRow["COLUMNNAME"].ToString()]), aCodeLanguage));
                                    else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]:");
                                }
                                break;
                            case "LONGSTRING":
                            case "STRING":
                                // Text columns keep their original in ORIGINALSVALUE rather than
                                // ORIGINALNVALUE. The current value is printed as stored.
                                if (drs.Length>0) sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + collRow[controlRow["COLUMNNAME"].ToString()].ToString() + "[N] (originally " + drs[0]["ORIGINALSVALUE"].ToString() + ")");
                                else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + collRow[controlRow["COLUMNNAME"].ToString()].ToString());
                                break;
                            case "YESNO":
                                // Yes/no values are stored as strings and shown through
                                // GetYesNoValue in the chosen language, for both the current and
                                // the original value.
                                if (drs.Length>0) sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + DataCore.GetYesNoValue(collRow[controlRow["COLUMNNAME"].ToString()].ToString(), aCodeLanguage) + "[N] (originally "
                                    + DataCore.GetYesNoValue(drs[0]["ORIGINALSVALUE"].ToString(), aCodeLanguage) + ")");
                                else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetYesNoValue(collRow[controlRow["COLUMNNAME"].ToString()].ToString(), aCodeLanguage));
                                break;
                            case "DATE":
                                // Dates take their original from ORIGINALDVALUE and are formatted
                                // with DateToStringShortSafe on both sides.
                                if (drs.Length>0) sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + Format2.DateToStringShortSafe(aDb, collRow[controlRow["COLUMNNAME"].ToString()]) + "[N] (originally "
                                    + Format2.DateToStringShortSafe(aDb, drs[0]["ORIGINALDVALUE"]) + ")");
                                else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.DateToStringShortSafe(aDb, collRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "NUMBER":
                                // The current number uses NumberToStringR, while the original uses
                                // NumberToString, so the two sides go through different
                                // formatters.
                                if (drs.Length>0) sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + Format2.NumberToStringR(aDb, collRow[controlRow["COLUMNNAME"].ToString()]) + "[N] (originally "
                                    + Format2.NumberToString(aDb, drs[0]["ORIGINALNVALUE"]) + ")");
                                else sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.NumberToStringR(aDb, collRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "SUBJECT":
                                string subjectName = string.Empty;
                                // Any exception from the conversion or the lookup is swallowed,
                                // leaving an empty name; a null or non-numeric subject id shows as
                                // an empty value.
                                try {
                                    subjectName = DataCore.GetSubjectDisplayWithAddress(aDb, Convert.ToInt64(collRow[controlRow["COLUMNNAME"].ToString()]));
                                } catch (Exception) { }
                                if (drs.Length > 0) {
                                    string originalSName = string.Empty;
                                    try {
                                        // The original subject is resolved with the same
                                        // swallow-and-empty fallback, so a failed lookup yields
                                        // "(originally )".
                                        originalSName = DataCore.GetSubjectDisplayWithAddress(aDb, Convert.ToInt64(drs[0]["ORIGINALNVALUE"]));
                                    } catch (Exception) { }
                                    sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: [TACb]" + subjectName + "[N] (originally "
                                    + originalSName + ")");
                                } else
                                    sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + subjectName);
                                break;
                        }
                    }
                }
                // Ends the attribute line so that the next collateral's header starts on its own
                // line.
                sb.Append("\n");
            }

            // The deleted collaterals come only from the relation table. Those rows must carry
            // COLLATERALNAME, IDCOLLATERALTYPE and every attribute column named by the control
            // rows.
            foreach (DataRow collShiftRow in aShiftCollateralRel.Select("IDSHIFTRELTYPE = 12")) {     // collaterály v posunu, které byly odstraněny
                sb.Append("[TACb]Deleted[N] (" + collShiftRow["COLLATERALNAME"].ToString() + ")");
                sb.Append("\nß");

                //                                                                                                         attributes changes
                dtAttributes = DataCore.GetCollateralTypeControl(aDb, collShiftRow["IDCOLLATERALTYPE"]);
                // Visibility is evaluated against the deleted row's own values, the same way as
                // for current collaterals.
                dtConditions = DataCore.GetCollateralTypeControlConds(aDb, collShiftRow["IDCOLLATERALTYPE"]);
                first = true;
                foreach (DataRow controlRow in dtAttributes.Rows) {
                    // No shift-attribute lookup happens here, so every value is printed plainly,
                    // with no marker or original.
                    if (IsCollAttrVisible(collShiftRow, controlRow, dtAttributes, dtConditions)) {
                        if (!first) sb.Append(", ");
                        first = false;
                        switch (controlRow["DATATYPE"].ToString()) {
                            case "IDBANK":
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetBankItemCodeCombi(aDb, collShiftRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "IDCURRENCY":
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCurrencyCode(aDb, collShiftRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "COUNTRY":
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetCountryName(aDb, collShiftRow[controlRow["COLUMNNAME"].ToString()].ToString()));
                                break;
                            case "IDLIST":
                                // Unlike the current-collateral branch, there is no integer check
                                // before GetListItemName; the raw column value is passed as is.
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetListItemName(aDb, controlRow["LISTCODE"].ToString(), collShiftRow[controlRow["COLUMNNAME"].ToString()], aCodeLanguage));
                                break;
                            case "LONGSTRING":
                            case "STRING":
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + collShiftRow[controlRow["COLUMNNAME"].ToString()].ToString());
                                break;
                            case "YESNO":
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + DataCore.GetYesNoValue(collShiftRow[controlRow["COLUMNNAME"].ToString()].ToString(), aCodeLanguage));
                                break;
                            case "DATE":
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.DateToStringShortSafe(aDb, collShiftRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "NUMBER":
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + Format2.NumberToStringR(aDb, collShiftRow[controlRow["COLUMNNAME"].ToString()]));
                                break;
                            case "SUBJECT":
                                string subjectName = string.Empty;
                                try {
                                    subjectName = DataCore.GetSubjectDisplayWithAddress(aDb, Convert.ToInt64(collShiftRow[controlRow["COLUMNNAME"].ToString()]));
                                } catch (Exception) { }
                                // A failed subject lookup leaves the label followed by an empty
                                // value.
                                sb.Append(" [TACi]" + controlRow["NAME" + aCodeLanguage].ToString() + "[N]: " + subjectName);
                                break;
                        }
                    }
                }
                sb.Append("\n");
            }
            // With no collaterals and no relation-12 rows, the result is an empty string.
            return sb.ToString();
        }
    }
}
