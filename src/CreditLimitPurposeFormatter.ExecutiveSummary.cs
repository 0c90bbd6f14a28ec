/*
 * Builds the executive-summary part of a credit-limit document by filling named placeholders in a
 * document template, aDocx, with data read through DataCore and the isrExecutiveSummary and
 * isrEssApprovalFolder helpers. CreateExecutiveSummary writes the header text and the synopsis. It
 * then adds one terms-and-conditions table per limit row, with a short FX/Derivatives layout or a
 * longer general one, and fills that table's markers before moving to the next limit.
 * FillExecutiveSummaryPart fills the strategy, rating and portfolio texts, lists group members,
 * adds one questionnaire table per track-record item, and then hands over to FillRorwaTables. Both
 * methods pick the approved document version or the current one in the same way.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Data;
using System.Linq;
using cz.belletix.db;
using cz.belletix.ISRCorporateBase;
using System.Data.OleDb;

using RB.Isor.Common.Pdf;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {
        /// <summary>
        /// Static entry point that writes the ZAP and ANA01 placeholders and the TAC tables. The
        /// local flag only switches the co-signer label and is passed through to the fee
        /// formatting. aCodeLanguage selects the label texts returned by DataCore.GetString and the
        /// language of the data rows.
        /// </summary>
        private static void CreateExecutiveSummary(cz.belletix.db.DBLib aDb, long aIdFolder, long aIdApprovalProcedure, CreditLimitPurposeFormatter aDocx, bool local, string aCodeLanguage) {
            //selects the last approved version or the current version
            bool isMPProcedureApproved = DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure);
            // When the main approval procedure is approved, the summary is read from the document
            // tied to that procedure; otherwise the folder's current C_EXEC/001 document is used.
            // The same choice is made again below for the limit document C_OLI/001, so both
            // sources come from the same state.
            long idExecutiveSummaryDocument = (isMPProcedureApproved ?
                DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_EXEC/001") :
                DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_EXEC/001"));
            // es supplies the Synopsis text; the other summary texts are read from a separate
            // instance in FillExecutiveSummaryPart.
            isrExecutiveSummary es = new isrExecutiveSummary(aDb, idExecutiveSummaryDocument, aCodeLanguage);
            // Only the first row is read, so GetApprovalProcedureInfo must return at least one
            // row, or Rows[0] throws.
            DataTable dtApprovalInfo = DataCore.GetApprovalProcedureInfo(aDb, aIdApprovalProcedure);

            // Example: folder code F1, with CREATEDAT and DATECLOSED formatted as d1 and d2, gives
            // "F1, d1 - d2". Each date goes through DateToStringShortSafe.
            string idText = DataCore.GetFolderCode(aDb, aIdFolder) + ", " + Format2.DateToStringShortSafe(aDb, dtApprovalInfo.Rows[0]["CREATEDAT"]) + " - " + Format2.DateToStringShortSafe(aDb, dtApprovalInfo.Rows[0]["DATECLOSED"]);

            // The array-based Substitute overload lets several markers be passed at once; only ZAP
            // is passed here.
            aDocx.Substitute(new string[] { "ZAP" }, new string[] { idText });

            // The synopsis is written before the limit loop and does not depend on any limit row.
            aDocx.SubstituteText("ANA01", es.Synopsis);

            //create TAC from ZALVOLOR_ZÁPIS_LIMITU_xxxxxxx
            DataTable limits = DataCore.GetTORTELIXLimits(aDb,
                isMPProcedureApproved ?
                DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_OLI/001"):
                DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_OLI/001"), aCodeLanguage);
            // The table is declared outside the loop but a new instance is created for each limit,
            // so no rows carry over from one limit to the next.
            DataTable tac;
            //retrieve Partner.Number per IdPartner (SZ ČKA)
            Dictionary<string, string> PartnerNums =  isrEssApprovalFolder.GetPartnerNumsForExport(aDb, aIdApprovalProcedure);
            // Fixed once per procedure. It chooses between the booking-face and the plain amount
            // formatter for every limit's Amount cell.
            bool bking = isrEssApprovalFolder.IsProcedureBookingValue(aDb, aIdApprovalProcedure);
            // One TAC table is added and filled for each remaining limit row, in the order
            // GetTORTELIXLimits returns them.
            foreach (DataRow limitrow in limits.Rows) {
                // Rows with these two product codes get no table and no substitutions. The
                // comparison is exact and case-sensitive.
                if (// LC13, LC42
                    limitrow["PRODUCTCODE"].ToString() == "C_TC_P_LC13" ||
                    limitrow["PRODUCTCODE"].ToString() == "C_TC_P_LC42") {
                    continue;
                }

                // A FRAME product adds the Variable row, loads drawing products and switches
                // DrawingAs and Amount to the frame formatters.
                bool isFrameProduct = DataCore.IsProductInCategory(aDb, Convert.ToInt64(limitrow["IDPRODUCT"]), "FRAME");
                // This item id is the key for every per-limit query below: partners, attributes,
                // collaterals, covenants and deviations.
                long idDocumentItem = Convert.ToInt64(limitrow["IDDOCUMENTITEM"]);
                
                // The table name and the two columns hold the label text and either a #Name#
                // marker or a literal value. Markers are later replaced by SubstituteText using
                // the same name without the hashes.
                tac = new DataTable("TAC");
                tac.Columns.Add("prvni");
                tac.Columns.Add("druhy");

                // When true, an extra OldConditions row with the localized Yes is inserted as a
                // literal, not as a marker.
                bool oldConditions = DataCore.OldConditions(aDb, idDocumentItem);

                //check Spoludluznici
                DataTable limitPartners = AssignedPartners(DataCore.GetLimitPartners(aDb, idDocumentItem));
                // Partners returned here are appended to the Borrower text in brackets, after the
                // borrowers themselves.
                DataTable signedPartners = DataCore.GetSignedPartners(aDb, idDocumentItem);

                // Starts empty so that no " + " separator is written before the first borrower.
                string strBorrower = string.Empty;
                // Each borrower becomes "number name". Example: partners 101 Alpha and 102 Beta
                // give "101 Alpha + 102 Beta".
                foreach(DataRow limitPartner in limitPartners.Rows) {
                    if (strBorrower.Length > 0)
                        strBorrower += " + ";
                    // The partner number comes from PartnerNums, keyed by the IDPARTNER text. The
                    // name comes straight from the row.
                    strBorrower += PartnerNums[limitPartner["IDPARTNER"].ToString()] + " "
                        + limitPartner["PARTNERNAME"].ToString();
                }
                // With no signed partners, no bracket is added at all.
                if (signedPartners.Rows.Count>0) {
                    // The English label is used when local is false, and the local-language label
                    // otherwise.
                    if (!local)
                        strBorrower += " (Co-signer: ";
                    else
                        strBorrower += " (nečerpající spoludlužník: ";

                    // Each name is followed by ", ". The trailing separator is removed right after
                    // the loop.
                    foreach (DataRow row in signedPartners.Rows) {
                        strBorrower += row["PARTNERNAME"].ToString() + ", ";
                    }
                    // Example: " (Co-signer: Gamma, Delta, " becomes " (Co-signer: Gamma, Delta".
                    // TrimEnd removes every trailing space and comma, not just the last pair.
                    strBorrower = strBorrower.TrimEnd(new char[] { ' ', ',' });

                    // The closing bracket is added only after trimming, so it is never removed.
                    strBorrower += ")";
                }
                

                // The exact LIMITTREE text FX/Derivatives picks the shorter row layout. The same
                // test is repeated below to choose the matching substitutions, so the two branches
                // must stay in step.
                if (limitrow["LIMITTREE"].ToString() == "FX/Derivatives") {
                    // 13.5.2019 - 2.2.18.1 tbl FX/Derivatives
                    
                    tac.Rows.Add(DataCore.GetString("Borrower", aCodeLanguage), "#Borrower#");
                    // The FX layout has no committed, drawing, repayment, pricing, fee,
                    // conditions-precedent or documentation rows. Instead it has Product and
                    // MTMLoss.
                    tac.Rows.Add(DataCore.GetString("LimitType", aCodeLanguage), "#LimitType#");
                    // This row is placed between LimitType and System in both layouts.
                    if (oldConditions)
                        tac.Rows.Add(DataCore.GetString("OldConditions", aCodeLanguage), DataCore.GetString("Yes", aCodeLanguage));
                    tac.Rows.Add(DataCore.GetString("System", aCodeLanguage), "#System#");
                    tac.Rows.Add(DataCore.GetString("Product", aCodeLanguage), "#Product#");
                    tac.Rows.Add(DataCore.GetString("Amount", aCodeLanguage), "#Amount#");
                    tac.Rows.Add(DataCore.GetString("Purpose", aCodeLanguage), "#Purpose#");
                    tac.Rows.Add(DataCore.GetString("AvailabilityPeriod", aCodeLanguage), "#AvailabilityPeriod#");
                    tac.Rows.Add(DataCore.GetString("FinalMaturity", aCodeLanguage), "#FinalMaturity#");
                    tac.Rows.Add(DataCore.GetString("Collateral", aCodeLanguage), "#Collateral#");
                    tac.Rows.Add(DataCore.GetString("Covenants", aCodeLanguage), "#Covenants#");
                    tac.Rows.Add(DataCore.GetString("MTMLoss", aCodeLanguage), "#MTMLoss#");
                    tac.Rows.Add(DataCore.GetString("OtherConditions", aCodeLanguage), "#OtherConditions#");
                    tac.Rows.Add(DataCore.GetString("LendingPolicyDeviations", aCodeLanguage), "#LendingPolicyDeviations#");

                } else { 

                    // The general layout starts with the same three rows as the FX layout, then
                    // adds the drawing, repayment, pricing and fee rows.
                    tac.Rows.Add(DataCore.GetString("Borrower", aCodeLanguage), "#Borrower#");
                    tac.Rows.Add(DataCore.GetString("LimitType", aCodeLanguage), "#LimitType#");
                    if (oldConditions)
                        tac.Rows.Add(DataCore.GetString("OldConditions", aCodeLanguage), DataCore.GetString("Yes", aCodeLanguage));
                    tac.Rows.Add(DataCore.GetString("System", aCodeLanguage), "#System#");
                    // Each marker added here needs a matching SubstituteText call in the non-FX
                    // branch below; otherwise the marker text is left in the document.
                    tac.Rows.Add(DataCore.GetString("CommittedUncommitted", aCodeLanguage), "#CommittedUncommitted#");
                    // Filled below from the frame drawing formatter for FRAME products, and from
                    // the PRODUCT column otherwise.
                    tac.Rows.Add(DataCore.GetString("DrawingAs", aCodeLanguage), "#DrawingAs#");
                    tac.Rows.Add(DataCore.GetString("DrawdownDetails", aCodeLanguage), "#DrawdownDetails#");
                    tac.Rows.Add(DataCore.GetString("Amount", aCodeLanguage), "#Amount#");
                    // 29.12.2017 - 1.38 - Variable sazby (rámce)
                    if(isFrameProduct)
                        tac.Rows.Add(DataCore.GetString("Variable", aCodeLanguage), "#Variable#");
                    tac.Rows.Add(DataCore.GetString("Purpose", aCodeLanguage), "#Purpose#");
                    tac.Rows.Add(DataCore.GetString("RepaymentPrincipal", aCodeLanguage), "#RepaymentPrincipal#");
                    tac.Rows.Add(DataCore.GetString("RepaymentInterest", aCodeLanguage), "#RepaymentInterest#");
                    tac.Rows.Add(DataCore.GetString("AvailabilityPeriod", aCodeLanguage), "#AvailabilityPeriod#");
                    tac.Rows.Add(DataCore.GetString("FinalMaturity", aCodeLanguage), "#FinalMaturity#");
                    tac.Rows.Add(DataCore.GetString("Pricing", aCodeLanguage), "#Pricing#");
                    tac.Rows.Add(DataCore.GetString("BGPricing", aCodeLanguage), "#BGPricing#");
                    tac.Rows.Add(DataCore.GetString("FlatFee", aCodeLanguage), "#FlatFee#");
                    tac.Rows.Add(DataCore.GetString("CommittmentFee", aCodeLanguage), "#CommittmentFee#");
                    tac.Rows.Add(DataCore.GetString("AdministrationFee", aCodeLanguage), "#AdministrationFee#");
                    tac.Rows.Add(DataCore.GetString("OtherFees", aCodeLanguage), "#OtherFees#");
                    tac.Rows.Add(DataCore.GetString("Collateral", aCodeLanguage), "#Collateral#");
                    tac.Rows.Add(DataCore.GetString("ConditionsPrecedent", aCodeLanguage), "#ConditionsPrecedent#");
                    tac.Rows.Add(DataCore.GetString("Covenants", aCodeLanguage), "#Covenants#");
                    tac.Rows.Add(DataCore.GetString("Documentation", aCodeLanguage), "#Documentation#");
                    tac.Rows.Add(DataCore.GetString("OtherConditions", aCodeLanguage), "#OtherConditions#");
                    tac.Rows.Add(DataCore.GetString("LendingPolicyDeviations", aCodeLanguage), "#LendingPolicyDeviations#");
                }
                // Inserts a copy of the TAC.TEMPL template table filled from tac at the TAC
                // placemark. All copies carry the same marker names, so each one is filled before
                // the loop adds the next.
                aDocx.AddTable("TAC.TEMPL", "TAC", tac);
                // Adds empty text at the placemark after each table, which appears to separate
                // consecutive limit tables.
                aDocx.AddText("TAC", "");

                // Stays null for non-frame limits. The attribute, collateral and frame formatters
                // below receive either this null or the loaded table.
                DataTable drawingProducts = null;
                if (isFrameProduct)
                    drawingProducts = DataCore.GetDrawingProducts(aDb, idDocumentItem, aCodeLanguage);

                // Tab H11 - TORTELIX LIMIT CREATE 6560091692 Platí od 1.5.2019
                if (limitrow["LIMITTREE"].ToString() == "FX/Derivatives") {
                    // Collapses a doubled word, so "Alpha Group Group" becomes "Alpha Group". Any
                    // other text is left as it is.
                    aDocx.SubstituteText("Borrower",
                                         strBorrower.Replace("Group Group", "Group")
                                         );
                    // In this branch the limit type is written as the fixed text, which equals
                    // LIMITTREE here anyway.
                    aDocx.SubstituteText("LimitType", "FX/Derivatives");
                    aDocx.SubstituteText("System",
                                         limitrow["BANKSYSTEM"].ToString());
                    aDocx.SubstituteText("Product",
                                         limitrow["PRODUCT"].ToString());

                    // bking decides which amount formatter is used. Both formatters take the same
                    // limit row.
                    aDocx.SubstituteText("Amount",
                            bking ?
                            LimitNewForExportTaCBookingFaceR(aDb, limitrow) :
                            LimitNewForExportTaCR(aDb, limitrow)
                    );

                    aDocx.SubstituteText("Purpose",
                                         GetPurpose(aDb, limitrow, false, aCodeLanguage));

                    // The code list is passed as one quoted, comma-separated literal. The same
                    // pair C_TC_3005 and C_TC_3017 also feeds AvailabilityPeriod in the general
                    // layout.
                    aDocx.SubstituteText("AvailabilityPeriod",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_3005','C_TC_3017'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    // C_TC_2001 feeds FinalMaturity in both layouts.
                    aDocx.SubstituteText("FinalMaturity",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_2001'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    // The collateral rows are read per item and formatted with the drawing
                    // products, which are null for non-frame limits.
                    aDocx.SubstituteText("Collateral",
                                         GetLimitCollaterals(aDb, drawingProducts, 
                                                             DataCore.GetLimitCollateralsTbl(aDb, 
                                                                                             idDocumentItem),
                                                             aCodeLanguage,
                                                             idDocumentItem
                                                            )
                                        );

                    // Covenants are read per item and formatted together with the borrower
                    // partners, in the same way in both layouts.
                    aDocx.SubstituteText("Covenants",
                                         GetLimitCovenants(aDb, DataCore.GetLimitCovenants(aDb, idDocumentItem, aCodeLanguage),
                                                             limitPartners,
                                                             aCodeLanguage)
                                       );

                    // The MTMLoss row exists only in the FX layout, so only this branch fills it,
                    // from code C_TC_7002.
                    aDocx.SubstituteText("MTMLoss",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_7002'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    // Drawing products are passed as null here, so other conditions are formatted
                    // without them even for frame limits.
                    aDocx.SubstituteText("OtherConditions",
                                         GetLimitAttributes(aDb, null, DataCore.GetOthAttrGroups(aDb,
                                                                                                 idDocumentItem,
                                                                                                 aCodeLanguage),
                                                            limitPartners,
                                                            PartnerNums,
                                                            aCodeLanguage,
                                                            idDocumentItem)
                                        );

                    // Combines the LENDING column text with the item's deviation rows through
                    // GetLendingPolicyDeviations.
                    aDocx.SubstituteText("LendingPolicyDeviations", GetLendingPolicyDeviations(limitrow["LENDING"].ToString(), DataCore.GetLendingPolicyDeviations(aDb, idDocumentItem, aCodeLanguage)));

                } else {
                    // The general branch fills the same Borrower text, built once per limit above.
                    aDocx.SubstituteText("Borrower",
                                         strBorrower.Replace("Group Group", "Group")
                                         );
                    // Here the LIMITTREE value itself is written as the limit type.
                    aDocx.SubstituteText("LimitType",
                                         limitrow["LIMITTREE"].ToString());
                    aDocx.SubstituteText("System",
                                         limitrow["BANKSYSTEM"].ToString());
                    //takhle to je ve specifikaci ZALVOLOR_ZÁPIS_LIMITU_2342275754.doc
                    aDocx.SubstituteText("CommittedUncommitted",
                                         limitrow["COMMITED"].ToString());

                    // The isFrameProduct flag decides this block as well as the Variable row
                    // above, so the row and its substitution stay paired.
                    if (isFrameProduct) {
                        // Frame drawing is formatted from the drawing products and the C_TC_3018
                        // attribute groups.
                        aDocx.SubstituteText("DrawingAs",
                                             GetFrameDrawingAs(aDb,
                                                               drawingProducts,
                                                               DataCore.GetLimitAttrGroups(aDb, idDocumentItem, "'C_TC_3018'", aCodeLanguage),
                                                               aCodeLanguage));

                        // The frame amount wraps the same booking-face or plain amount string used
                        // for non-frame limits, combined with the drawing products.
                        aDocx.SubstituteText("Amount",
                            bking ?
                            GetFrameAmount(aDb, drawingProducts, LimitNewForExportTaCBookingFaceR(aDb, limitrow)) :
                            GetFrameAmount(aDb, drawingProducts, LimitNewForExportTaCR(aDb, limitrow))
                        );

                        // 29.12.2017 - 1.38 - Variable sazby (rámce)
                        aDocx.SubstituteText("Variable",
                                             limitrow["Variable"].ToString() +
                                             (limitrow["IdVariable"].ToString().Equals(DataCore.GetIdListByCode(aDb, "C_TC_VARIABLE", "C_TC_VAR2").ToString()) ? "\n" + limitrow["VariableDescr"].ToString() : "")
                                             );

                    } else {
                        // Non-frame limits show their product name as the drawing form.
                        aDocx.SubstituteText("DrawingAs",
                                             limitrow["PRODUCT"].ToString());

                        // Same amount choice as the FX branch, without the frame wrapper.
                        aDocx.SubstituteText("Amount",
                            bking ?
                            LimitNewForExportTaCBookingFaceR(aDb, limitrow) :
                            LimitNewForExportTaCR(aDb, limitrow)
                        );
                    }

                    // Uses the GetLimitAttrGroups overload that takes two code lists: C_TC_3 and
                    // C_TC_4 first, then C_TC_3005. C_TC_3005 is also requested on its own for
                    // AvailabilityPeriod.
                    aDocx.SubstituteText("DrawdownDetails",
                        GetLimitAttributes(aDb, drawingProducts,
                            DataCore.GetLimitAttrGroups(aDb, idDocumentItem, "'C_TC_3','C_TC_4'", "'C_TC_3005'", aCodeLanguage),
                            limitPartners,
                            PartnerNums,
                            aCodeLanguage,
                            idDocumentItem)
                    );

                    aDocx.SubstituteText("Purpose",
                                         GetPurpose(aDb, limitrow, false, aCodeLanguage));

                    // Also uses the two-list overload: C_TC_2 first, then C_TC_2001, the code that
                    // FinalMaturity requests on its own.
                    aDocx.SubstituteText("RepaymentPrincipal",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_2'",
                                                                            "'C_TC_2001'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    // C_TC_6004 is requested alone here and also appears in the second list of the
                    // Pricing and OtherFees calls.
                    aDocx.SubstituteText("RepaymentInterest",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_6004'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    // Same codes and arguments as the FX AvailabilityPeriod call, so both layouts
                    // show this value the same way.
                    aDocx.SubstituteText("AvailabilityPeriod",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_3005','C_TC_3017'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    // Same source as the FX FinalMaturity value.
                    aDocx.SubstituteText("FinalMaturity",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_2001'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    //Pricing
                    aDocx.SubstituteText("Pricing",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_5'",
                                                                            "'C_TC_6004','C_TC_5001','C_TC_5002','C_TC_5003','C_TC_5004','C_TC_5005','C_TC_5006','C_TC_5007','C_TC_5008','C_TC_5009','C_TC_5010','C_TC_5011','C_TC_5012','C_TC_5013','C_TC_5014','C_TC_5015','C_TC_5016','C_TC_5017','C_TC_5018','C_TC_5019'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    //BGPricing
                    aDocx.SubstituteText("BGPricing",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_5007','C_TC_5008','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    //FlatFee
                    aDocx.SubstituteText("FlatFee",
                                         DataCore.GetFeeStringForExport("FlatFee", limitrow, local));

                    //CommitmentFee
                    if ((limitrow["PRODUCT"].ToString()) == "Frame") {
                        // The commitment fee comes from attribute codes C_TC_5001 and C_TC_5002,
                        // formatted like the other attribute cells.
                        aDocx.SubstituteText("CommittmentFee",
                                             GetLimitAttributes(aDb, drawingProducts,
                                                                DataCore.GetLimitAttrGroups(aDb,
                                                                                            idDocumentItem,
                                                                                            "'C_TC_5001','C_TC_5002'",
                                                                                            aCodeLanguage),
                                                                limitPartners,
                                                                PartnerNums,
                                                                aCodeLanguage,
                                                                idDocumentItem)
                                           );
                    } else {
                        // The marker name keeps its spelling, CommittmentFee, to match the row
                        // added to tac. Changing one side only would leave the marker unfilled.
                        aDocx.SubstituteText("CommittmentFee",
                                             DataCore.GetFeeStringForExport("CommittmentFee", limitrow, local));
                    }

                    //AdministrationFee
                    aDocx.SubstituteText("AdministrationFee",
                                         DataCore.GetFeeStringForExport("AdministrationFee", limitrow, local));

                    //OtherFees
                    // 8.1.2016 (dle BOS k RM-5270) - Pricing (POZOR: v exportu se negenerují atributy) - do záložky v exportu se negenerují (už jsou v TaC v části Pricing BTL/CZK: Drawdown fee, Availibility Fee, Arrangement fee)
                    aDocx.SubstituteText("OtherFees",
                             GetLimitAttributes(aDb, drawingProducts,
                                                DataCore.GetLimitAttrGroups(aDb,
                                                                            idDocumentItem,
                                                                            "'C_TC_5'",
                                                                            "'C_TC_5007','C_TC_5008','C_TC_5003','C_TC_5005','C_TC_5006','C_TC_5009','C_TC_5010','C_TC_6001','C_TC_6002','C_TC_6003','C_TC_6004','C_TC_6005','C_TC_6006','C_TC_6007'",
                                                                            aCodeLanguage),
                                                limitPartners,
                                                PartnerNums,
                                                aCodeLanguage,
                                                idDocumentItem)
                            );

                    // Identical to the FX Collateral call.
                    aDocx.SubstituteText("Collateral",
                                     GetLimitCollaterals(aDb, drawingProducts,
                                                            DataCore.GetLimitCollateralsTbl(aDb,
                                                                                            idDocumentItem),
                                                            aCodeLanguage,
                                                            idDocumentItem)
                                    );

                    // Two-list overload with C_TC_1 and the literal 'XXX' as the second list.
                    aDocx.SubstituteText("ConditionsPrecedent",
                        GetLimitAttributes(aDb, drawingProducts,
                                            DataCore.GetLimitAttrGroups(aDb,
                                                                        idDocumentItem,
                                                                        "'C_TC_1'",
                                                                        "'XXX'",
                                                                        aCodeLanguage),
                                            limitPartners,
                                            PartnerNums,
                                            aCodeLanguage,
                                            idDocumentItem)
                    );

                    //1.8.2016 - T473 - Covenants from tbl RM_T_DC_DOC_ITEM_COVENANT
                    aDocx.SubstituteText("Covenants",
                                         GetLimitCovenants(aDb, DataCore.GetLimitCovenants(aDb, idDocumentItem, aCodeLanguage),
                                                             limitPartners,
                                                             aCodeLanguage)
                                       );

                    //19.9.2016 - T473 - AddText "Documentation" (static)
                    aDocx.SubstituteText("Documentation",
                        DataCore.GetString("Law", aCodeLanguage) + limitrow["LAW"].ToString() +
                        ", " + DataCore.GetString("Language", aCodeLanguage) + limitrow["LANGUAGE"].ToString()
                        );

                    //1.8.2016 - T473 - Others from ZALVOLOR_ZÁPIS_LIMITU_xxxxxxx
                    aDocx.SubstituteText("OtherConditions",
                                         GetLimitAttributes(aDb, null, DataCore.GetOthAttrGroups(aDb,
                                                                                                 idDocumentItem,
                                                                                                 aCodeLanguage),
                                                            limitPartners,
                                                            PartnerNums,
                                                            aCodeLanguage,
                                                            idDocumentItem)
                                        );

                    // Same deviation formatting as in the FX branch.
                    aDocx.SubstituteText("LendingPolicyDeviations", GetLendingPolicyDeviations(limitrow["LENDING"].ToString(), DataCore.GetLendingPolicyDeviations(aDb, idDocumentItem, aCodeLanguage)));
                }
            }

            // The template table is deleted only after the loop, because every iteration copies
            // it. If limits is empty or every row is skipped, the template and placemark are
            // simply removed.
            aDocx.DeleteTableTemplate("TAC.TEMPL");
            // Removes the TAC placemark after all tables and separators have been inserted at it.
            aDocx.DeletePlaceMark("TAC");
        }
        

        /// <summary>
        /// Instance method that fills the ANA02, ANA03, ANA05, ANA04 and HTR placeholders, then
        /// calls FillRorwaTables with the temp-path, delete-temps and logger arguments. It writes
        /// into aDocx, not into this.
        /// </summary>
        private void FillExecutiveSummaryPart(cz.belletix.db.DBLib aDb, long aIdFolder, long aIdApprovalProcedure, CreditLimitPurposeFormatter aDocx, string aTmpPath, bool aDeleteTemps, string aCodeLanguage, Logger aLog) {
            //selects the last approved version or the current version
            bool isMPProcedureApproved = DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure);
            // Same approved-or-current choice of the C_EXEC/001 document as in
            // CreateExecutiveSummary.
            long idExecutiveSummaryDocument = (isMPProcedureApproved ?
                DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_EXEC/001") :
                DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_EXEC/001"));
            // A second summary instance, built here to supply the three remaining summary texts.
            isrExecutiveSummary es = new isrExecutiveSummary(aDb, idExecutiveSummaryDocument, aCodeLanguage);
            DataTable dtApprovalInfo = DataCore.GetApprovalProcedureInfo(aDb, aIdApprovalProcedure);

            // These three texts come straight from the summary object, without further formatting.
            aDocx.SubstituteText("ANA02", es.ManagementStrategy);
            aDocx.SubstituteText("ANA03", es.CollateralRating);
            aDocx.SubstituteText("ANA05", es.PortfolioInformation);

            // 26.1.2018 - M037-unrelated workflows menu - Management Team Summary - v PDF blíže k obsahu. Přidány B-množiny
            DataTable substTbl = DataCore.GetLMGroupMembers(aDb, aIdFolder, aIdApprovalProcedure);
            // Each member NAME is added in turn at the ANA04 placemark, in the order
            // GetLMGroupMembers returns the rows.
            foreach (DataRow r in substTbl.Rows) {
                // Rows with an empty NAME still add an empty entry.
                aDocx.AddText("ANA04", r["NAME"].ToString());
            }
            // Removed after the loop so that every name has been placed first. With no members,
            // only the placemark is removed.
            aDocx.DeletePlaceMark("ANA04");

            // 26.1.2018 - 13.38 - Track records - 1 stranka na jeden track record
            DataTable dtHTR = DataCore.GetTrackRecordItems(aDb, DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_HTR/001"));
            // One questionnaire table is added for each track-record item, keyed by its
            // IDDOCUMENTITEM.
            foreach (DataRow r in dtHTR.Rows) {
                DataTable dt =
                    DataCore.GetQuestionnaire(aDb, Convert.ToInt64(r["IDDOCUMENTITEM"]), aCodeLanguage);

                // AddTable2 copies HTR.TEMPL and fills it from the questionnaire rows at the HTR
                // placemark, in the same way TAC tables are added in CreateExecutiveSummary.
                aDocx.AddTable2("HTR.TEMPL", "HTR", dt);
                // Empty text after each table, as after each TAC table.
                aDocx.AddText("HTR", "");
            }
            // Template and placemark are removed only after every item has copied the template.
            aDocx.DeleteTableTemplate("HTR.TEMPL");
            aDocx.DeletePlaceMark("HTR");


            //financial condition
            FillRorwaTables(aDb, aIdFolder, aIdApprovalProcedure, aDocx, aTmpPath, aDeleteTemps, aCodeLanguage, aLog);
        }

    }
}
