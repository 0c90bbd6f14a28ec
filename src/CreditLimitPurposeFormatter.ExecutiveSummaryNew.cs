/*
 * Builds the executive summary section of a credit-limit document held in a
 * CreditLimitPurposeFormatter. It first picks the synopsis and limit documents: the approved
 * versions once the main approval procedure is approved, otherwise the folder's current ones. It
 * then writes the folder header and the synopsis text. Next it emits one terms-and-conditions
 * table per limit row. Each table has two columns of localized labels and #Name# markers, is added
 * from the TAC.TEMPL template at the TAC place mark, and has its markers filled by the class's
 * Get... helpers and DataCore queries. After the loop the template and the place mark are removed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using cz.belletix.db;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {



        /// <summary>
        /// aDocx is both the output document and the formatter whose helper methods compute the
        /// cell texts. aCodeLanguage selects the language for every label from DataCore.GetString
        /// and for the language-aware data queries.
        /// </summary>
        private static void CreateExecutiveSummaryNew(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, CreditLimitPurposeFormatter aDocx, string aCodeLanguage)
        {
            // This one flag decides which copy of both the C_EXEC/001 and C_OLI/001 documents is
            // read, so the synopsis and the limits always come from the same state.
            bool approved = DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure);

            long idDocSynopsis = (approved
                                     ? DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_EXEC/001" )
                                     : DataCore.GetFolderDocumentId( aDb, aIdFolder, false, "C_EXEC/001")
                                  );
            // Wraps the chosen synopsis document; only its Synopsis text is used below.
            isrExecutiveSummary lSynopsis = new isrExecutiveSummary(aDb, idDocSynopsis, aCodeLanguage);

            System.Data.DataTable dt1 = DataCore.GetApprovalProcedureInfo(aDb, aIdApprovalProcedure);
            // Header text is the folder code, then ", ", then the procedure's CREATEDAT and
            // DATECLOSED as short dates joined by " - ", for example "ABC, <created> - <closed>".
            // It reads only Rows[0], so the procedure info must return at least one row.
            string strIdFolder = DataCore.GetFolderCode(aDb, aIdFolder) + ", "
                                 + Format2.DateToStringShortSafe(aDb, dt1.Rows[0]["CREATEDAT"])
                                 + " - " + Format2.DateToStringShortSafe(aDb, dt1.Rows[0]["DATECLOSED"]);
            aDocx.Substitute(new string[] { "ZAP" }, new string[] { strIdFolder });

            // Synopsis
            aDocx.SubstituteText("ANA01", lSynopsis.Synopsis);

            // Same approved/current choice as for the synopsis, applied to the limits document.
            long idOLIDocument = approved
                                     ? DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_OLI/001")
                                     : DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_OLI/001");

            // Each row of this table is one limit. The loop reads the columns PRODUCTCODE,
            // IDPRODUCT, IDDOCUMENTITEM, LIMITTREE, BANKSYSTEM, PRODUCT, COMMITED, LENDING, LAW,
            // LANGUAGE and the Variable fields.
            DataTable limits = DataCore.GetTORTELIXLimits(aDb, idOLIDocument, aCodeLanguage);
            DataTable dtTac;
            // Partner numbers and the booking flag depend only on the procedure, so they are read
            // once here rather than once per limit.
            Dictionary<string, string> dicPartneNums = cz.belletix.ISRCorporateBase.isrEssApprovalFolder.GetPartnerNumsForExport(aDb, aIdApprovalProcedure);
            bool isTaCBooking = cz.belletix.ISRCorporateBase.isrEssApprovalFolder.IsProcedureBookingValue(aDb, aIdApprovalProcedure);
            foreach (DataRow dr in limits.Rows)
            {
                // Rows with these two exact product codes get no table at all.
                if (dr["PRODUCTCODE"].ToString() == "C_TC_P_LC13" ||
                    dr["PRODUCTCODE"].ToString() == "C_TC_P_LC42")
                {
                    /// C_TC_P_LC13 - SBLC_Bonds
                    /// C_TC_P_LC42 - SBLC_loans
                    continue;
                }
                // isFrame controls three things: the extra Variable row, loading dtTacProducts,
                // and the frame-specific DrawingAs and Amount texts.
                bool isFrame = DataCore.IsProductInCategory(aDb, Convert.ToInt64(dr["IDPRODUCT"]), "FRAME");
                long limitId = Convert.ToInt64(dr["IDDOCUMENTITEM"]);
                // nastavení layoutu TaC
                dtTac = new DataTable("TAC");
                dtTac.Columns.Add("prvni");
                dtTac.Columns.Add("druhy");
                // When old conditions apply, a row with a literal localized "Yes" is inserted
                // after LimitType. It has no marker, so no substitution targets it.
                bool isOldConditions = DataCore.OldConditions(aDb, limitId);
                DataTable dtPartners = AssignedPartners(DataCore.GetLimitPartners(aDb, limitId));
                DataTable dtSignedPartners = DataCore.GetSignedPartners(aDb, limitId);
                string strPartners = string.Empty;
                // Joins the assigned partners as "number name" with " + ", for example "123 Alpha
                // + 456 Beta". The dictionary indexer throws KeyNotFoundException if a partner id
                // has no exported number.
                foreach (DataRow dr1 in dtPartners.Rows)
                {
                    if (strPartners.Length > 0) strPartners += " + ";
                    strPartners += dicPartneNums[dr1["IDPARTNER"].ToString()] + " " + dr1["PARTNERNAME"].ToString();
                }
                // Co-signers are appended by name only, without partner numbers.
                if (dtSignedPartners.Rows.Count > 0)
                {
                    strPartners += " (Co-signer: ";
                    foreach (DataRow dr1 in dtSignedPartners.Rows)
                    {
                        strPartners += dr1["PARTNERNAME"].ToString() + ", ";
                    }
                    // Strips the trailing ", " left by the loop, so "Gamma, Delta, " becomes
                    // "Gamma, Delta" before ")". The result then reads, for example, "123 Alpha
                    // (Co-signer: Gamma, Delta)".
                    strPartners = strPartners.TrimEnd(new char[] { ' ', ',' });
                    strPartners += ")";
                }

                // FX/Derivatives limits get a shorter layout: a Product row instead of
                // CommittedUncommitted/DrawingAs/DrawdownDetails, an MTMLoss row, and no pricing,
                // fee, repayment, conditions-precedent or documentation rows. The marker names
                // written here must match the keys substituted in the matching branch below, so
                // add or remove rows in both places together.
                if (dr["LIMITTREE"].ToString() == "FX/Derivatives")
                {
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Borrower", aCodeLanguage), "#Borrower#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("LimitType", aCodeLanguage), "#LimitType#" });
                    if (isOldConditions) dtTac.Rows.Add(new object[] { DataCore.GetString("OldConditions", aCodeLanguage), DataCore.GetString("Yes", aCodeLanguage) });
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
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Borrower", aCodeLanguage), "#Borrower#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("LimitType", aCodeLanguage), "#LimitType#" });
                    if (isOldConditions) dtTac.Rows.Add(new object[] { DataCore.GetString("OldConditions", aCodeLanguage), DataCore.GetString("Yes", aCodeLanguage) });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("System", aCodeLanguage), "#System#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("CommittedUncommitted", aCodeLanguage), "#CommittedUncommitted#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("DrawingAs", aCodeLanguage), "#DrawingAs#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("DrawdownDetails", aCodeLanguage), "#DrawdownDetails#" });
                    dtTac.Rows.Add(new object[] { DataCore.GetString("Amount", aCodeLanguage), "#Amount#" });
                    // The Variable row exists only for frame limits, which matches the frame
                    // branch below that fills #Variable#.
                    if (isFrame) dtTac.Rows.Add(new object[] { DataCore.GetString("Variable", aCodeLanguage), "#Variable#" });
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

                // The substitutions below run after this limit's table is added and before the
                // next one, so the same marker names are reused for every limit.
                aDocx.AddTable("TAC.TEMPL", "TAC", dtTac);
                aDocx.AddText("TAC", "");

                // Stays null for non-frame limits; the attribute, collateral and drawing helpers
                // then receive null instead of a products table.
                DataTable dtTacProducts = null;
                if (isFrame) dtTacProducts = DataCore.GetDrawingProductsNew(aDb, limitId, aCodeLanguage);
                if (dr["LIMITTREE"].ToString() == "FX/Derivatives")
                {
                    aDocx.SubstituteText("Borrower", strPartners);
                    aDocx.SubstituteText("LimitType", "FX/Derivatives");
                    aDocx.SubstituteText("System", dr["BANKSYSTEM"].ToString());
                    aDocx.SubstituteText("Product", dr["PRODUCT"].ToString());
                    // Non-frame amount text: the booking flag picks the booking-face variant,
                    // otherwise the plain one. Both are the R variants, as in the non-frame branch
                    // below.
                    aDocx.SubstituteText("Amount", isTaCBooking ? LimitNewForExportTaCBookingFaceR(aDb, dr) : LimitNewForExportTaCR(aDb, dr));
                    aDocx.SubstituteText("Purpose", GetPurpose(aDb, dr, false, aCodeLanguage));
                    // AvailabilityPeriod and FinalMaturity use the same attribute-group codes here
                    // as in the other branch, so both layouts show the same text for these rows.
                    aDocx.SubstituteText("AvailabilityPeriod", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_3005','C_TC_3017'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("FinalMaturity", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_2001'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("Collateral", GetLimitCollateralsNew(aDb, dtTacProducts, DataCore.GetLimitCollateralsTbl(aDb, limitId), aCodeLanguage, limitId));
                    aDocx.SubstituteText("Covenants", GetLimitCovenantsNew(aDb, DataCore.GetLimitCovenants(aDb, limitId, aCodeLanguage), dtPartners, aCodeLanguage));
                    aDocx.SubstituteText("MTMLoss", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_7002'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    // Other conditions use their own group query and are passed null for the
                    // products table, even for frame limits.
                    aDocx.SubstituteText("OtherConditions", GetLimitAttributesNew(aDb, null, DataCore.GetOthAttrGroups(aDb, limitId, aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    // The lending flag text from the limit row is combined with the deviations
                    // listed for the limit.
                    aDocx.SubstituteText("LendingPolicyDeviations", GetLendingPolicyDeviations(dr["LENDING"].ToString(), DataCore.GetLendingPolicyDeviations(aDb, limitId, aCodeLanguage)));
                }
                else
                {
                    aDocx.SubstituteText("Borrower", strPartners);
                    aDocx.SubstituteText("LimitType", dr["LIMITTREE"].ToString());
                    aDocx.SubstituteText("System", dr["BANKSYSTEM"].ToString());
                    // COMMITED is written as stored, without localization.
                    aDocx.SubstituteText("CommittedUncommitted", dr["COMMITED"].ToString());

                    if (isFrame)
                    {
                        aDocx.SubstituteText("DrawingAs", GetFrameDrawingAsNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_3018'", aCodeLanguage), aCodeLanguage));
                        // Frame amount: the non-R amount text (booking-face or plain, by the
                        // booking flag) is passed with the frame's drawing products to
                        // GetFrameAmount.
                        aDocx.SubstituteText("Amount", GetFrameAmount(aDb, dtTacProducts, isTaCBooking ? LimitNewForExportTaCBookingFace(aDb, dr) : LimitNewForExportTaC(aDb, dr)));
                        // Writes the Variable text. When IdVariable, compared as a string, equals
                        // the id of list code C_TC_VAR2 in list C_TC_VARIABLE, a newline and
                        // VariableDescr are appended; otherwise nothing is appended. The id lookup
                        // runs once per frame limit.
                        aDocx.SubstituteText("Variable", dr["Variable"].ToString() +(dr["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb,"C_TC_VARIABLE","C_TC_VAR2").ToString()) ? "\n"+ dr["VariableDescr"].ToString() : ""));
                    }
                    else
                    {
                        // Non-frame limits show their product name as DrawingAs.
                        aDocx.SubstituteText("DrawingAs", dr["PRODUCT"].ToString());
                        aDocx.SubstituteText("Amount", isTaCBooking ? LimitNewForExportTaCBookingFaceR(aDb, dr) : LimitNewForExportTaCR(aDb, dr));
                    }
                    // This and the later calls with two quoted code lists use the
                    // GetLimitAttrGroupsNew overload taking a second list. Each list is written as
                    // single-quoted codes separated by commas, and the exact spelling and quoting
                    // must be kept.
                    aDocx.SubstituteText("DrawdownDetails", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_3','C_TC_4'", "'C_TC_3005'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("Purpose", GetPurpose(aDb, dr, false, aCodeLanguage));
                    aDocx.SubstituteText("RepaymentPrincipal", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_2'", "'C_TC_2001'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("RepaymentInterest", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_6004'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("AvailabilityPeriod", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_3005','C_TC_3017'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("FinalMaturity", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_2001'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    // Pricing and OtherFees both start from the C_TC_5 group but pass different
                    // second lists. Changing one list can move attributes between the two rows.
                    aDocx.SubstituteText("Pricing", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_5'", "'C_TC_6004','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5004','C_TC_5005','C_TC_5006','C_TC_5007','C_TC_5008','C_TC_5009','C_TC_5010','C_TC_5011','C_TC_5012','C_TC_5013','C_TC_5014','C_TC_5015','C_TC_5016','C_TC_5017','C_TC_5018','C_TC_5019'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("BGPricing", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_5007','C_TC_5008','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    // FlatFee and AdministrationFee come from fields on the limit row via
                    // GetFeeStringForExport, not from attribute groups.
                    aDocx.SubstituteText("FlatFee", DataCore.GetFeeStringForExport("FlatFee", dr, false));
                    // Frame status here is tested on the PRODUCT text equal to "Frame", not on
                    // isFrame, so the two tests can disagree for a product in the FRAME category
                    // with another name.
                    aDocx.SubstituteText("CommittmentFee", dr["PRODUCT"].ToString() == "Frame" ? GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_5001','C_TC_5002'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId) : DataCore.GetFeeStringForExport("CommittmentFee", dr, false)); // For normal products are CC in own fields
                    aDocx.SubstituteText("AdministrationFee", DataCore.GetFeeStringForExport("AdministrationFee", dr, false));
                    aDocx.SubstituteText("OtherFees", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_5'", "'C_TC_5007','C_TC_5008','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010','C_TC_6001','C_TC_6002','C_TC_6003','C_TC_6004','C_TC_6005','C_TC_6006','C_TC_6007'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("Collateral", GetLimitCollateralsNew(aDb, dtTacProducts, DataCore.GetLimitCollateralsTbl(aDb, limitId), aCodeLanguage, limitId));
                    aDocx.SubstituteText("ConditionsPrecedent", GetLimitAttributesNew(aDb, dtTacProducts, DataCore.GetLimitAttrGroupsNew(aDb, limitId, "'C_TC_1'", "'XXX'", aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("Covenants", GetLimitCovenantsNew(aDb, DataCore.GetLimitCovenants(aDb, limitId, aCodeLanguage), dtPartners, aCodeLanguage));
                    // Labels and values are joined with no separator of their own; only ", "
                    // between the law and language parts is added here.
                    aDocx.SubstituteText("Documentation", DataCore.GetString("Law", aCodeLanguage) + dr["LAW"].ToString() + ", " +
                      DataCore.GetString("Language", aCodeLanguage) + dr["LANGUAGE"].ToString());
                    aDocx.SubstituteText("OtherConditions", GetLimitAttributesNew(aDb, null, DataCore.GetOthAttrGroups(aDb, limitId, aCodeLanguage), dtPartners, dicPartneNums, aCodeLanguage, limitId));
                    aDocx.SubstituteText("LendingPolicyDeviations", GetLendingPolicyDeviations(dr["LENDING"].ToString(), DataCore.GetLendingPolicyDeviations(aDb, limitId, aCodeLanguage)));
                }
            }

            // Runs once after all limits. With no rows, or all rows skipped, the template and mark
            // are still removed, so the section then has no table.
            aDocx.DeleteTableTemplate("TAC.TEMPL");
            aDocx.DeletePlaceMark("TAC");
        }
    }
}
