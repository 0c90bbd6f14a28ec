/*
 * Builds the executive-summary part of a credit-limit export for one approval procedure. It writes
 * a header line and the synopsis into aDocx, then adds one terms table per limit.
 * CreateExecutiveSummaryBigShift first decides whether to read the approved documents or the
 * current folder documents. For each limit row it assembles a borrower line, inserts a table of
 * label and placeholder rows from the TAC.TEMPL template at the TAC place mark, and then fills
 * those placeholders through SubstituteText. For most fields DataCore is asked whether type-1
 * shifts exist: if so, a Shift formatter writes the new value between [TACb] and [N] followed by
 * the original value, and if not, a plain formatter writes the current value. The template and
 * place mark are removed only after the last limit, so every table has to be produced inside the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using cz.belletix.db;
using cz.belletix.ISRCorporateBase;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {
        /// <summary>
        /// Fills aDocx for the given folder and approval procedure. The local flag selects which
        /// co-signer label is used and is passed to the fee formatting. aCodeLanguage drives every
        /// label lookup through DataCore.GetString and every list-item name. Preconditions: the
        /// procedure info query must return at least one row, and every assigned partner that is
        /// not shifted must have an entry in the partner-number dictionary, otherwise indexing
        /// throws.
        /// </summary>
        private static void CreateExecutiveSummaryBigShift(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, CreditLimitPurposeFormatter aDocx, bool local, string aCodeLanguage)
        {
            // This one flag decides the document source for both the executive summary and the
            // limits document below. An approved procedure reads the document ids tied to that
            // procedure, and an unapproved one reads the folder's current document ids.
            Boolean bIsApproved = DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure);
            // The same document code is resolved in two ways depending on approval state. The
            // resulting id feeds the isrExecutiveSummary constructor, whose Synopsis fills the
            // ANA01 mark.
            long lIdExecutiveSummaryDocument = bIsApproved ? DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_EXEC/001") : DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_EXEC/001");
            isrExecutiveSummary ExecSum = new isrExecutiveSummary(aDb, lIdExecutiveSummaryDocument, aCodeLanguage);
            // Only the first row of this table is read, so an empty result throws
            // IndexOutOfRangeException on the next line.
            DataTable dtAPrpInfo = DataCore.GetApprovalProcedureInfo(aDb, aIdApprovalProcedure);
            // Header text takes the form "code, created - closed". For example, folder code F1
            // with the two dates formatted short gives "F1, <created> - <closed>".
            // DateToStringShortSafe is applied to both columns, including a possibly empty closing
            // date.
            String sFolderCode = DataCore.GetFolderCode(aDb, aIdFolder) + ", " + Format2.DateToStringShortSafe(aDb, dtAPrpInfo.Rows[0]["CREATEDAT"]) + " - " + Format2.DateToStringShortSafe(aDb, dtAPrpInfo.Rows[0]["DATECLOSED"]);
            // Substitute takes parallel arrays of keys and values. Here only the ZAP mark is
            // replaced, before any limit tables exist.
            aDocx.Substitute(new String[] { "ZAP" }, new String[] { sFolderCode });
            aDocx.SubstituteText("ANA01", ExecSum.Synopsis);
            // limity
            DataTable dtLimits = DataCore.GetTORTELIXLimits(aDb, bIsApproved ? DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_OLI/001") : DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_OLI/001"), aCodeLanguage);
            // A new table instance is assigned to this variable on every iteration, so no rows
            // carry over from one limit to the next.
            DataTable dtTac;
            // Maps a partner id, as a string, to the partner number used in the borrower line and
            // in the plain attribute formatters. It is computed once per procedure and shared by
            // every limit.
            Dictionary<String, String> dPartners = isrEssApprovalFolder.GetPartnerNumsForExport(aDb, aIdApprovalProcedure);
            // Chooses, once for all limits, whether amounts are formatted by
            // LimitNewForExportTaCBookingFace or by LimitNewForExportTaC.
            Boolean bIsBookingValue = isrEssApprovalFolder.IsProcedureBookingValue(aDb, aIdApprovalProcedure);
            foreach (DataRow drLimit in dtLimits.Rows)
            {
                // Limits with either of these two product codes produce no table at all; the loop
                // moves straight to the next row.
                if (drLimit["PRODUCTCODE"].ToString() == "C_TC_P_LC13" || drLimit["PRODUCTCODE"].ToString() == "C_TC_P_LC42")
                    continue;
                // A limit in the FRAME category adds a Variable row, uses drawing products, and
                // takes the frame-specific DrawingAs, Amount and CommittmentFee paths further
                // down.
                Boolean bIsFrame = DataCore.IsProductInCategory(aDb, Convert.ToInt64(drLimit["IDPRODUCT"]), "FRAME");
                // Every per-limit query below is keyed by this document item id.
                long lIdDocumentItem = Convert.ToInt64(drLimit["IDDOCUMENTITEM"]);
                dtTac = new DataTable("TAC");
                // The two columns hold the localized label and either a placeholder or, for the
                // old-conditions row, a literal value.
                dtTac.Columns.Add("prvni");
                dtTac.Columns.Add("druhy");
                // When true, an extra row with the localized "Yes" is inserted right after
                // LimitType. No substitution is needed for it.
                Boolean bOldConds = DataCore.OldConditions(aDb, lIdDocumentItem);
                // Assigned partners are the base list for the borrower line. The same table is
                // also passed to every attribute and covenant formatter.
                DataTable dtPartners = AssignedPartners(DataCore.GetLimitPartners(aDb, lIdDocumentItem));
                // Partner shift rows are checked here by IDSHIFTTYPE and IDSHIFTRELTYPE. They are
                // also handed to GetShiftLimitAttributes.
                DataTable dtPartnerShifts = DataCore.GetShiftLimitPartner(aDb, lIdDocumentItem);
                // Each row here adds one name inside the co-signer bracket appended after the
                // borrowers.
                DataTable dtMainSigners = DataCore.GetSignedPartners(aDb, lIdDocumentItem);
                String sBorrower = String.Empty; //"(Co-signer: A, B, C, D)"
                // Partners are joined with " + ". For example, A and B give "numA A + numB B". A
                // partner with a matching shift row of type 1 and relation 11 is instead written
                // as "[TACb]NUM NAME[N]", taking its number from the partner row rather than from
                // dPartners.
                foreach (DataRow drPartner in dtPartners.Rows)
                {
                    if (sBorrower.Length > 0) sBorrower += " + ";
                    // The filter string is built by concatenating the partner id, so IDPARTNER has
                    // to be numeric for DataTable.Select to parse it.
                    if (dtPartnerShifts.Select("IDPARTNER = " + drPartner["IDPARTNER"].ToString() + " AND IDSHIFTTYPE = 1 AND IDSHIFTRELTYPE = 11").Length > 0)
                        sBorrower += "[TACb]" + drPartner["NUM"].ToString() + " " + drPartner["PARTNERNAME"].ToString() + "[N]";
                    else sBorrower += dPartners[drPartner["IDPARTNER"].ToString()] + " " + drPartner["PARTNERNAME"].ToString();
                }
                // Shift rows of type 1 with relation 12 are appended as "[TACb]Deleted[N] (name)".
                // They follow all assigned partners, and their name comes from the PARTNER column
                // of the shift row.
                foreach (DataRow drPartner in dtPartnerShifts.Select("IDSHIFTTYPE = 1 AND IDSHIFTRELTYPE = 12"))
                {
                    if (sBorrower.Length > 0) sBorrower += " + ";
                    sBorrower += "[TACb]Deleted[N] (" + drPartner["PARTNER"].ToString() + ")";
                }
                // The bracket is appended only when at least one signer exists, so a limit without
                // signers ends directly after the last borrower.
                if (dtMainSigners.Rows.Count > 0)
                {
                    // The local flag chooses between the English label and the local-language
                    // label. Both labels end in a colon and a space.
                    if (!local)
                        sBorrower += " (Co-signer: ";
                    else
                        sBorrower += " (nečerpající spoludlužník: ";
                    foreach (DataRow drPartner in dtMainSigners.Rows)
                    {
                        sBorrower += drPartner["PARTNERNAME"].ToString() + ", ";
                    }
                    // Removes the separator left after the last name. For example, " (Co-signer:
                    // A, B, " becomes " (Co-signer: A, B" before the closing bracket is added.
                    // Trailing spaces or commas inside the last name would also be removed.
                    sBorrower = sBorrower.TrimEnd(new char[] { ' ', ',' });
                    sBorrower += ")";
                }
                // The FX/Derivatives layout has a Product row and an MTMLoss row. It has no
                // CommittedUncommitted, drawing, repayment, pricing, fee, conditions-precedent or
                // documentation rows. The same test at the fill step below must pick the matching
                // branch.
                if (drLimit["LIMITTREE"].ToString() == "FX/Derivatives")
                {
                    // The second column holds a placeholder of the form #Key#. The fill step for
                    // this layout passes each of these keys to SubstituteText.
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Borrower", aCodeLanguage), "#Borrower#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("LimitType", aCodeLanguage), "#LimitType#" });
                    if (bOldConds)
                        dtTac.Rows.Add(new object[] { DataCore.GetString("OldConditions", aCodeLanguage), DataCore.GetString("Yes", aCodeLanguage) });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("System", aCodeLanguage), "#System#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Product", aCodeLanguage), "#Product#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Amount", aCodeLanguage), "#Amount#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Purpose", aCodeLanguage), "#Purpose#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("AvailabilityPeriod", aCodeLanguage), "#AvailabilityPeriod#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("FinalMaturity", aCodeLanguage), "#FinalMaturity#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Collateral", aCodeLanguage), "#Collateral#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Covenants", aCodeLanguage), "#Covenants#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("MTMLoss", aCodeLanguage), "#MTMLoss#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("OtherConditions", aCodeLanguage), "#OtherConditions#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("LendingPolicyDeviations", aCodeLanguage), "#LendingPolicyDeviations#" });
                }
                else
                {
                    // This general layout has every row of the FX one except Product and MTMLoss,
                    // plus the repayment, pricing, fee, documentation and other rows. Each key
                    // here has a matching SubstituteText call in the else branch below.
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Borrower", aCodeLanguage), "#Borrower#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("LimitType", aCodeLanguage), "#LimitType#" });
                    if (bOldConds)
                        dtTac.Rows.Add(new object[] { DataCore.GetString("OldConditions", aCodeLanguage), DataCore.GetString("Yes", aCodeLanguage) });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("System", aCodeLanguage), "#System#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("CommittedUncommitted", aCodeLanguage), "#CommittedUncommitted#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("DrawingAs", aCodeLanguage), "#DrawingAs#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("DrawdownDetails", aCodeLanguage), "#DrawdownDetails#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Amount", aCodeLanguage), "#Amount#" });
                    // The Variable row exists only for frame limits. Its placeholder is filled
                    // only in the frame branch of the fill step, so these two conditions must stay
                    // in step.
                    if (bIsFrame)
                        dtTac.Rows.Add(new object[] { DataCore.GetString("Variable", aCodeLanguage), "#Variable#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Purpose", aCodeLanguage), "#Purpose#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("RepaymentPrincipal", aCodeLanguage), "#RepaymentPrincipal#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("RepaymentInterest", aCodeLanguage), "#RepaymentInterest#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("AvailabilityPeriod", aCodeLanguage), "#AvailabilityPeriod#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("FinalMaturity", aCodeLanguage), "#FinalMaturity#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Pricing", aCodeLanguage), "#Pricing#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("BGPricing", aCodeLanguage), "#BGPricing#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("FlatFee", aCodeLanguage), "#FlatFee#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("CommittmentFee", aCodeLanguage), "#CommittmentFee#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("AdministrationFee", aCodeLanguage), "#AdministrationFee#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("OtherFees", aCodeLanguage), "#OtherFees#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Collateral", aCodeLanguage), "#Collateral#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("ConditionsPrecedent", aCodeLanguage), "#ConditionsPrecedent#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Covenants", aCodeLanguage), "#Covenants#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Documentation", aCodeLanguage), "#Documentation#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("OtherConditions", aCodeLanguage), "#OtherConditions#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("LendingPolicyDeviations", aCodeLanguage), "#LendingPolicyDeviations#" });
                }
                // Inserts this limit's table from the TAC.TEMPL template at the TAC mark. The
                // SubstituteText calls that follow in the same iteration use the keys of the rows
                // just added.
                aDocx.AddTable("TAC.TEMPL", "TAC", dtTac);
                // An empty text follows each table at the same mark, so consecutive limit tables
                // are separated.
                aDocx.AddText("TAC", "");
                // Shifted-property rows are fetched under two key columns and merged into one
                // table. Each later Select of COLUMNNAME with IDSHIFTTYPE = 1 therefore searches
                // both sets.
                DataTable dtShifts = DataCore.GetShiftProperty(aDb, "ID_CORPLIMITPROPERTY", lIdDocumentItem);
                dtShifts.Merge(DataCore.GetShiftProperty(aDb, "ID_VALUE", lIdDocumentItem));
                // These holders receive out parameters. Each GetLimitAttrGroupsShifts2,
                // collaterals or covenants call overwrites them, so a formatter only sees the
                // tables from the call just before it.
                DataTable dtLimitCovenantsShifts = null;
                DataTable dtLimitCollateralsShifts = null;
                DataTable dtLimitAttrGroupsTimes = null;
                DataTable dtLimitAttrGroupsLawAndLang = null;
                DataTable dtLimitAttrGroupsFees = null;
                DataTable dtSubLimitShifts = DataCore.GetSubLimitShifts(aDb, lIdDocumentItem, aCodeLanguage);
                DataTable dtProducts = null;
                // Drawing products are loaded only for frame limits. In every other case the
                // formatters receive null for dtProducts.
                if (bIsFrame)
                    dtProducts = DataCore.GetDrawingProducts(aDb, lIdDocumentItem, aCodeLanguage);
                // The limit tree decides which fill path runs. It must match the layout test
                // above, or placeholders will be left unfilled or filled with no matching row.
                if (drLimit["LIMITTREE"].ToString() == "FX/Derivatives")
                {
                    // Collapses a doubled word that can appear when joined names repeat it. For
                    // example, "Alpha Group Group" becomes "Alpha Group".
                    aDocx.SubstituteText("Borrower", sBorrower.Replace("Group Group", "Group"));
                    // When the limit tree was shifted, the current tree is marked and the original
                    // is shown by looking up ORIGINALNVALUE in the C_TC_LIMITTREE list. Only the
                    // first matching shift row is used.
                    if (dtShifts.Select("COLUMNNAME = 'IDLIMITTREE' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("LimitType", "[TACb]" + drLimit["LIMITTREE"].ToString() + "[N] (originally " + DataCore.GetListItemName(aDb, "C_TC_LIMITTREE", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLIMITTREE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ")");
                    else
                        aDocx.SubstituteText("LimitType", "FX/Derivatives");
                    // A shifted bank system is written as the fixed word "System" with the
                    // original list name from MIDAS_TS. An unshifted system leaves the cell empty
                    // rather than naming the current system.
                    if (dtShifts.Select("COLUMNNAME = 'IDBANKSYSTEM' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("System", "[TACb]System[N] (originally " + DataCore.GetListItemName(aDb, "MIDAS_TS", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDBANKSYSTEM' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ")");
                    else
                        aDocx.SubstituteText("System", "");
                    // A shifted product shows the current PRODUCT column marked, and the original
                    // is resolved through the C_TC_PG_1 list.
                    if (dtShifts.Select("COLUMNNAME = 'IDPRODUCT' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("Product", "[TACb]" + drLimit["PRODUCT"].ToString() + "[N] (originally " + DataCore.GetListItemName(aDb, "C_TC_PG_1", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDPRODUCT' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ")");
                    else
                        aDocx.SubstituteText("Product", drLimit["PRODUCT"].ToString());
                    // The inner statement has no braces, so the final else pairs with this outer
                    // if. When neither BOOKING_NEW nor IDLIMITCURRENCY is shifted, the plain
                    // amount is written. Otherwise the original part combines a shifted or current
                    // amount with a shifted or current currency. Example: only the currency
                    // shifted, with booking 1000 and original currency id 5, gives "(originally 1
                    // 000-style formatted 1000, code of id 5)".
                    if (dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0 || dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1").Length > 0)
                        if (dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0 && dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1").Length > 0)
                            aDocx.SubstituteText("Amount", "[TACb]" + (bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit)) + "[N] (originally " + Format2.NumberToString(aDb, dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]) + ", " + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"])) + ")");
                        else if (dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0)
                            aDocx.SubstituteText("Amount", "[TACb]" + (bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit)) + "[N] (originally " + Format2.NumberToString(aDb, dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]) + ", " + drLimit["LIMITCURRENCY"].ToString() + ")");
                        else
                            aDocx.SubstituteText("Amount", "[TACb]" + (bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit)) + "[N] (originally " + Format2.NumberToString(aDb, drLimit["BOOKING_NEW"]) + ", " + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"])) + ")");
                    else
                        aDocx.SubstituteText("Amount", bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit));
                    // GetShiftPurpose receives the merged shift table and shift type 1, and
                    // handles both the shifted and unshifted cases itself, so no plain fallback is
                    // called here.
                    aDocx.SubstituteText("Purpose", GetShiftPurpose(aDb, drLimit, dtShifts, 1, aCodeLanguage));
                    // This pattern repeats for each attribute-group field. The shift query both
                    // reports whether shifts exist and fills the out tables. On true,
                    // GetShiftLimitAttributes uses those tables together with dtPartnerShifts; on
                    // false, GetLimitAttributes uses dPartners. The code list has to be the same
                    // in the shift query and in GetLimitAttrGroups.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_3005','C_TC_3017'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("AvailabilityPeriod", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_3005','C_TC_3017'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("AvailabilityPeriod", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_3005','C_TC_3017'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_2001'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("FinalMaturity", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_2001'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("FinalMaturity", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_2001'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // Collaterals follow the same split. The shift query fills the collateral
                    // shifts plus the law-and-language and fees out tables, and the shift
                    // formatter consumes them.
                    if (DataCore.GetLimitCollateralsShifts2(aDb, lIdDocumentItem, 1, out dtLimitCollateralsShifts, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("Collateral", GetShiftLimitCollaterals(aDb, dtProducts, DataCore.GetLimitCollateralsTbl(aDb, lIdDocumentItem), dtLimitCollateralsShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("Collateral", GetLimitCollaterals(aDb, dtProducts, DataCore.GetLimitCollateralsTbl(aDb, lIdDocumentItem), aCodeLanguage, lIdDocumentItem));
                    // Covenant shifts return only the covenant shifts table and the fees table.
                    // The covenant formatters take no product table.
                    if (DataCore.GetLimitCovenantsShifts2(aDb, lIdDocumentItem, 1, aCodeLanguage, out dtLimitCovenantsShifts, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("Covenants", GetShiftLimitCovenants(aDb, DataCore.GetLimitCovenants(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, dtLimitCovenantsShifts, dtLimitAttrGroupsFees, aCodeLanguage));
                    else
                        aDocx.SubstituteText("Covenants", GetLimitCovenants(aDb, DataCore.GetLimitCovenants(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, aCodeLanguage));
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_7002'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("MTMLoss", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_7002'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("MTMLoss", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_7002'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // OtherConditions uses GetOthAttrGroups and passes null in place of products,
                    // even for frame limits. The shift query is given a second code list of 'XXX'.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_OT1'", "'XXX'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("OtherConditions", GetShiftLimitAttributes(aDb, null, DataCore.GetOthAttrGroups(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("OtherConditions", GetLimitAttributes(aDb, null, DataCore.GetOthAttrGroups(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // Deviations come from the LENDING column of the limit together with
                    // DataCore's deviation rows. This field has no shift check.
                    aDocx.SubstituteText("LendingPolicyDeviations", GetLendingPolicyDeviations(drLimit["LENDING"].ToString(), DataCore.GetLendingPolicyDeviations(aDb, lIdDocumentItem, aCodeLanguage)));
                }
                else
                {
                    // The general path fills the same Borrower, LimitType and System keys as the
                    // FX path. For these three, only the unshifted LimitType text differs.
                    aDocx.SubstituteText("Borrower", sBorrower.Replace("Group Group", "Group"));
                    if (dtShifts.Select("COLUMNNAME = 'IDLIMITTREE' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("LimitType", "[TACb]" + drLimit["LIMITTREE"].ToString() + "[N] (originally " + DataCore.GetListItemName(aDb, "C_TC_LIMITTREE", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLIMITTREE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ")");
                    else
                        aDocx.SubstituteText("LimitType", drLimit["LIMITTREE"].ToString());
                    if (dtShifts.Select("COLUMNNAME = 'IDBANKSYSTEM' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("System", "[TACb]System[N] (originally " + DataCore.GetListItemName(aDb, "MIDAS_TS", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDBANKSYSTEM' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ")");
                    else
                        aDocx.SubstituteText("System", "");
                    // Commitment status follows the same marked-current and original pattern, with
                    // the original name taken from the C_TC_COMMITED list.
                    if (dtShifts.Select("COLUMNNAME = 'IDCOMMITED' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("CommittedUncommitted", "[TACb]" + drLimit["COMMITED"].ToString() + "[N] (originally " + DataCore.GetListItemName(aDb, "C_TC_COMMITED", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDCOMMITED' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ")");
                    else
                        aDocx.SubstituteText("CommittedUncommitted", drLimit["COMMITED"].ToString());
                    // Frame limits describe drawing and amount from sub-limit shifts and drawing
                    // products. Other limits use the product column and the amount logic shared
                    // with the FX path.
                    if (bIsFrame)
                    {
                        DataTable dtSubLimitShiftsFrame = DataCore.GetSubLimitShifts(aDb, lIdDocumentItem, aCodeLanguage);
                        // The boolean result is not checked here. The out tables it fills are
                        // passed straight to GetShiftFrameDrawingAs together with the C_TC_3018
                        // groups.
                        DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_3018'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees);
                        aDocx.SubstituteText("DrawingAs", GetShiftFrameDrawingAs(aDb, dtProducts, dtSubLimitShiftsFrame, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_3018'", aCodeLanguage), dtLimitAttrGroupsTimes, dtLimitAttrGroupsFees, aCodeLanguage));
                        // A DBNull BOOKING_NEW is passed as 0.0. The formatter also receives the
                        // currency text, the limit row and the merged shifts.
                        aDocx.SubstituteText("Amount", GetShiftFrameAmount(aDb, dtProducts, dtSubLimitShiftsFrame, drLimit["BOOKING_NEW"] != DBNull.Value ? Convert.ToDouble(drLimit["BOOKING_NEW"]) : 0.0, drLimit["LIMITCURRENCY"].ToString(), drLimit, dtShifts));
                        // VARIABLEDESCR is appended on a new line only when IDVARIABLE equals the
                        // id of the C_TC_VAR2 item in the C_TC_VARIABLE list. Both sides are
                        // compared as strings. For example, ids "7" and 7 match, and the
                        // description follows.
                        aDocx.SubstituteText("Variable", drLimit["VARIABLE"].ToString() + (drLimit["IDVARIABLE"].ToString() == DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString() ? "\n" + drLimit["VARIABLEDESCR"].ToString() : ""));
                    }
                    else
                    {
                        // For non-frame limits the DrawingAs cell shows the product, marked with
                        // its original C_TC_PG_1 name when the product was shifted.
                        if (dtShifts.Select("COLUMNNAME = 'IDPRODUCT' AND IDSHIFTTYPE = 1").Length > 0)
                            aDocx.SubstituteText("DrawingAs", "[TACb]" + drLimit["PRODUCT"].ToString() + "[N] (originally " + DataCore.GetListItemName(aDb, "C_TC_PG_1", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDPRODUCT' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ")");
                        else
                            aDocx.SubstituteText("DrawingAs", drLimit["PRODUCT"].ToString());
                        // This is the same dangling-else structure as the FX amount. The last else
                        // belongs to the outer if and applies when neither the amount nor the
                        // currency was shifted.
                        if (dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0 || dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1").Length > 0)
                            if (dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0 && dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1").Length > 0)
                                aDocx.SubstituteText("Amount", "[TACb]" + (bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit)) + "[N] (originally " + Format2.NumberToString(aDb, dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]) + ", " + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"])) + ")");
                            else if (dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1").Length > 0)
                                aDocx.SubstituteText("Amount", "[TACb]" + (bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit)) + "[N] (originally " + Format2.NumberToString(aDb, dtShifts.Select("COLUMNNAME = 'BOOKING_NEW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]) + ", " + drLimit["LIMITCURRENCY"].ToString() + ")");
                            else
                                aDocx.SubstituteText("Amount", "[TACb]" + (bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit)) + "[N] (originally " + Format2.NumberToString(aDb, drLimit["BOOKING_NEW"]) + ", " + DataCore.GetCurrencyCode(aDb, Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLIMITCURRENCY' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"])) + ")");
                        else
                            aDocx.SubstituteText("Amount", bIsBookingValue ? LimitNewForExportTaCBookingFace(aDb, drLimit) : LimitNewForExportTaC(aDb, drLimit));
                    }
                    // This is the first use of the two-list form: group codes 'C_TC_3','C_TC_4'
                    // plus a second list 'C_TC_3005'. The same pair is repeated in the
                    // GetLimitAttrGroups call of either branch.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_3','C_TC_4'", "'C_TC_3005'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("DrawdownDetails", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_3','C_TC_4'", "'C_TC_3005'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("DrawdownDetails", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_3','C_TC_4'", "'C_TC_3005'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    aDocx.SubstituteText("Purpose", GetShiftPurpose(aDb, drLimit, dtShifts, 1, aCodeLanguage));
                    // The repayment principal groups are selected by 'C_TC_2' with 'C_TC_2001' as
                    // the second list. That same code is queried separately for FinalMaturity
                    // further down.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_2'", "'C_TC_2001'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("RepaymentPrincipal", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_2'", "'C_TC_2001'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("RepaymentPrincipal", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_2'", "'C_TC_2001'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_6004'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("RepaymentInterest", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_6004'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("RepaymentInterest", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_6004'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // AvailabilityPeriod and FinalMaturity use the same calls as in the FX path,
                    // so both layouts show these two fields identically.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_3005','C_TC_3017'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("AvailabilityPeriod", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_3005','C_TC_3017'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("AvailabilityPeriod", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_3005','C_TC_3017'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_2001'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("FinalMaturity", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_2001'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("FinalMaturity", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_2001'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // Pricing passes a long second list of codes, identical in the shift check and
                    // in both group fetches. Editing one copy without the others would make the
                    // shift check and the rendered groups disagree.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_5'", "'C_TC_6004','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5004','C_TC_5005','C_TC_5006','C_TC_5007','C_TC_5008','C_TC_5009','C_TC_5010','C_TC_5011','C_TC_5012','C_TC_5013','C_TC_5014','C_TC_5015','C_TC_5016','C_TC_5017','C_TC_5018','C_TC_5019'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("Pricing", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5'", "'C_TC_6004','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5004','C_TC_5005','C_TC_5006','C_TC_5007','C_TC_5008','C_TC_5009','C_TC_5010','C_TC_5011','C_TC_5012','C_TC_5013','C_TC_5014','C_TC_5015','C_TC_5016','C_TC_5017','C_TC_5018','C_TC_5019'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("Pricing", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5'", "'C_TC_6004','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5004','C_TC_5005','C_TC_5006','C_TC_5007','C_TC_5008','C_TC_5009','C_TC_5010','C_TC_5011','C_TC_5012','C_TC_5013','C_TC_5014','C_TC_5015','C_TC_5016','C_TC_5017','C_TC_5018','C_TC_5019'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // BGPricing selects seven specific codes directly, with no second list.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_5007','C_TC_5008','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("BGPricing", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5007','C_TC_5008','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("BGPricing", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5007','C_TC_5008','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // The current fee text comes from GetFeeStringForExport with the local flag.
                    // The original value is taken as a string from ORIGINALSVALUE, not from a list
                    // lookup.
                    if (dtShifts.Select("COLUMNNAME = 'PROCESSINGFEE' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("FlatFee", "[TACb]" + DataCore.GetFeeStringForExport("FlatFee", drLimit, local) + "[N] (originally " + dtShifts.Select("COLUMNNAME = 'PROCESSINGFEE' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() + ")");
                    else
                        aDocx.SubstituteText("FlatFee", DataCore.GetFeeStringForExport("FlatFee", drLimit, local));
                    // For frame limits the commitment fee comes from the 'C_TC_5001','C_TC_5002'
                    // attribute groups. Otherwise it comes from the COMMITEMENTFEE column with its
                    // string shift.
                    if (bIsFrame)
                    {
                        if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_5001','C_TC_5002'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                            aDocx.SubstituteText("CommittmentFee", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5001','C_TC_5002'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                        else
                            aDocx.SubstituteText("CommittmentFee", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5001','C_TC_5002'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    }
                    else
                    {
                        if (dtShifts.Select("COLUMNNAME = 'COMMITEMENTFEE' AND IDSHIFTTYPE = 1").Length > 0)
                            aDocx.SubstituteText("CommittmentFee", "[TACb]" + drLimit["COMMITEMENTFEE"].ToString() + "[N] (originally " + dtShifts.Select("COLUMNNAME = 'COMMITEMENTFEE' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() + ")");
                        else
                            aDocx.SubstituteText("CommittmentFee", drLimit["COMMITEMENTFEE"].ToString());
                    }
                    // The administration fee follows the flat-fee pattern, with
                    // GetFeeStringForExport under the AdministrationFee key.
                    if (dtShifts.Select("COLUMNNAME = 'ADMINISTRATIONFEE' AND IDSHIFTTYPE = 1").Length > 0)
                        aDocx.SubstituteText("AdministrationFee", "[TACb]" + DataCore.GetFeeStringForExport("AdministrationFee", drLimit, local) + "[N] (originally " + dtShifts.Select("COLUMNNAME = 'ADMINISTRATIONFEE' AND IDSHIFTTYPE = 1")[0]["ORIGINALSVALUE"].ToString() + ")");
                    else
                        aDocx.SubstituteText("AdministrationFee", DataCore.GetFeeStringForExport("AdministrationFee", drLimit, local));
                    // OtherFees uses group 'C_TC_5' with a second list that includes the codes
                    // already shown under BGPricing and the commitment fee, plus the 6001 to 6007
                    // codes.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_5'", "'C_TC_5007','C_TC_5008','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010','C_TC_6001','C_TC_6002','C_TC_6003','C_TC_6004','C_TC_6005','C_TC_6006','C_TC_6007'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("OtherFees", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5'", "'C_TC_5007','C_TC_5008','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010','C_TC_6001','C_TC_6002','C_TC_6003','C_TC_6004','C_TC_6005','C_TC_6006','C_TC_6007'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("OtherFees", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_5'", "'C_TC_5007','C_TC_5008','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010','C_TC_6001','C_TC_6002','C_TC_6003','C_TC_6004','C_TC_6005','C_TC_6006','C_TC_6007'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // The same collateral split as the FX path. Here dtProducts is non-null only
                    // for frame limits.
                    if (DataCore.GetLimitCollateralsShifts2(aDb, lIdDocumentItem, 1, out dtLimitCollateralsShifts, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("Collateral", GetShiftLimitCollaterals(aDb, dtProducts, DataCore.GetLimitCollateralsTbl(aDb, lIdDocumentItem), dtLimitCollateralsShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("Collateral", GetLimitCollaterals(aDb, dtProducts, DataCore.GetLimitCollateralsTbl(aDb, lIdDocumentItem), aCodeLanguage, lIdDocumentItem));
                    // Conditions precedent use group 'C_TC_1' with 'XXX' as the second list, in
                    // the same two-list form as OtherConditions.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_1'", "'XXX'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("ConditionsPrecedent", GetShiftLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_1'", "'XXX'", aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("ConditionsPrecedent", GetLimitAttributes(aDb, dtProducts, DataCore.GetLimitAttrGroups(aDb, lIdDocumentItem, "'C_TC_1'", "'XXX'", aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    if (DataCore.GetLimitCovenantsShifts2(aDb, lIdDocumentItem, 1, aCodeLanguage, out dtLimitCovenantsShifts, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("Covenants", GetShiftLimitCovenants(aDb, DataCore.GetLimitCovenants(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, dtLimitCovenantsShifts, dtLimitAttrGroupsFees, aCodeLanguage));
                    else
                        aDocx.SubstituteText("Covenants", GetLimitCovenants(aDb, DataCore.GetLimitCovenants(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, aCodeLanguage));
                    // Documentation is written as "<Law label><law>, <Language label><language>".
                    // When either id was shifted, the current pair is marked and an "(originally
                    // …)" part follows. In that part only the shifted item is replaced by its
                    // original list name from C_LAW or C_LANG.
                    if (dtShifts.Select("COLUMNNAME = 'IDLAW' AND IDSHIFTTYPE = 1").Length > 0 || dtShifts.Select("COLUMNNAME = 'IDLANGUAGE' AND IDSHIFTTYPE = 1").Length > 0)
                    {
                        // The opening part always shows both current values. The branches below
                        // add only the original part.
                        String str = "[TACb]" + DataCore.GetString("Law", aCodeLanguage) + drLimit["LAW"].ToString() + ", " + DataCore.GetString("Language", aCodeLanguage) + drLimit["LANGUAGE"].ToString() + "[N] (originally ";
                        // Example: only the language shifted, with current law L1, current
                        // language EN and original language id 3. The text becomes "[TACb]Law L1,
                        // Language EN[N] (originally Law L1, Language <name of id 3>)", with the
                        // labels taken from GetString.
                        if (dtShifts.Select("COLUMNNAME = 'IDLAW' AND IDSHIFTTYPE = 1").Length > 0 && dtShifts.Select("COLUMNNAME = 'IDLANGUAGE' AND IDSHIFTTYPE = 1").Length > 0)
                            str += DataCore.GetString("Law", aCodeLanguage) + DataCore.GetListItemName(aDb, "C_LAW", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLAW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ", " + DataCore.GetString("Language", aCodeLanguage) + DataCore.GetListItemName(aDb, "C_LANG", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLANGUAGE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage);
                        else if (dtShifts.Select("COLUMNNAME = 'IDLAW' AND IDSHIFTTYPE = 1").Length > 0)
                            str += DataCore.GetString("Law", aCodeLanguage) + DataCore.GetListItemName(aDb, "C_LAW", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLAW' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage) + ", " + DataCore.GetString("Language", aCodeLanguage) + drLimit["LANGUAGE"].ToString();
                        else
                            str += DataCore.GetString("Law", aCodeLanguage) + drLimit["LAW"].ToString() + ", " + DataCore.GetString("Language", aCodeLanguage) + DataCore.GetListItemName(aDb, "C_LANG", Convert.ToInt64(dtShifts.Select("COLUMNNAME = 'IDLANGUAGE' AND IDSHIFTTYPE = 1")[0]["ORIGINALNVALUE"]), aCodeLanguage);
                        // The closing bracket is added after whichever branch ran, so each variant
                        // ends the same way.
                        str += ")";
                        aDocx.SubstituteText("Documentation", str);
                    }
                    else
                        aDocx.SubstituteText("Documentation", DataCore.GetString("Law", aCodeLanguage) + drLimit["LAW"].ToString() + ", " + DataCore.GetString("Language", aCodeLanguage) + drLimit["LANGUAGE"].ToString());
                    // OtherConditions repeats the FX logic exactly, with null products and
                    // GetOthAttrGroups.
                    if (DataCore.GetLimitAttrGroupsShifts2(aDb, lIdDocumentItem, "'C_TC_OT1'", "'XXX'", 1, aCodeLanguage, out dtLimitAttrGroupsTimes, out dtLimitAttrGroupsLawAndLang, out dtLimitAttrGroupsFees))
                        aDocx.SubstituteText("OtherConditions", GetShiftLimitAttributes(aDb, null, DataCore.GetOthAttrGroups(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, dtLimitAttrGroupsTimes, dtPartnerShifts, dtLimitAttrGroupsLawAndLang, dtLimitAttrGroupsFees, aCodeLanguage, lIdDocumentItem));
                    else
                        aDocx.SubstituteText("OtherConditions", GetLimitAttributes(aDb, null, DataCore.GetOthAttrGroups(aDb, lIdDocumentItem, aCodeLanguage), dtPartners, dPartners, aCodeLanguage, lIdDocumentItem));
                    // This is the final substitution for a general-layout limit. After it, the
                    // loop continues with the next limit row.
                    aDocx.SubstituteText("LendingPolicyDeviations", GetLendingPolicyDeviations(drLimit["LENDING"].ToString(), DataCore.GetLendingPolicyDeviations(aDb, lIdDocumentItem, aCodeLanguage)));
                }
            }
            // Removing the template after the loop keeps it available to every AddTable call. If
            // it were removed inside the loop, the second limit would find no template.
            aDocx.DeleteTableTemplate("TAC.TEMPL");
            // The place mark is removed last, after every table and separator has been inserted at
            // it.
            aDocx.DeletePlaceMark("TAC");
        }
    }
}
