/*
 * Builds marked-up text blocks describing a credit limit and its sublimits: attribute groups with
 * their partners and attribute values, a variant that marks changed and deleted rows from shift
 * tables, frame drawing and frame amount lines, and lending policy deviations. All methods are
 * static and share no state. Each reads caller-supplied DataTables and looks up extra rows through
 * DataCore and isrCollateralSheetNew using the aDb connection. Output uses the inline markers
 * [TACi], [TACb] and [N], and "\nß" sequences to start attribute lines, so any consumer must
 * understand those tokens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using System.IO.Compression;

using System.ComponentModel;


using cz.belletix.ISRCorporateBase;

namespace EldeRio
{
    public partial class CreditLimitPurposeFormatter
    {
        /// <summary>
        /// Appends one labelled block per deviation row after the policy text; an empty deviation
        /// table returns aLendingPolicy unchanged.
        /// </summary>
        private static string GetLendingPolicyDeviations(string aLendingPolicy, DataTable aLendingPolicyDeviations)
        {
            // Appending a null aLendingPolicy adds nothing, so the result then starts directly
            // with the first deviation block.
            StringBuilder sb = new StringBuilder();
            sb.Append(aLendingPolicy);
            foreach (DataRow dr in aLendingPolicyDeviations.Rows)
            {
                // Each block starts with a blank line, so one row gives policy +
                // "\n\n[TACi]Deviation: [N]x\n[TACi]Description: [N]y\n[TACi]Reason: [N]z".
                sb.Append("\n\n[TACi]Deviation: [N]" + dr["DEVIATION"].ToString());
                sb.Append("\n[TACi]Description: [N]" + dr["DESCRIPTION"].ToString());
                sb.Append("\n[TACi]Reason: [N]" + dr["REASON"].ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same walk over attribute groups as GetLimitAttributes, but partners are shown by NUM and
        /// rows found in the shift tables are wrapped in [TACb]...[N], changed attribute values get
        /// "(originally ...)", and a second pass appends groups recorded with IDSHIFTRELTYPE 12 as
        /// "Deleted (...)" blocks.
        /// </summary>
        private static string GetShiftLimitAttributes(cz.belletix.db.DBLib aDb, DataTable aSublimits, DataTable aAttrGroups, DataTable aLimitPartners, DataTable aShiftAttrGroups, DataTable aShiftLimitPartners, DataTable aShiftPartnerRels, DataTable aShiftAttributes, string aCodeLanguage, long aIdDocumentItem)
        {
            StringBuilder sb = new StringBuilder();
            DataTable dt;
            // One output line per attribute group that survives the sublimit filters below.
            foreach (DataRow dr in aAttrGroups.Rows)
            {
                DataTable t;
                bool sh = false;
                // The presence of an IDCORPSUBLIMIT column selects the limit-group path; otherwise
                // partner relations come from GetOthAttrGroupPartnerRels.
                if (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT"))
                {
                    // t holds the partners tied to this group; it decides both whether a partner
                    // prefix is written and which partners appear in it.
                    t = DataCore.GetAttrGroupPartnerRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]));
                    if (aSublimits != null)
                    {
                        // With a sublimit table given, only groups linked to a sublimit of this
                        // document item are printed, each prefixed by the SUBLIMIT names followed
                        // by ", ".
                        dt = DataCore.GetAttrGroupSublimitRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]), aIdDocumentItem);
                        if (dt.Rows.Count == 0)
                        {
                            continue;
                        }
                        foreach (DataRow dtr in dt.Rows)
                        {
                            sb.Append(dtr["SUBLIMIT"].ToString() + ", ");
                        }
                    }
                    else if (t.Rows[0]["IDCORPSUBLIMIT"].ToString().Length > 0)
                    {
                        // Without sublimits, groups whose first partner relation carries a
                        // sublimit are skipped, leaving only limit-level groups.
                        continue;
                    }
                    // sh is true when any shift partner row exists for this group (and its
                    // sublimit when set), which forces the partner prefix even if the partner
                    // counts match.
                    sh = aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + dr["IDCORPLIMITATTRGROUP"].ToString() + (dr["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString() : "")).Length != 0;
                }
                else
                {
                    // This path has no sublimit column, so the shift lookup filters on the group
                    // id only.
                    t = DataCore.GetOthAttrGroupPartnerRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]));
                    sh = aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + dr["IDCORPLIMITATTRGROUP"].ToString()).Length != 0;
                }
                // write partners with multiple rows
                if (!(t.Rows.Count == aLimitPartners.Rows.Count) | sh)
                {
                    // The prefix is written when the group covers a different number of partners
                    // than the limit, or sh is set; e.g. partners NUM 1 and 3 with 1 shifted give
                    // "[TACb]1[N]+3-".
                    string sPart = string.Empty;
                    foreach (DataRow dr2 in aLimitPartners.Rows)
                    {
                        // Only limit partners that appear in this group's relations contribute
                        // their NUM.
                        if (t.Select("IDPARTNER = " + dr2["IDPARTNER"].ToString()).Length != 0)
                        {
                            if (sPart.Length > 0)
                                sPart += "+";
                            // The sublimit condition is added only when both tables have the
                            // column and this group has a sublimit; a partner with a matching
                            // shift row is wrapped in [TACb]...[N].
                            if (aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + dr["IDCORPLIMITATTRGROUP"].ToString() + (aShiftPartnerRels.Columns.Contains("IDCORPSUBLIMIT") && aAttrGroups.Columns.Contains("IDCORPSUBLIMIT") && dr["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString() : "") + " AND IDPARTNER = " + dr2["IDPARTNER"].ToString()).Length != 0)
                                sPart += "[TACb]" + dr2["NUM"].ToString() + "[N]";
                            else
                                sPart += dr2["NUM"].ToString();
                        }
                        // This check sits outside the membership test, so a partner with a type 12
                        // shift row is listed as "[TACb]Deleted[N] (NUM)" even when it is no
                        // longer in t.
                        if (aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + dr["IDCORPLIMITATTRGROUP"].ToString() + (aShiftPartnerRels.Columns.Contains("IDCORPSUBLIMIT") && aAttrGroups.Columns.Contains("IDCORPSUBLIMIT") && dr["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString() : "") + " AND IDPARTNER = " + dr2["IDPARTNER"].ToString() + " AND IDSHIFTRELTYPE = 12").Length != 0)
                        {
                            if (sPart.Length > 0) sPart += "+";
                            sPart += "[TACb]Deleted[N] (" + dr2["NUM"].ToString() + ")";
                        }
                    }
                    // The "-" separates the partner list from the group name that follows.
                    sb.Append(sPart + "-");
                }
                // attrgroup name applied
                if (aShiftAttrGroups.Select("IDCORPLIMITATTRGROUP = " + dr["IDCORPLIMITATTRGROUP"].ToString() + (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT") && dr["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString() : "") + " AND IDSHIFTRELTYPE = 12").Length != 0)
                    sb.Append("[TACb]" + dr["GROUPNAME"].ToString() + "[N]");
                else
                    sb.Append(dr["GROUPNAME"].ToString());
                // After the group name, "\nß" opens the attribute line.
                sb.Append("\nß");

                // write attrlines of limit or subLimit
                dt = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                // first suppresses the ", " separator before the first attribute only.
                bool first = true;
                foreach (DataRow drAttr in dt.Rows)
                {
                    if (!first)
                        sb.Append(", ");
                    first = false;
                    // Attributes without an IDCORPLIMITATTRIBUTE cannot be matched to shift rows
                    // and are printed plainly.
                    if (drAttr["IDCORPLIMITATTRIBUTE"] != System.DBNull.Value)
                    {
                        // A match in aShiftAttributes means the value changed; the current value
                        // is wrapped in [TACb]...[N] and the first match's ORIGINALVALUE is shown
                        // in parentheses.
                        DataRow[] dra = aShiftAttributes.Select("IDCORPLIMITATTRIBUTE = " + drAttr["IDCORPLIMITATTRIBUTE"].ToString());
                        if (dra.Length != 0)
                            sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: [TACb]" + drAttr["VALUE"].ToString() + "[N] (originally " + dra[0]["ORIGINALVALUE"].ToString() + ")");
                        else
                            sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + drAttr["VALUE"].ToString());
                    }
                    else
                        sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + drAttr["VALUE"].ToString());
                }
                // Ends the group's output with a newline.
                sb.Append("\n");
            } // write deleted ShiftAttrGroups
            // Second pass: only shift groups recorded with IDSHIFTRELTYPE 12, which are no longer
            // among aAttrGroups, printed in "Deleted (...)" wrappers.
            foreach (DataRow sag in aShiftAttrGroups.Select("IDSHIFTRELTYPE = 12"))
            {
                // A deleted sublimit-level group gets an extra blank line before its block.
                if (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT") && sag["IDCORPSUBLIMIT"] != System.DBNull.Value)
                {
                    sb.Append("\n");
                }
                // Opens the parenthesis closed by ")\n" at the end of this iteration.
                sb.Append("[TACb]Deleted[N] (");
                DataTable t;
                bool sh = false;
                // Partner relations and sh are found the same way as in the first loop, using the
                // shift row's own group and sublimit ids.
                if (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT"))
                {
                    t = DataCore.GetAttrGroupPartnerRels(aDb, Convert.ToInt64(sag["IDCORPLIMITATTRGROUP"]));
                    sh = aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + sag["IDCORPLIMITATTRGROUP"].ToString() + (sag["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + sag["IDCORPSUBLIMIT"].ToString() : "")).Length != 0;
                }
                else
                {
                    t = DataCore.GetOthAttrGroupPartnerRels(aDb, Convert.ToInt64(sag["IDCORPLIMITATTRGROUP"]));
                    sh = aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + sag["IDCORPLIMITATTRGROUP"].ToString()).Length != 0;
                }
                // write partners with multiple rows
                if (!(t.Rows.Count == aLimitPartners.Rows.Count) | sh)
                {
                    // Same partner prefix rules as above, including "Deleted (NUM)" entries for
                    // partners with type 12 shift rows.
                    string sPart = string.Empty;
                    foreach (DataRow dr2 in aLimitPartners.Rows)
                    {
                        if (t.Select("IDPARTNER = " + dr2["IDPARTNER"].ToString()).Length != 0)
                        {
                            if (sPart.Length > 0)
                                sPart += "+";
                            if (aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + sag["IDCORPLIMITATTRGROUP"].ToString() + (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT") && sag["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + sag["IDCORPSUBLIMIT"].ToString() : "") + " AND IDPARTNER = " + dr2["IDPARTNER"].ToString()).Length != 0)
                                sPart += "[TACb]" + dr2["NUM"].ToString() + "[N]";
                            else
                                sPart += dr2["NUM"].ToString();
                        }
                        // The sublimit filter here checks only the aAttrGroups column and the sag
                        // value, not the aShiftPartnerRels columns.
                        if (aShiftPartnerRels.Select("IDCORPLIMITATTRGROUP = " + sag["IDCORPLIMITATTRGROUP"].ToString() + (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT") && sag["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + sag["IDCORPSUBLIMIT"].ToString() : "") + " AND IDPARTNER = " + dr2["IDPARTNER"].ToString() + " AND IDSHIFTRELTYPE = 12").Length != 0)
                        {
                            if (sPart.Length > 0) sPart += "+";
                            sPart += "[TACb]Deleted[N] (" + dr2["NUM"].ToString() + ")";
                        }
                    }
                    // Writes the partner list followed by "-" before the group name.
                    sb.Append(sPart + "-");
                }
                // asrgroup name applied
                if (aShiftAttrGroups.Select("IDCORPLIMITATTRGROUP = " + sag["IDCORPLIMITATTRGROUP"].ToString() + (sag["IDCORPSUBLIMIT"] != System.DBNull.Value ? " AND IDCORPSUBLIMIT = " + sag["IDCORPSUBLIMIT"].ToString() : "") + " AND IDSHIFTRELTYPE = 12").Length != 0)
                    sb.Append("[TACb]" + sag["GROUPNAME"].ToString() + "[N]");
                else
                    sb.Append(sag["GROUPNAME"].ToString());
                // Since sag itself has type 12 and matches its own group and sublimit, the name
                // filter above finds at least that row.
                sb.Append("\nß");
                // write attribute values of the deleted group
                DataTable dtt = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(sag["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                // Attribute values of the deleted group are read again through GetGroupAttributes
                // and rendered like the first loop, with list and multilist values resolved to
                // text.
                bool first = true;
                foreach (DataRow drAttr in dtt.Rows)
                {
                    if (!first)
                        sb.Append(", ");
                    first = false;
                    // Attributes without an IDCORPLIMITATTRIBUTE skip the shift lookup and go to
                    // the plain rendering in the outer else.
                    if (drAttr["IDCORPLIMITATTRIBUTE"] != System.DBNull.Value)
                    {
                        // A match means the attribute was changed, so both the current and the
                        // original value are resolved the same way.
                        DataRow[] dra = aShiftAttributes.Select("IDCORPLIMITATTRIBUTE = " + drAttr["IDCORPLIMITATTRIBUTE"].ToString());
                        if (dra.Length != 0)
                        {
                            // LIST values under a C_TC_ list group with a non-empty IDLIST are
                            // shown by item name; the original uses ORIGINALIDLIST from the first
                            // shift match.
                            if (drAttr["VALUETYPE"].ToString() == "LIST" && drAttr["LISTGROUPCODE"].ToString().StartsWith("C_TC_") && drAttr["IDLIST"].ToString().Length > 0)
                                sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: [TACb]" + DataCore.GetListItemName(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["IDLIST"], aCodeLanguage) + "[N] (originally " + DataCore.GetListItemName(aDb, drAttr["LISTGROUPCODE"].ToString(), dra[0]["ORIGINALIDLIST"], aCodeLanguage) + ")");
                            else
                            if (drAttr["VALUETYPE"].ToString() == "MULTILIST" && drAttr["VALUE"].ToString().Length > 0)
                                sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: [TACb]" + DataCore.GetMultiAttributeText(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["VALUE"].ToString(), aCodeLanguage) + "[N] (originally " + DataCore.GetMultiAttributeText(aDb, drAttr["LISTGROUPCODE"].ToString(), dra[0]["ORIGINALVALUE"].ToString(), aCodeLanguage) + ")");
                            else
                                sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: [TACb]" + drAttr["VALUE"].ToString() + "[N] (originally " + dra[0]["ORIGINALVALUE"].ToString() + ")");
                        }
                        else
                        {
                            // Unchanged attribute: the value is resolved the same way but printed
                            // without [TACb] wrapping or an original value.
                            if (drAttr["VALUETYPE"].ToString() == "LIST" && drAttr["LISTGROUPCODE"].ToString().StartsWith("C_TC_") && drAttr["IDLIST"].ToString().Length > 0)
                                sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + DataCore.GetListItemName(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["IDLIST"], aCodeLanguage));
                            else
                            if (drAttr["VALUETYPE"].ToString() == "MULTILIST" && drAttr["VALUE"].ToString().Length > 0)
                                sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + DataCore.GetMultiAttributeText(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["VALUE"].ToString(), aCodeLanguage));
                            else
                                sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + drAttr["VALUE"].ToString());
                        }
                    }
                    else
                    {
                        // Attributes with no IDCORPLIMITATTRIBUTE use the same three-way
                        // rendering, without shift markup.
                        if (drAttr["VALUETYPE"].ToString() == "LIST" && drAttr["LISTGROUPCODE"].ToString().StartsWith("C_TC_") && drAttr["IDLIST"].ToString().Length > 0)
                            sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + DataCore.GetListItemName(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["IDLIST"], aCodeLanguage));
                        else
                        if (drAttr["VALUETYPE"].ToString() == "MULTILIST" && drAttr["VALUE"].ToString().Length > 0)
                            sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + DataCore.GetMultiAttributeText(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["VALUE"].ToString(), aCodeLanguage));
                        else
                            sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + drAttr["VALUE"].ToString());
                    }
                }
                // Closes the "Deleted (" wrapper and ends the line.
                sb.Append(")\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds one line per attribute group: an optional partner prefix, the group name, "\nß",
        /// then the group's attributes as " [TACi]name[N]: value" items joined by ", ".
        /// </summary>
        private static string GetLimitAttributes(cz.belletix.db.DBLib aDb, DataTable aSublimits, DataTable aAttrGroups, DataTable aLimitPartners, Dictionary<string, string> partners, string aCodeLanguage, long aIdDocumentItem)
        {
            StringBuilder sb = new StringBuilder();
            DataTable dt;

            // Groups are printed in aAttrGroups row order; skipped groups leave no output.
            foreach (DataRow dr in aAttrGroups.Rows)
            {
                DataTable t1, dtPartners;
                // The IDCORPSUBLIMIT column selects the limit-group path with its sublimit
                // filtering; otherwise partner relations come from GetOthAttrGroupPartnerRels.
                if (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT"))
                {
                    t1 = DataCore.GetAttrGroupPartnerRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]));
                    // Groups with no partner relation are skipped, which also guarantees
                    // t1.Rows[0] exists below.
                    if (t1.Rows.Count == 0)
                    {
                        continue;
                    }
                    // With sublimits given, a group is printed only when linked to a sublimit of
                    // this document item, prefixed by every linked SUBLIMIT name and ", ".
                    if (aSublimits != null)
                    {
                        // aIdDocumentItem limits the sublimit relations to the current document
                        // item.
                        dt = DataCore.GetAttrGroupSublimitRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]), aIdDocumentItem);
                        if (dt.Rows.Count == 0)
                        {
                            continue;
                        }
                        // Each linked sublimit name gets a trailing ", ", so two sublimits A and B
                        // give "A, B, " before the rest of the line.
                        foreach (DataRow dtr in dt.Rows)
                        {
                            sb.Append(dtr["SUBLIMIT"].ToString() + ", ");
                        }
                    }
                    else if (t1.Rows[0]["IDCORPSUBLIMIT"].ToString().Length > 0)
                    {
                        // Without sublimits, groups tied to a sublimit are left out so only
                        // limit-level groups appear.
                        continue;
                    }
                    // The already loaded relations are reused as the partner set for this group.
                    dtPartners = t1;
                }
                else
                {
                    // This path skips the empty and sublimit checks, so every group is printed.
                    dtPartners = DataCore.GetOthAttrGroupPartnerRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]));
                }
               
                // write partners with multiple rows
                if (!(dtPartners.Rows.Count == aLimitPartners.Rows.Count))
                {
                    // A prefix is written only when the group covers a different number of
                    // partners than the limit; a group covering all 3 of 3 partners gets none.
                    string sPart = string.Empty;
                    foreach (DataRow dr2 in aLimitPartners.Rows)
                    {
                        if (dtPartners.Select("IDPARTNER = " + dr2["IDPARTNER"].ToString()).Length != 0)
                        {
                            if (sPart.Length > 0)
                                sPart += "+";
                            // Every partner id found must be a key in partners; the Dictionary
                            // indexer throws KeyNotFoundException otherwise.
                            sPart += partners[dr2["IDPARTNER"].ToString()];
                        }
                    }
                    // Limit partner order decides the order in the prefix, e.g. "P1+P3-".
                    sb.Append(sPart + "-");
                }
                // attrgroup name applied
                sb.Append(dr["GROUPNAME"].ToString());
                // "\nß" moves the attribute list to its own line after the group name.
                sb.Append("\nß");

                // write attrlines of limit or subLimit
                DataTable atribs;
                // Attribute rows come back in the order GetGroupAttributes returns them, and that
                // order is kept in the text.
                atribs = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                bool first = true;
                // hasCollat marks groups with any attribute in the COLLATERAL list group.
                bool hasCollat = atribs.Select("LISTGROUPCODE = 'COLLATERAL'").Length != 0;

                foreach (DataRow drAttr in atribs.Rows)
                {
                    if (!first)
                        sb.Append(", ");

                    // LIST values under a C_TC_ list group with an IDLIST are printed as the list
                    // item name, MULTILIST values as their combined text, and all others as the
                    // raw VALUE.
                    if (drAttr["VALUETYPE"].ToString() == "LIST" && drAttr["LISTGROUPCODE"].ToString().StartsWith("C_TC_") && drAttr["IDLIST"].ToString().Length > 0)
                        sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + DataCore.GetListItemName(aDb, drAttr["LISTGROUPCODE"].ToString(), Convert.ToInt32(drAttr["IDLIST"]), aCodeLanguage, false));
                    else
                    if (drAttr["VALUETYPE"].ToString() == "MULTILIST" && drAttr["VALUE"].ToString().Length > 0)
                        sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + DataCore.GetMultiAttributeText(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["VALUE"].ToString(), aCodeLanguage));
                    else
                        sb.Append(" [TACi]" + drAttr["NAME"].ToString() + "[N]: " + drAttr["VALUE"].ToString());

                    // Runs only on the first attribute, so the collateral text follows the first
                    // item before any ", ".
                    if (first & hasCollat)
                    {
                        // Only the first COLLATERAL row is used; its IDLIST must be convertible to
                        // Int32.
                        object collIdlist = atribs.Select("LISTGROUPCODE = 'COLLATERAL'")[0]["IDLIST"];
                        if (collIdlist != null && collIdlist != System.DBNull.Value)
                        {
                            // A non-empty result from GetTypNemovitosti is appended after a space;
                            // empty or null adds nothing.
                            string famNemText = isrCollateralSheetNew.GetTypNemovitosti(aDb, Convert.ToInt32(collIdlist), aIdDocumentItem, aCodeLanguage);
                            if (!string.IsNullOrEmpty(famNemText))
                            {
                                sb.Append(" " + famNemText);
                            }
                        }
                    }
                    // Cleared after the collateral check so that check sees the first attribute.
                    first = false;
                }
                // Ends the group's line.
                sb.Append("\n");
            }
            return sb.ToString();
        }


        /// <summary>
        /// Like GetLimitAttributes, but sublimit names come from aSublimits PRINTNAME, each emitted
        /// attribute starts its own "\nß" line, NO/NE values and empty texts are dropped, labels
        /// repeating the group name or the previous value are omitted, and a VINKULACE attribute
        /// limits output to one attribute.
        /// </summary>
        private static string GetLimitAttributesNew(cz.belletix.db.DBLib aDb, DataTable aSublimits, DataTable aAttrGroups, DataTable aLimitPartners, 
            Dictionary<string, string> partners, string aCodeLanguage, long aIdDocumentItem)
        {
            StringBuilder sb = new StringBuilder();
            DataTable dt;

                  // Each group yields its name plus any emitted attribute lines and a closing
                  // newline.
                  foreach (DataRow dr in aAttrGroups.Rows)
                  {
                     DataTable t1, dtPartners;
                        if (aAttrGroups.Columns.Contains("IDCORPSUBLIMIT"))
                        {
                            // Groups with no partner relation are skipped, so t1.Rows[0] below
                            // always exists.
                            t1 = DataCore.GetAttrGroupPartnerRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]));
                            if (t1.Rows.Count == 0)
                            {
                                continue;
                            }
                            // Groups not linked to a sublimit of this document item are skipped
                            // when aSublimits is given.
                            if (aSublimits != null)
                            {
                                dt = DataCore.GetAttrGroupSublimitRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]), aIdDocumentItem);
                                if (dt.Rows.Count == 0)
                                {
                                    continue;
                                }
                                foreach (DataRow dtr in dt.Rows)
                                {
                                    // The sublimit's PRINTNAME is looked up by IDCORPSUBLIMIT; the
                                    // lookup's [0] needs a matching row in aSublimits.
                                    sb.Append(aSublimits.Select("IDCORPSUBLIMIT = " + dtr["IDCORPSUBLIMIT"].ToString())[0]["PRINTNAME"].ToString() + ", ");
                                }
                            }
                            else if (t1.Rows[0]["IDCORPSUBLIMIT"].ToString().Length > 0)
                            {
                                continue;
                            }
                        // These relations are reused as the partner set.
                        dtPartners = t1;
                        }
                        else
                        {
                            // No sublimit filtering on this path, so every group is printed.
                            dtPartners = DataCore.GetOthAttrGroupPartnerRels(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]));
                        }

                    // write partners with multiple rows
                    if (!(dtPartners.Rows.Count == aLimitPartners.Rows.Count))
                    {
                        // Partner prefix written only when the group's partner count differs from
                        // the limit's, built from partners[id] joined by "+".
                        string sPart = string.Empty;
                        foreach (DataRow dr2 in aLimitPartners.Rows)
                        {
                            if (dtPartners.Select("IDPARTNER = " + dr2["IDPARTNER"].ToString()).Length != 0)
                            {
                                if (sPart.Length > 0)
                                    sPart += "+";
                                // Every partner id found must be a key in partners; the indexer
                                // throws otherwise.
                                sPart += partners[dr2["IDPARTNER"].ToString()];
                            }
                        }
                        // The "-" separates the partners from the group name; unlike
                        // GetLimitAttributes no "\nß" follows the name here.
                        sb.Append(sPart + "-");
                    }
                    // attrgroup name applied
                    sb.Append(dr["GROUPNAME"].ToString());

                    // write attrlines of limit or subLimit
                    // get attributes
                    DataTable atribs;
                    // Attributes come from GetGroupAttributesNew, whose rows also carry NAMECZ and
                    // VALIDATETYPE used below.
                    atribs = DataCore.GetGroupAttributesNew(aDb, Convert.ToInt64(dr["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                    // belongsTo becomes true when any attribute's NAMECZ contains VINKULACE,
                    // matched in upper case.
                    bool belongsTo = false;
                    foreach (DataRow drAttr2 in atribs.Rows)
                    {
                        // The whole group is scanned before rendering, so a VINKULACE attribute
                        // anywhere affects the first one.
                        if (drAttr2["NAMECZ"].ToString().ToUpper().Contains("VINKULACE")) belongsTo = true;
                    }

                    // first stays true until an attribute actually produces text, not just until
                    // the first row.
                    bool first = true;
                    bool hasCollat = atribs.Select("LISTGROUPCODE = 'COLLATERAL'").Length != 0;
                    bool haveParams = false;
                    // Attribute lines are collected separately and appended only if at least one
                    // was produced.
                    StringBuilder sbAttributes = new StringBuilder();
                    string attrText = "";
                    // lastAttrText holds the previous emitted value so a following attribute named
                    // after it prints without its label.
                    string lastAttrText = "";
                    foreach (DataRow drAttr in atribs.Rows)
                    {
                        attrText = "";
                        // With belongsTo set, attributes are tried only until one yields text;
                        // e.g. values "NE", "5", "x" emit only "5".
                        if (belongsTo == false | first == true)
                        {
                            // An emitted first attribute whose name equals the group name,
                            // ignoring case and spaces, is printed without its label.
                            bool sameName = first == true && dr["GROUPNAME"].ToString().Trim().ToLower().Equals(drAttr["NAME"].ToString().Trim().ToLower());
                            // LIST items under C_TC_ list groups are resolved by name; names
                            // reading NO or NE leave attrText empty.
                            if (drAttr["VALUETYPE"].ToString() == "LIST" && drAttr["LISTGROUPCODE"].ToString().StartsWith("C_TC_") && drAttr["IDLIST"].ToString().Length > 0)
                            {
                                string value = DataCore.GetListItemName(aDb, drAttr["LISTGROUPCODE"].ToString(), Convert.ToInt32(drAttr["IDLIST"]), aCodeLanguage, false);
                                if (value.ToUpper().Trim() != "NO" && value.ToUpper().Trim() != "NE")
                                {
                                    attrText = value;
                                }
                            }
                            else if (drAttr["VALUETYPE"].ToString() == "MULTILIST" && drAttr["VALUE"].ToString().Length > 0)
                            {
                                attrText = DataCore.GetMultiAttributeText(aDb, drAttr["LISTGROUPCODE"].ToString(), drAttr["VALUE"].ToString(), aCodeLanguage);
                            }
                            else if (drAttr["VALIDATETYPE"].ToString() == "NUMBER" && Format2.IsValidInteger(drAttr["VALUE"].ToString()))
                            {
                                // NUMBER attributes holding a valid integer are formatted with
                                // Format2.NumberToString.
                                attrText = Format2.NumberToString(aDb,drAttr["VALUE"].ToString(), 0);
                            }
                            else if (drAttr["VALUE"].ToString().ToUpper().Trim() != "NO" && drAttr["VALUE"].ToString().ToUpper().Trim() != "NE")
                            {
                                // Other values are kept unless they read NO or NE; MULTILIST text
                                // is never filtered this way.
                                attrText = drAttr["VALUE"].ToString();
                            }

                            // Empty texts are skipped entirely, without a separator and without
                            // clearing first.
                            if (!string.IsNullOrEmpty(attrText))
                            {
                                if (!first)
                                    sbAttributes.Append(", ");
                                // Every emitted attribute starts a new "\nß" line, so a ", "
                                // before it ends the previous line.
                                sbAttributes.Append("\nß");
                                // The label is also omitted when this attribute's name equals the
                                // previous value; e.g. a value "Mortgage" followed by an attribute
                                // named "Mortgage".
                                sameName = sameName || lastAttrText.ToUpper().Trim() == drAttr["NAME"].ToString().ToUpper().Trim();
                                sbAttributes.Append((sameName ? "" : " [TACi]" + drAttr["NAME"].ToString() + "[N]: ") + attrText);
                                lastAttrText = attrText;
                                // Collateral text is added as its own "\nß" line right after the
                                // first emitted attribute, from the first COLLATERAL row's IDLIST.
                                if (first & hasCollat)
                                {
                                    object collIdlist = atribs.Select("LISTGROUPCODE = 'COLLATERAL'")[0]["IDLIST"];
                                    if (collIdlist != null && collIdlist != System.DBNull.Value)
                                    {
                                        string famNemText = isrCollateralSheetNew.GetTypNemovitosti(aDb, Convert.ToInt32(collIdlist), aIdDocumentItem, aCodeLanguage);
                                        if (!string.IsNullOrEmpty(famNemText))
                                        {
                                            sbAttributes.Append("\nß" + famNemText);
                                        }
                                    }
                                }
                                // Cleared only after text was emitted, so a dropped NO/NE first
                                // attribute leaves the next one treated as first.
                                first = false;
                                haveParams = true;
                            }
                        }
                    }
                    // Groups whose attributes all produced empty text show only their partner
                    // prefix and name.
                    if (haveParams) sb.Append(sbAttributes.ToString());
                    sb.Append("\n");
                }
                
            return sb.ToString();
        }
        /// <summary>
        /// Joins the sublimit print names with ", ", each followed by the first attribute value of
        /// every currency-for-drawings group tied to it, and prefixes "Frame ".
        /// </summary>
        private static string GetFrameDrawingAs(cz.belletix.db.DBLib aDb, DataTable aSublimits, DataTable aCurrencyForDrawings, string aCodeLanguage)
        {
            StringBuilder sb = new StringBuilder();
            // Empty aSublimits returns just "Frame ".
            foreach (DataRow dr in aSublimits.Rows)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(dr["PRINTNAME"].ToString());
                // A sublimit with groups valued EUR and USD becomes "A EUR USD".
                foreach (DataRow dr1 in aCurrencyForDrawings.Select("IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString()))
                {
                    // Only the first attribute row's VALUE of each group is used; groups with no
                    // attributes add nothing.
                    DataTable dt = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(dr1["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                    if (dt.Rows.Count > 0)
                        sb.Append(" " + dt.Rows[0]["VALUE"].ToString());
                }
            }
            // The prefix is inserted last so the sb.Length check above gives no ", " before the
            // first sublimit.
            return sb.Insert(0, "Frame ").ToString();
        }

        // nová implementace
        private static string GetFrameDrawingAsNew(cz.belletix.db.DBLib aDb, DataTable aSublimits, DataTable aCurrencyForDrawings, string aCodeLanguage)
        {
            // Same steps and result as GetFrameDrawingAs.
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in aSublimits.Rows)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(dr["PRINTNAME"].ToString());
                // Only currency-for-drawings rows of the current sublimit are read.
                foreach (DataRow dr1 in aCurrencyForDrawings.Select("IDCORPSUBLIMIT = " + dr["IDCORPSUBLIMIT"].ToString()))
                {
                    DataTable dt = DataCore.GetGroupAttributes(aDb, Convert.ToInt64(dr1["IDCORPLIMITATTRGROUP"]), true, aCodeLanguage);
                    if (dt.Rows.Count > 0 )
                        sb.Append(" " + dt.Rows[0]["VALUE"].ToString());
                }
            }
            // Inserting "Frame " after the loop keeps the first name free of a leading separator.
            return sb.Insert(0, "Frame ").ToString();
        }

        /// <summary>
        /// Starts with aLimit and adds one line per sublimit with its print name, formatted NEW
        /// amount and currency.
        /// </summary>
        private static string GetFrameAmount(cz.belletix.db.DBLib aDb, DataTable aSublimits, string aLimit)
        {
            // aLimit is the first line; an empty aSublimits returns it unchanged.
            StringBuilder sb = new StringBuilder(aLimit);
            foreach (DataRow dr in aSublimits.Rows)
            {
                sb.Append("\n");
                sb.Append(dr["PRINTNAME"].ToString());
                // NULL parts are left out; a sublimit A with no NEW and CURRENCY EUR adds "\nA
                // EUR".
                if (dr["NEW"] != System.DBNull.Value)
                    sb.Append(" " + Format2.NumberToStringR(aDb, dr["NEW"]));
                // The currency follows the amount after a single space.
                if (dr["CURRENCY"] != System.DBNull.Value)
                    sb.Append(" " + dr["CURRENCY"].ToString());
            }
            // Returns the limit line followed by the sublimit lines.
            return sb.ToString();
        }

    }
}
