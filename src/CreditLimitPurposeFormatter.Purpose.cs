/*
 * Builds a localized, multi-line text that describes a credit limit's purpose from one data row.
 * The purpose ID in IDCREDITPURPOSE is resolved twice against the C_TC_PURPOSE list: once for its
 * display name, which forms the first line, and once for its code, which chooses the
 * purpose-specific label:value pairs that follow. Labels come from DataCore.GetString in
 * aCodeLanguage, list-backed values from GetListItemName, and VAT flags from GetYesNoValue. When
 * aBold is true, a [TACb] prefix is written in front of most labels.
 */
using cz.belletix.db;
using System;
using System.Data;
using System.Text;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {
        /// <summary>
        /// Appends to a single StringBuilder and returns its text. A row without a purpose gives an
        /// empty string. A purpose code that no case handles gives only the name line, ending in
        /// "\n".
        /// </summary>
        private static string GetPurpose( DBLib aDb, DataRow aLimit, bool aBold, string aCodeLanguage)
        {
            StringBuilder lReturn = new StringBuilder();
            // The check must come before either lookup, because Convert.ToInt64 on DBNull.Value
            // throws InvalidCastException.
            if (aLimit["IDCREDITPURPOSE"] != DBNull.Value)
            {
                if (aBold) lReturn.Append("[TACb]");
                // The trailing "\n" starts the detail lines on a new line after the purpose name.
                lReturn.Append(DataCore.GetListItemName(aDb, "C_TC_PURPOSE", Convert.ToInt64(aLimit["IDCREDITPURPOSE"]), aCodeLanguage) + "\n");

                // The branch depends on the item's code string, not on its numeric ID, so a second
                // lookup of the same ID is needed here.
                switch (DataCore.GetListItemCode(aDb, "C_TC_PURPOSE", System.Convert.ToInt64(aLimit["IDCREDITPURPOSE"])))
                {
                    case "C_TC_PURPOSE_01":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_WcFinSpec", aCodeLanguage) + ":");
                        // A null IDWCFINSPEC leaves the label and colon with nothing after them.
                        // The check also keeps Convert.ToInt64 from seeing DBNull.
                        if (aLimit["IDWCFINSPEC"] != DBNull.Value) lReturn.Append(DataCore.GetListItemName(aDb, "C_TC_WCFINSPEC", Convert.ToInt64(aLimit["IDWCFINSPEC"]), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_02":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecPartAgrmt", aCodeLanguage) + ":");
                        // Free-text columns are added with ToString(). A DBNull value gives an
                        // empty string rather than throwing, so the label still appears.
                        lReturn.Append(aLimit["SPECPARTAGRMT"].ToString() + "\n");
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        // FININCLVAT is passed to GetYesNoValue as its string form, which turns it
                        // into localized text.
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_03":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecInvest", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["SPECINVEST"].ToString() + "\n");
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_04":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecFinancing", aCodeLanguage) + ":");
                        // The "\n" below is added whether or not the value is present, so the VAT
                        // label always starts its own line.
                        if (aLimit["IDSPECFINANCING"] != DBNull.Value) lReturn.Append(DataCore.GetListItemName(aDb, "C_TC_SPECFIN", Convert.ToInt64(aLimit["IDSPECFINANCING"]), aCodeLanguage));
                        lReturn.Append("\n");
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_05":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecWorks", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["SPECWORKS"].ToString() + "\n");
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecRe", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["SPECRE"].ToString());
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_06":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecRe", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["SPECRE"].ToString());
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_07":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_Purpose", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["PURPOSE"].ToString());
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_09":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_RefinPurpRel", aCodeLanguage) + ":");
                        if (aLimit["IDREFINPURPREL"] != DBNull.Value) lReturn.Append(DataCore.GetListItemName(aDb, "C_TC_REFINPREL", Convert.ToInt64(aLimit["IDREFINPURPREL"]), aCodeLanguage));
                        lReturn.Append("\n");
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_RefinCreditor", aCodeLanguage) + ":");
                        // The creditor ID is resolved with GetPartnerName instead of a list
                        // lookup, and it gets no language argument.
                        if (aLimit["IDREFINCREDITOR"] != DBNull.Value) lReturn.Append(DataCore.GetPartnerName(aDb, Convert.ToInt64(aLimit["IDREFINCREDITOR"])));
                        lReturn.Append("\n");
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecRefCredit", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["SPECREFCREDIT"].ToString());
                        // The && short-circuits, so a null IDREFINPURPREL skips the code lookup
                        // and its Convert call. Only the C_TC_REFINPREL_01 relation adds the
                        // SPECOTHERDRAWDOWN line.
                        if (aLimit["IDREFINPURPREL"] != DBNull.Value && DataCore.GetListItemCode(aDb, "C_TC_REFINPREL", System.Convert.ToInt64(aLimit["IDREFINPURPREL"])) == "C_TC_REFINPREL_01")
                        {
                            // The newline comes before the extra pair rather than after
                            // SPECREFCREDIT, so without it the text ends on the credit value.
                            lReturn.Append("\n");
                            if (aBold) lReturn.Append("[TACb]");
                            lReturn.Append(DataCore.GetString("Limit_SpecOtherDrawdown", aCodeLanguage) + ":");
                            lReturn.Append(aLimit["SPECOTHERDRAWDOWN"].ToString());
                        }
                        break;
                    case "C_TC_PURPOSE_10":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecFinObject", aCodeLanguage) + ":");
                        // This case writes one pair and no VAT flag.
                        lReturn.Append(aLimit["SPECFINOBJECT"].ToString());
                        break;
                    case "C_TC_PURPOSE_11":
                    // Both codes fall through to the same output: the SPECRELAND text followed by
                    // the VAT pair.
                    case "C_TC_PURPOSE_11_N":
                        if (aBold) lReturn.Append("[TACb]");
                        lReturn.Append(DataCore.GetString("Limit_SpecReLand", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["SPECRELAND"].ToString());
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_12":
                        // This case writes only the VAT pair, with no bold prefix.
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                    case "C_TC_PURPOSE_15":
                        // SPECREBUILD is written without a bold prefix and is followed directly by
                        // the VAT label.
                        lReturn.Append(DataCore.GetString("Limit_SpecReBuild", aCodeLanguage) + ":");
                        lReturn.Append(aLimit["SPECREBUILD"].ToString());
                        lReturn.Append(DataCore.GetString("Limit_FinInclVat", aCodeLanguage) + ":");
                        lReturn.Append(DataCore.GetYesNoValue(aLimit["FININCLVAT"].ToString(), aCodeLanguage));
                        break;
                }
            }

            // Every handled case ends after its last value with no trailing newline. A row with no
            // purpose returns an empty string.
            return lReturn.ToString();
        }


    }
}
