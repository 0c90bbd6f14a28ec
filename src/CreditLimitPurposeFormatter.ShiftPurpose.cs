/*
 * Builds the text showing a credit limit's purpose together with what the purpose and its detail
 * fields were before a change of a given shift type. Each change row in the shifts table names a
 * changed column in COLUMNNAME. It holds that column's earlier value either as a number in
 * ORIGINALNVALUE or as text in ORIGINALSVALUE. Any detail field without a change row is filled
 * from the limit row's current column. The earlier text is assembled in a StringBuilder as a
 * purpose name followed by labelled detail lines, chosen by the purpose's list code and resolved
 * through DataCore lookups. The result comes from GetPurpose, called with true and followed by the
 * earlier text in parentheses when anything was gathered, and called with false alone otherwise.
 */
using System;
using System.Data;
using System.IO.Compression;
using System.Security;
using System.Text;
using cz.belletix.db;
using cz.belletix.ISRCorporateBase;
using System.Linq;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {

        /// <summary>
        /// Returns the purpose text for aLimit, extended by the earlier values when aShifts holds
        /// changes of type aShiftType. aShifts must have COLUMNNAME, IDSHIFTTYPE, ORIGINALNVALUE
        /// and ORIGINALSVALUE columns. aLimit must carry IDCREDITPURPOSE and each detail column
        /// read below, because a DataRow indexer throws for an unknown column name. aShiftType is
        /// written as a literal into every filter expression, so each query matches rows of that
        /// one shift type only.
        /// </summary>
        private static string GetShiftPurpose(DBLib aDb, DataRow aLimit, DataTable aShifts, long aShiftType, string aCodeLanguage)
        {
            // Holds only the earlier text, never the current purpose. If it is still empty at the
            // end, the plain return without the "originally" part is chosen.
            StringBuilder s = new StringBuilder();

            // First branch: the purpose itself has a change row. For example, with aShiftType = 3
            // the filter reads COLUMNNAME = 'IDCREDITPURPOSE' AND IDSHIFTTYPE = 3.
            if (aShifts.Select("COLUMNNAME = 'IDCREDITPURPOSE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
            {
                // Only the first row that the filter returns is read, and any further rows for the
                // same column and shift type are ignored. The earlier purpose is held as a numeric
                // id.
                object v = aShifts.Select("COLUMNNAME = 'IDCREDITPURPOSE' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"];
                // When the earlier purpose was empty, nothing is appended and the switch is
                // skipped. s then stays empty and the method returns the plain GetPurpose result,
                // even though a purpose change row exists.
                if (v != null && v != DBNull.Value)
                {
                    // Convert.ToInt64 accepts whatever numeric type the column holds, such as
                    // decimal, and throws if the value cannot be converted to a long.
                    long id = Convert.ToInt64(v);
                    // The earlier purpose's name opens the earlier text. Every detail block below
                    // starts with its own newline so its lines sit under this name.
                    s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", id, aCodeLanguage));
                    // The list code of the earlier purpose, not the current one, selects which
                    // detail fields are shown, so the details match the purpose that was in force
                    // before the change. A code without a case here leaves only the name in s.
                    switch (DataCore.GetListItemCode(aDb, "C_TC_PURPOSE", id))
                    {
                        // In every case of this switch, a detail field with its own change row
                        // shows that row's earlier value. A field without one shows the limit's
                        // current value, since an unchanged field still holds what it held before.
                        case "C_TC_PURPOSE_01":
                            s.Append("\n");
                            // Labels are looked up by resource key in the requested language and
                            // end in a colon with no space before the value.
                            s.Append(DataCore.GetString("Limit_WcFinSpec", aCodeLanguage) + ":");
                            // This list field is numeric, so its earlier value comes from
                            // ORIGINALNVALUE and is turned into a name from the C_TC_WCFINSPEC
                            // list.
                            if (aShifts.Select("COLUMNNAME = 'IDWCFINSPEC' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                // An empty earlier value leaves the label with nothing after it.
                                if (aShifts.Select("COLUMNNAME = 'IDWCFINSPEC' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_WCFINSPEC", Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDWCFINSPEC' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"]), aCodeLanguage));
                            }
                            else
                            {
                                // With no change row, the current IDWCFINSPEC is shown, and again
                                // only when it is not empty.
                                if (aLimit["IDWCFINSPEC"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_WCFINSPEC", Convert.ToInt64(aLimit["IDWCFINSPEC"]), aCodeLanguage));
                            }
                            break;
                        // Two text lines. The first value ends with a newline so the VAT label
                        // starts on its own line.
                        case "C_TC_PURPOSE_02":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_SpecPartAgrmt", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECPARTAGRMT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECPARTAGRMT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString() + "\n");
                            else
                                s.Append(aLimit["SPECPARTAGRMT"].ToString() + "\n");
                            // The VAT flag is held as text, in ORIGINALSVALUE or in FININCLVAT. It
                            // is passed as a string to DataCore.GetYesNoValue together with the
                            // language.
                            s.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(DataCore.GetYesNoValue(aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString(), aCodeLanguage));
                            else
                                s.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                            break;
                        // Same layout as the _02 case, with SPECINVEST in place of SPECPARTAGRMT.
                        // The VAT line reads the same FININCLVAT change row.
                        case "C_TC_PURPOSE_03":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_SpecInvest", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECINVEST' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECINVEST' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString() + "\n");
                            else
                                s.Append(aLimit["SPECINVEST"].ToString() + "\n");
                            // The VAT flag line is last, so it carries no trailing newline.
                            s.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(DataCore.GetYesNoValue(aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString(), aCodeLanguage));
                            else
                                s.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                            break;
                        // Like the _01 case, a numeric list id is resolved against C_TC_SPECFIN
                        // and skipped when empty.
                        case "C_TC_PURPOSE_04":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_SpecFinancing", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'IDSPECFINANCING' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                if (aShifts.Select("COLUMNNAME = 'IDSPECFINANCING' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_SPECFIN", Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDSPECFINANCING' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"]), aCodeLanguage));
                            }
                            else
                            {
                                if (aLimit["IDSPECFINANCING"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_SPECFIN", Convert.ToInt64(aLimit["IDSPECFINANCING"]), aCodeLanguage));
                            }
                            break;
                        // The works text comes first and ends with a newline. The SPECRE text
                        // comes last, with no trailing newline.
                        case "C_TC_PURPOSE_05":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_SpecWorks", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECWORKS' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECWORKS' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString() + "\n");
                            else
                                s.Append(aLimit["SPECWORKS"].ToString() + "\n");
                            s.Append(DataCore.GetString("Limit_SpecRe", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            else
                                s.Append(aLimit["SPECRE"].ToString());
                            break;
                        // A single free-text line from SPECRE, taken from its change row or from
                        // the current limit.
                        case "C_TC_PURPOSE_06":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_SpecRe", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            else
                                s.Append(aLimit["SPECRE"].ToString());
                            break;
                        // A single free-text line from the PURPOSE column.
                        case "C_TC_PURPOSE_07":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_Purpose", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'PURPOSE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'PURPOSE' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            else
                                s.Append(aLimit["PURPOSE"].ToString());
                            break;
                        // Refinancing purpose: relation, creditor and credit text lines, plus a
                        // drawdown line when the relation's code is C_TC_REFINPREL_01.
                        case "C_TC_PURPOSE_09":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_RefinPurpRel", aCodeLanguage) + ":");
                            // The relation value gets a trailing newline only when a name is
                            // actually appended.
                            if (aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                if (aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_REFINPREL", Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"]), aCodeLanguage) + "\n");
                            }
                            else
                            {
                                if (aLimit["IDREFINPURPREL"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_REFINPREL", Convert.ToInt64(aLimit["IDREFINPURPREL"]), aCodeLanguage) + "\n");
                            }
                            // The creditor is a partner id, so it is resolved with
                            // DataCore.GetPartnerName rather than with a list lookup.
                            s.Append(DataCore.GetString("Limit_RefinCreditor", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'IDREFINCREDITOR' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                if (aShifts.Select("COLUMNNAME = 'IDREFINCREDITOR' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                    s.Append(DataCore.GetPartnerName(aDb, Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDREFINCREDITOR' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"])) + "\n");
                            }
                            else
                            {
                                if (aLimit["IDREFINCREDITOR"] != DBNull.Value)
                                    s.Append(DataCore.GetPartnerName(aDb, Convert.ToInt64(aLimit["IDREFINCREDITOR"])) + "\n");
                            }
                            // SPECREFCREDIT is plain text and has no trailing newline, because the
                            // optional drawdown line adds its own leading newline.
                            s.Append(DataCore.GetString("Limit_SpecRefCredit", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECREFCREDIT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECREFCREDIT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            else
                                s.Append(aLimit["SPECREFCREDIT"].ToString());
                            // The relation is resolved again for the drawdown test: the change
                            // row's earlier value if a row exists, otherwise the limit's current
                            // value. For example, a change row whose ORIGINALNVALUE is DBNull
                            // yields DBNull here even if the limit now has a relation, so no
                            // drawdown line is added.
                            object lRefinPurpRel = aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0 ? aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] : aLimit["IDREFINPURPREL"];
                            // The && stops before Convert.ToInt64 when the value is DBNull, so the
                            // code lookup runs only on a real id.
                            if (lRefinPurpRel != DBNull.Value && DataCore.GetListItemCode(aDb, "C_TC_REFINPREL", Convert.ToInt64(lRefinPurpRel)) == "C_TC_REFINPREL_01")
                            {
                                s.Append("\n");
                                // The drawdown text follows the same rule as the other text
                                // fields: change row first, then the current limit value.
                                s.Append(DataCore.GetString("Limit_SpecOtherDrawdown", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'SPECOTHERDRAWDOWN' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(aShifts.Select("COLUMNNAME = 'SPECOTHERDRAWDOWN' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                                else
                                    s.Append(aLimit["SPECOTHERDRAWDOWN"].ToString());
                            }
                            break;
                        // A single free-text line from SPECFINOBJECT.
                        case "C_TC_PURPOSE_10":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_SpecFinObject", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECFINOBJECT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECFINOBJECT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            else
                                s.Append(aLimit["SPECFINOBJECT"].ToString());
                            break;
                        // A single free-text line from SPECRELAND.
                        case "C_TC_PURPOSE_11":
                            s.Append("\n");
                            s.Append(DataCore.GetString("Limit_SpecReLand", aCodeLanguage) + ":");
                            if (aShifts.Select("COLUMNNAME = 'SPECRELAND' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECRELAND' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            else
                                s.Append(aLimit["SPECRELAND"].ToString());
                            break;
                    }
                }
            }
            else
            {
                // Second branch: the purpose itself has no change row. If the limit has no purpose
                // at all, nothing is gathered and the plain text is returned.
                if (aLimit["IDCREDITPURPOSE"] != DBNull.Value)
                {
                    // The current purpose's code chooses which fields to check. Each case adds
                    // text only when at least one of its own detail fields has a change row, so
                    // changes to fields that belong to another purpose are not shown.
                    switch (DataCore.GetListItemCode(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"])))
                    {
                        // A code without a case here adds nothing, and the plain text is returned.
                        case "C_TC_PURPOSE_01":
                            if (aShifts.Select("COLUMNNAME = 'IDWCFINSPEC' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                // The current purpose name heads the earlier text because, with no
                                // purpose change row, it is also the name the purpose had before.
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_WcFinSpec", aCodeLanguage) + ":");
                                // Only the change row's value is read here, since the enclosing
                                // check guarantees that such a row exists.
                                if (aShifts.Select("COLUMNNAME = 'IDWCFINSPEC' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_WCFINSPEC", Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDWCFINSPEC' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"]), aCodeLanguage));
                            }
                            break;
                        case "C_TC_PURPOSE_02":
                            // A change to either field is enough to enter the block. The unchanged
                            // one is then filled from the limit row, so the pair is always shown
                            // complete.
                            if (aShifts.Select("COLUMNNAME = 'SPECPARTAGRMT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0 || aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_SpecPartAgrmt", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'SPECPARTAGRMT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(aShifts.Select("COLUMNNAME = 'SPECPARTAGRMT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString() + "\n");
                                else
                                    s.Append(aLimit["SPECPARTAGRMT"].ToString() + "\n");
                                s.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                                // The VAT line takes the change row when there is one, else the
                                // current FININCLVAT, exactly as in the first branch.
                                if (aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(DataCore.GetYesNoValue(aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString(), aCodeLanguage));
                                else
                                    s.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                            }
                            break;
                        case "C_TC_PURPOSE_03":
                            // Same rule as the _02 case, with SPECINVEST paired with FININCLVAT.
                            if (aShifts.Select("COLUMNNAME = 'SPECINVEST' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0 || aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_SpecInvest", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'SPECINVEST' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(aShifts.Select("COLUMNNAME = 'SPECINVEST' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString() + "\n");
                                else
                                    s.Append(aLimit["SPECINVEST"].ToString() + "\n");
                                s.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(DataCore.GetYesNoValue(aShifts.Select("COLUMNNAME = 'FININCLVAT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString(), aCodeLanguage));
                                else
                                    s.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                            }
                            break;
                        case "C_TC_PURPOSE_04":
                            // One list field belongs to this purpose, so the block runs only for
                            // its change row and resolves the id against C_TC_SPECFIN.
                            if (aShifts.Select("COLUMNNAME = 'IDSPECFINANCING' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_SpecFinancing", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'IDSPECFINANCING' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                    s.Append(DataCore.GetListItemName(aDb, "C_TC_SPECFIN", Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDSPECFINANCING' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"]), aCodeLanguage));
                            }
                            break;
                        case "C_TC_PURPOSE_05":
                            // A change to either the works text or the SPECRE text triggers the
                            // block. The other field falls back to the limit row.
                            if (aShifts.Select("COLUMNNAME = 'SPECWORKS' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0 || aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_SpecWorks", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'SPECWORKS' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(aShifts.Select("COLUMNNAME = 'SPECWORKS' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString() + "\n");
                                else
                                    s.Append(aLimit["SPECWORKS"].ToString() + "\n");
                                s.Append(DataCore.GetString("Limit_SpecRe", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                                else
                                    s.Append(aLimit["SPECRE"].ToString());
                            }
                            break;
                        case "C_TC_PURPOSE_06":
                            // SPECRE is the only field of this purpose, so its value is read
                            // straight from the change row the condition found.
                            if (aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_SpecRe", aCodeLanguage) + ":");
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECRE' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            }
                            break;
                        case "C_TC_PURPOSE_07":
                            // PURPOSE is the only field here, and its earlier text comes directly
                            // from the matched change row.
                            if (aShifts.Select("COLUMNNAME = 'PURPOSE' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_Purpose", aCodeLanguage) + ":");
                                s.Append(aShifts.Select("COLUMNNAME = 'PURPOSE' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            }
                            break;
                        case "C_TC_PURPOSE_09":
                            // A change to any one of the relation, creditor or credit text
                            // triggers the block. A change row for SPECOTHERDRAWDOWN alone does
                            // not, so such a change is not shown for an unchanged purpose.
                            if (aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0 || aShifts.Select("COLUMNNAME = 'IDREFINCREDITOR' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0 || aShifts.Select("COLUMNNAME = 'SPECREFCREDIT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_RefinPurpRel", aCodeLanguage) + ":");
                                // Inside the block, each of the three fields takes its change row
                                // when present and otherwise the current limit value, so unchanged
                                // fields still show their values.
                                if (aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                {
                                    if (aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                        s.Append(DataCore.GetListItemName(aDb, "C_TC_REFINPREL", Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"]), aCodeLanguage) + "\n");
                                }
                                else
                                {
                                    if (aLimit["IDREFINPURPREL"] != DBNull.Value)
                                        s.Append(DataCore.GetListItemName(aDb, "C_TC_REFINPREL", Convert.ToInt64(aLimit["IDREFINPURPREL"]), aCodeLanguage) + "\n");
                                }
                                s.Append(DataCore.GetString("Limit_RefinCreditor", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'IDREFINCREDITOR' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                {
                                    if (aShifts.Select("COLUMNNAME = 'IDREFINCREDITOR' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] != DBNull.Value)
                                        s.Append(DataCore.GetPartnerName(aDb, Convert.ToInt64(aShifts.Select("COLUMNNAME = 'IDREFINCREDITOR' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"])) + "\n");
                                }
                                else
                                {
                                    if (aLimit["IDREFINCREDITOR"] != DBNull.Value)
                                        s.Append(DataCore.GetPartnerName(aDb, Convert.ToInt64(aLimit["IDREFINCREDITOR"])) + "\n");
                                }
                                s.Append(DataCore.GetString("Limit_SpecRefCredit", aCodeLanguage) + ":");
                                if (aShifts.Select("COLUMNNAME = 'SPECREFCREDIT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                    s.Append(aShifts.Select("COLUMNNAME = 'SPECREFCREDIT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                                else
                                    s.Append(aLimit["SPECREFCREDIT"].ToString());
                                // The same relation rule as in the first branch decides whether
                                // the drawdown line is added: the earlier value when it was
                                // changed, otherwise the current one.
                                object lRefinPurpRel = aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0 ? aShifts.Select("COLUMNNAME = 'IDREFINPURPREL' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALNVALUE"] : aLimit["IDREFINPURPREL"];
                                if (lRefinPurpRel != DBNull.Value && DataCore.GetListItemCode(aDb, "C_TC_REFINPREL", Convert.ToInt64(lRefinPurpRel)) == "C_TC_REFINPREL_01")
                                {
                                    s.Append("\n");
                                    s.Append(DataCore.GetString("Limit_SpecOtherDrawdown", aCodeLanguage) + ":");
                                    if (aShifts.Select("COLUMNNAME = 'SPECOTHERDRAWDOWN' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                                        s.Append(aShifts.Select("COLUMNNAME = 'SPECOTHERDRAWDOWN' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                                    else
                                        s.Append(aLimit["SPECOTHERDRAWDOWN"].ToString());
                                }
                            }
                            break;
                        case "C_TC_PURPOSE_10":
                            // SPECFINOBJECT is the only field of this purpose, and its earlier
                            // text is read from the change row.
                            if (aShifts.Select("COLUMNNAME = 'SPECFINOBJECT' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_SpecFinObject", aCodeLanguage) + ":");
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECFINOBJECT' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            }
                            break;
                        case "C_TC_PURPOSE_11":
                            // SPECRELAND is the only field of this purpose, and its earlier text
                            // is read from the change row.
                            if (aShifts.Select("COLUMNNAME = 'SPECRELAND' AND IDSHIFTTYPE = " + aShiftType.ToString()).Length > 0)
                            {
                                s.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");
                                s.Append(DataCore.GetString("Limit_SpecReLand", aCodeLanguage) + ":");
                                s.Append(aShifts.Select("COLUMNNAME = 'SPECRELAND' AND IDSHIFTTYPE = " + aShiftType.ToString())[0]["ORIGINALSVALUE"].ToString());
                            }
                            break;
                    }
                }
            }
            // Non-empty earlier text selects the long form: GetPurpose called with true, then the
            // marker [N], a newline, and the earlier text inside "(originally: ...)". For example,
            // an earlier purpose named A with code C_TC_PURPOSE_06 and SPECRE originally x gives
            // the GetPurpose text followed by [N], a newline, and (originally: A, a newline, the
            // Limit_SpecRe label, a colon, x and a closing parenthesis). An empty builder returns
            // GetPurpose called with false and nothing appended.
            if (s.Length > 0)
                return GetPurpose(aDb, aLimit, true, aCodeLanguage) + "[N]\n(originally: " + s.ToString() + ")";
            else
                return GetPurpose(aDb, aLimit, false, aCodeLanguage);
        }

    }
}
