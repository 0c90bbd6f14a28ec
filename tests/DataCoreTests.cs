/*
 * Runs DataCore lookups and the executive summary object against the seeded test database and
 * checks the exact rows, values and row order they return. Each fact reads through the mDb
 * connection and only reads, so the facts do not depend on one another. Most multi-row checks
 * flatten one column with Col, so content and order are compared in a single assertion.
 */
using System;
using System.Data;
using System.Linq;
using cz.belletix.db;
using RB.Isor.Common.Lists;
using Xunit;

namespace EldeRio.Tests
{
	/// <summary>Dotazy DataCore nad seedem tests/seed.sql (slozka 1, schvalovaci proces 1 schvaleny, 2 ne).</summary>
	public class DataCoreTests
	{
		/// <summary>
		/// xUnit creates a new class instance for every fact, so each test opens its own DBLib
		/// through Db.Open. The assembly turns off parallel runs because all tests share one
		/// database.
		/// </summary>
		private readonly DBLib mDb = Db.Open();

		private static string[] Col(DataTable aDt, string aColumn)
		{
			// Returns one column as strings in row order. DBNull turns into an empty string
			// through ToString, which is why missing sublimit ids are expected as "" further down.
			// A column name that is not in the table throws.
			return aDt.Rows.Cast<DataRow>().Select(r => r[aColumn].ToString()).ToArray();
		}

		[Fact]
		public void FolderProcedureDocumentsAndAttachments()
		{
			// Procedure 1 is approved and procedure 2 is not; the later checks use this split to
			// compare approved data with current data.
			Assert.True(DataCore.IsMainApprovalProcedureApproved(mDb, 1));
			Assert.False(DataCore.IsMainApprovalProcedureApproved(mDb, 2));
			// An unapproved procedure has no approval date, and the result is null rather than a
			// default date.
			Assert.Null(DataCore.GetApprovalDate(mDb, 2));
			Assert.Equal("Svobodová Eva", DataCore.GetApprovalProcedureInfo(mDb, 1).Rows[0]["CLOSEDBY"]);
			Assert.Equal("UF-2024-0001", DataCore.GetFolderCode(mDb, 1));
			Assert.Equal(1, DataCore.GetApprovedDocumentId(mDb, 1, 1, "C_OLI/001"));
			// When procedure 2 has no approved document of this type, the method returns the
			// sentinel long.MinValue instead of throwing, so callers must compare against it.
			Assert.Equal(long.MinValue, DataCore.GetApprovedDocumentId(mDb, 1, 2, "C_OLI/001"));
			// doklad 8 (C_OLI/001) je zruseny
			Assert.Equal(1, DataCore.GetFolderDocumentId(mDb, 1, false, "C_OLI/001"));

			// For document 3, OTHERCHANNEL reads "Ne" when the second argument is 1 and "Ano" when
			// it is 2, so that column depends on the second argument. The language code selects
			// the text of lookup columns such as USDOCTYPE.
			DataTable lDocs = DataCore.GetDocumentUSDocs(mDb, 3, 1, "ENG");
			Assert.Equal(new[] { "Pricing.xlsx" }, Col(lDocs, "FILENAME"));
			Assert.Equal(new[] { "Ne" }, Col(lDocs, "OTHERCHANNEL"));
			Assert.Equal(new[] { "Ano" }, Col(DataCore.GetDocumentUSDocs(mDb, 3, 2, "ENG"), "OTHERCHANNEL"));
			Assert.Equal("Main document", lDocs.Rows[0]["USDOCTYPE"]);
			DataTable lAnalysisDocs = DataCore.GetDocumentUSDocs(mDb, 7, 1, "CZ");
			Assert.Equal("Y", lAnalysisDocs.Rows[0]["MAIN"]);
			Assert.Equal("Alfa Stroj a.s.(12345678)", lAnalysisDocs.Rows[0]["PARTNER"]);
			// Both procedures resolve to the same main analysis document, 5, for folder 1.
			Assert.Equal(5, DataCore.GetMainAnalysisIdUSDoc(mDb, 1, 1));
			Assert.Equal(5, DataCore.GetMainAnalysisIdUSDoc(mDb, 1, 2));

			DataTable lAnalyses = DataCore.GetFolderAnalyses(mDb, 1, 1);
			Assert.Equal("Svobodová Eva", lAnalyses.Rows[0]["CLOSEDBY"]);
			// The analysis id comes from the first GetFolderAnalyses row and is passed on, so this
			// check depends on that row being the corporate analysis.
			Assert.Equal("CORPORATE", DataCore.GetFolderAnalyseType(mDb, Convert.ToInt64(lAnalyses.Rows[0]["IDANALYSIS"])));
			Assert.Equal(new[] { "Alfa Stroj a.s.", "Beta Invest s.r.o." }, Col(DataCore.GetLMGroupMembers(mDb, 1, 1), "NAME"));

			DataTable lTrack = DataCore.GetTrackRecordItems(mDb, 6);
			// Single requires exactly one track-record item. PARTNERS joins the partner names with
			// a bare comma and no space.
			Assert.Equal("Alfa Stroj a.s.,Dvořák Petr", lTrack.Rows.Cast<DataRow>().Single()["PARTNERS"]);
			DataTable lQuest = DataCore.GetQuestionnaire(mDb, 1, "ENG");
			Assert.Equal(new[] { "No", "Vlastní odpověď" }, Col(lQuest, "ANSWER"));

			// The constructor takes the connection, document 2 and a language. The flags and texts
			// are then read as properties, with no further calls.
			isrExecutiveSummary lSummary = new isrExecutiveSummary(mDb, 2, "ENG");
			Assert.True(lSummary.LimitApplication);
			Assert.False(lSummary.LimitReview);
			Assert.Equal("Corporate banking", lSummary.Department);
			Assert.Equal("Klient žádá o navýšení rámce.", lSummary.Synopsis);
		}

		[Fact]
		public void LimitsAndPartners()
		{
			// limit 3 je produkt mimo TORTELIX (kategorie 6), limit 4 je zruseny; LIMITSECTION jen z platne hodnoty
			DataTable lLimits = DataCore.GetTORTELIXLimits(mDb, 1, "ENG");
			// Limit 3 (product outside the TORTELIX category) and cancelled limit 4 are left out,
			// so only items 1 and 2 remain, in that order.
			Assert.Equal(new[] { "1", "2" }, Col(lLimits, "IDDOCUMENTITEM"));
			Assert.Equal(new[] { "FX/Derivatives", "Loans" }, Col(lLimits, "LIMITTREE"));
			Assert.Equal(new[] { "FX/Derivative deals", "Frame facility" }, Col(lLimits, "PRODUCT"));
			// Reads five text columns of the first limit in one comparison. COMMITED is spelled
			// the way the column is named.
			Assert.Equal(new[] { "Committed", "Czech", "Czech", "Midas", "CZK" }, new[] { "COMMITED", "LAW", "LANGUAGE", "BANKSYSTEM", "PROCESSINGFEECURRENCY" }.Select(c => lLimits.Rows[0][c].ToString()).ToArray());
			Assert.Equal(30000000m, Convert.ToDecimal(lLimits.Rows[1]["BOOKING_NEW"]));
			// The same query with CZ returns the Czech product name, so only the text columns
			// change with the language code.
			Assert.Equal("Rámcový úvěr", DataCore.GetTORTELIXLimits(mDb, 1, "CZ").Rows[1]["PRODUCT"]);

			Assert.True(DataCore.IsProductInCategory(mDb, 102, "FRAME"));
			// Product 102 belongs to the FRAME category and 101 does not. The category is passed
			// as its code.
			Assert.False(DataCore.IsProductInCategory(mDb, 101, "FRAME"));
			Assert.True(DataCore.OldConditions(mDb, 1));
			Assert.False(DataCore.OldConditions(mDb, 2));
			Assert.Equal("LTV exceeded", DataCore.GetLendingPolicyDeviations(mDb, 2, "ENG").Rows[0]["DEVIATION"]);

			// cerpajici partneri: pravnicka a fyzicka osoba, bez zneplatnene vazby a bez vazby na sublimit
			DataTable lPartners = DataCore.GetLimitPartners(mDb, 1);
			// One legal entity and one natural person, each shown with its own identifier. A
			// revoked link and a link tied to a sublimit are excluded.
			Assert.Equal(new[] { "Alfa Stroj a.s.", "Dvořák Petr" }, Col(lPartners, "PARTNERNAME"));
			Assert.Equal(new[] { "12345678", "7001011234" }, Col(lPartners, "PARTNERIDENT"));
			// Limit 2 has exactly one drawing partner; Single fails on zero rows or on more than
			// one.
			Assert.Single(DataCore.GetLimitPartners(mDb, 2).Rows);
			// spoludluznici: pravnicka osoba a podnikatel (typ 4) jako fyzicka osoba
			Assert.Equal("Beta Invest s.r.o.", DataCore.GetSignedPartners(mDb, 1).Rows.Cast<DataRow>().Single()["PARTNERNAME"]);
			// A co-signer of type 4 is returned like a natural person, with a personal identifier
			// and an IDSD code.
			DataRow lSigner = DataCore.GetSignedPartners(mDb, 2).Rows.Cast<DataRow>().Single();
			Assert.Equal("Malá Jana", lSigner["PARTNERNAME"]);
			Assert.Equal("8055051234", lSigner["PARTNERIDENT"]);
			Assert.Equal("P004", lSigner["IDSD"]);
			Assert.Equal("Malá Jana", DataCore.GetPartnerName(mDb, 4));
			// For subject 2 the result is the name followed by the identifier in parentheses, with
			// no address text.
			Assert.Equal("Dvořák Petr (7001011234)", DataCore.GetSubjectDisplayWithAddress(mDb, 2));

			// sublimity ramce: platne, REPLACE kodu a TRUNC castek
			DataTable lProducts = DataCore.GetDrawingProducts(mDb, 2, "ENG");
			// Only valid sublimits appear. PRINTNAME is the localized product name followed by a
			// running number and a colon, and the currencies keep sublimit order.
			Assert.Equal(new[] { "Overdraft 1:", "Bank guarantee 2:" }, Col(lProducts, "PRINTNAME"));
			Assert.Equal(new[] { "CZK", "EUR" }, Col(lProducts, "CURRENCY"));
			// Convert.ToDecimal is used so the check does not depend on which numeric type the
			// provider returns for the amount.
			Assert.Equal(7500000m, Convert.ToDecimal(lProducts.Rows[0]["WCV_CZK"]));
			Assert.Equal("Kontokorent 1:", DataCore.GetDrawingProductsNew(mDb, 2, "CZ").Rows[0]["PRINTNAME"]);
		}

		[Fact]
		public void AttributeGroupsWithSublimitAndPartnerRelations()
		{
			// The codes argument is already a quoted, comma-separated SQL list, so callers must
			// quote each code themselves.
			Assert.Equal("Lhůty", DataCore.GetLimitAttrGroups(mDb, 1, "'C_TC_2001'", "CZ").Rows.Cast<DataRow>().Single()["GROUPNAME"]);
			Assert.Equal("Times", DataCore.GetLimitAttrGroupsNew(mDb, 1, "'C_TC_2001'", "ENG").Rows[0]["GROUPNAME"]);
			// Limit 2 has no group of this type, so the result is an empty table rather than null.
			Assert.Empty(DataCore.GetLimitAttrGroups(mDb, 2, "'C_TC_2001'", "CZ").Rows);
			// podle nadskupin, bez vyloucenych typu
			Assert.Equal(new[] { "2", "3" }, Col(DataCore.GetLimitAttrGroups(mDb, 2, "'C_TC_3','C_TC_5'", "'XXX'", "ENG"), "IDCORPLIMITATTRGROUP"));
			Assert.Equal(new[] { "Law and language" }, Col(DataCore.GetLimitAttrGroupsNew(mDb, 2, "'C_TC_3','C_TC_5'", "'C_TC_5011'", "ENG"), "GROUPNAME"));
			Assert.Equal(new[] { "2", "3" }, Col(DataCore.GetOthAttrGroups(mDb, 2, "CZ"), "IDCORPLIMITATTRGROUP"));

			Assert.Equal("Kontokorent 1:", DataCore.GetAttrGroupSublimitRels(mDb, 2, 2).Rows.Cast<DataRow>().Single()["SUBLIMIT"]);
			DataRow lRel = DataCore.GetAttrGroupPartnerRels(mDb, 2).Rows.Cast<DataRow>().Single();
			// The single partner relation of group 2 ties partner 1 to sublimit 1. Both ids go
			// through Convert.ToInt64 so the comparison ignores the provider's numeric type.
			Assert.Equal(1L, Convert.ToInt64(lRel["IDPARTNER"]));
			Assert.Equal(1L, Convert.ToInt64(lRel["IDCORPSUBLIMIT"]));
			Assert.Equal("2", DataCore.GetOthAttrGroupPartnerRels(mDb, 3).Rows[0]["IDDOCUMENTITEM"].ToString());

			// zastaraly atribut se nevypisuje; rozhodne pravo je videt jen pri cizim pravu = Ano (zde Ne)
			Assert.Equal(new[] { "Availability period", "Repayment" }, Col(DataCore.GetGroupAttributes(mDb, 1, false, "ENG"), "NAME"));
			// With the flag false, both the foreign-law and the law-text attributes are returned.
			// With true, the law text is dropped because foreign law is "No" here.
			Assert.Equal(new[] { "C_TC_A_FOREIGN", "C_TC_A_LAWTEXT" }, Col(DataCore.GetGroupAttributes(mDb, 2, false, "CZ"), "CODE"));
			Assert.Equal(new[] { "C_TC_A_FOREIGN" }, Col(DataCore.GetGroupAttributes(mDb, 2, true, "CZ"), "CODE"));
			Assert.Equal(new[] { "C_TC_A_FOREIGN" }, Col(DataCore.GetGroupAttributesNew(mDb, 2, true, "CZ"), "CODE"));
			// The New variant with the flag off returns the same two attributes.
			Assert.Equal(2, DataCore.GetGroupAttributesNew(mDb, 2, false, "ENG").Rows.Count);
		}

		[Fact]
		public void CollateralsAndCovenants()
		{
			DataTable lColl = DataCore.GetLimitCollateralsTbl(mDb, 2);
			// Collaterals of limit 2 come in a fixed order, each with an English type name and a
			// separate Czech KZ type name.
			Assert.Equal(new[] { "Výrobní hala Brno", "Ručení Beta Invest" }, Col(lColl, "COLLATERALNAME"));
			Assert.Equal(new[] { "Real estate pledge", "Guarantee" }, Col(lColl, "TYPENAMEENG"));
			Assert.Equal("Zástava nemovitosti", lColl.Rows[0]["KZTYPENAME"]);
			Assert.Equal("Kontokorent 1:", DataCore.GetCollateralSublimitRels(mDb, 1, 2).Rows.Cast<DataRow>().Single()["SUBLIMIT"]);
			// Collateral 2 has no link to sublimit 2, so the table is empty.
			Assert.Empty(DataCore.GetCollateralSublimitRels(mDb, 2, 2).Rows);

			// The type id is passed as the raw object from the row. The result has nine control
			// rows, one per column, starting with VALUE.
			DataTable lControls = DataCore.GetCollateralTypeControl(mDb, lColl.Rows[0]["IDCOLLATERALTYPE"]);
			Assert.Equal(9, lControls.Rows.Count);
			Assert.Equal("VALUE", lControls.Rows[0]["COLUMNNAME"]);
			DataRow lCond = DataCore.GetCollateralTypeControlConds(mDb, 211).Rows.Cast<DataRow>().Single();
			// The condition makes INSURED, a YESNO column, visible when its value is "1".
			Assert.Equal(new object[] { "INSURED", "YESNO", "1" }, new[] { lCond["COLUMNNAME"], lCond["DATATYPE"], lCond["VALUEVISIBLE"] });
			Assert.Equal("0800 (Česká spořitelna)", DataCore.GetBankItemCodeCombi(mDb, 1));
			Assert.Equal("Česká republika", DataCore.GetCountryName(mDb, "CZ"));

			// kovenant DSCR je u partnera ulozeny, vlastni kapital ne
			DataTable lCov = DataCore.GetLimitCovenants(mDb, 1, "ENG");
			Assert.Equal(new[] { "Debt service coverage", "Equity ratio" }, Col(lCov, "TYPENAME"));
			Assert.Equal(new[] { "Y", "N" }, Col(lCov, "SAVED"));
			// The stored covenant value comes back as text. The unsaved covenant still has a row,
			// with SAVED = N and a null partner covenant id.
			Assert.Equal("1.2", lCov.Rows[0]["VALUE"]);
			Assert.Equal(DBNull.Value, lCov.Rows[1]["IDCORPLIMITPARTNERCOVENANT"]);
		}

		[Fact]
		public void Shifts()
		{
			// DataTable.Select filters the rows in memory by relation type 11 before Single picks
			// the bank guarantee row.
			Assert.Equal("Bank guarantee", DataCore.GetSubLimitShifts(mDb, 2, "ENG").Select("IDSHIFTRELTYPE = 11").Single()["PRODUCT"]);
			DataRow lBig = DataCore.GetSublimitBigShift(mDb, 1).Rows[0];
			// Only the new side of the big shift is filled; EXISTING is null.
			Assert.Equal(9000000m, Convert.ToDecimal(lBig["NEW"]));
			Assert.Equal(2m, Convert.ToDecimal(lBig["IDCURRENCY"]));
			Assert.Equal(DBNull.Value, lBig["EXISTING"]);
			Assert.Equal("IDLIMITTREE", DataCore.GetShiftProperty(mDb, "ID_CORPLIMITPROPERTY", 1).Rows.Cast<DataRow>().Single()["COLUMNNAME"]);
			Assert.Equal(new[] { "Malá Jana", "Dvořák Petr" }, Col(DataCore.GetShiftLimitPartner(mDb, 1), "PARTNER"));

			DataTable lGroups, lPartners, lAttrs;
			// Returns a flag and fills three out tables: groups, partner relations and attributes
			// carrying their original values.
			Assert.True(DataCore.GetLimitAttrGroupsShifts2(mDb, 1, "'C_TC_2001'", 1, "ENG", out lGroups, out lPartners, out lAttrs));
			Assert.Equal("Times", lGroups.Rows.Cast<DataRow>().Single()["GROUPNAME"]);
			Assert.Empty(lPartners.Rows);
			Assert.Equal("6 měsíců", lAttrs.Rows.Cast<DataRow>().Single()["ORIGINALVALUE"]);
			// For limit 2, no group matches, yet one partner relation and one attribute remain;
			// the attribute keeps its original list id.
			Assert.True(DataCore.GetLimitAttrGroupsShifts2(mDb, 2, "'C_TC_3'", "'XXX'", 1, "CZ", out lGroups, out lPartners, out lAttrs));
			Assert.Empty(lGroups.Rows);
			Assert.Equal("1", lPartners.Rows.Cast<DataRow>().Single()["IDCORPSUBLIMIT"].ToString());
			Assert.Equal("271", lAttrs.Rows.Cast<DataRow>().Single()["ORIGINALIDLIST"].ToString());
			// With 2 instead of 1 in the fourth-from-last argument, the same call returns false.
			Assert.False(DataCore.GetLimitAttrGroupsShifts2(mDb, 1, "'C_TC_2001'", 2, "CZ", out lGroups, out lPartners, out lAttrs));

			DataTable lColl, lCollRel, lCollAttr;
			Assert.True(DataCore.GetLimitCollateralsShifts2(mDb, 2, 1, out lColl, out lCollRel, out lCollAttr));
			Assert.Equal("Ručení Beta Invest", lColl.Rows.Cast<DataRow>().Single()["COLLATERALNAME"]);
			Assert.Empty(lCollRel.Rows);
			// The attribute table holds one row per column. The VALUE row keeps the original
			// numeric value in ORIGINALNVALUE.
			Assert.Equal(14000000m, Convert.ToDecimal(lCollAttr.Select("COLUMNNAME = 'VALUE'").Single()["ORIGINALNVALUE"]));
			Assert.True(DataCore.GetLimitCollateralsShifts2(mDb, 1, 1, out lColl, out lCollRel, out lCollAttr));
			// Collateral shifts of limit 1 report two relations, both of type 12.
			Assert.Equal(new[] { "12", "12" }, Col(lCollRel, "IDSHIFTRELTYPE"));

			DataTable lCov, lCovDetails;
			Assert.True(DataCore.GetLimitCovenantsShifts2(mDb, 1, 1, "CZ", out lCov, out lCovDetails));
			Assert.Equal("Vlastní kapitál", lCov.Rows.Cast<DataRow>().Single()["TYPENAME"]);
			// Covenant detail changes list the affected columns, here operator and check date, in
			// that order.
			Assert.Equal(new[] { "IDOPERATOR", "CHECKDATE" }, Col(lCovDetails, "COLUMNNAME"));
		}

		[Fact]
		public void OverLimitsAndDrawings()
		{
			DateTime lDate = new DateTime(2024, 6, 1);
			DataTable lLimits = DataCore.GetOverLimits(mDb, 1, "ENG", lDate);
			// limit 1 bez sublimitu, ramec po sublimitech 1 a 2, a spolecne prekroceni
			Assert.Equal(new[] { "N", "N", "N", "Y" }, Col(lLimits, "OVER"));
			Assert.Equal(new[] { "", "1", "2", "" }, Col(lLimits, "IDCORPSUBLIMIT"));
			Assert.Equal(new[] { "0", "2", "2", "0" }, Col(lLimits, "SLIMCNT"));
			Assert.Equal("FX/Derivative deals (0)", lLimits.Rows[0]["LIMITNAMEEURMIO"]);
			Assert.StartsWith("Bank guarantee<br>(", lLimits.Rows[2]["SUBLIMITNAMECZK"].ToString());
			// The combined row joins two names with " + ", and each name is followed by a line
			// break tag and a parenthesised amount.
			Assert.Matches(@"^FX/Derivative deals<br>\(.+\) \+ Bank guarantee<br>\(.+\)$", lLimits.Rows[3]["LIMITNAMEEUR"].ToString());

			Assert.Equal(4, DataCore.GetOverDrawLimitValues(mDb, 1).Rows.Count);
			DataTable lDraws = DataCore.GetOverDrawings(mDb, 1);
			// Partners that share a row are joined with " + ", each followed by their identifier.
			Assert.Equal(new[] { "Alfa Stroj a.s.(12345678)", "Dvořák Petr(7001011234) + Beta Invest s.r.o.(87654321)" }, Col(lDraws, "PARTNER"));
			// v EUR aktualnim kurzem (24,5)
			Assert.Equal(489795.92m, Math.Round(Convert.ToDecimal(lDraws.Rows[0]["LIMITEUR"]), 2));
			// The note is returned as a single stored text.
			Assert.Equal("Přečerpání sublimitů schváleno do 30.6.2024.", DataCore.GetOverLimitNote(mDb, 1));
		}

		[Fact]
		public void ListAndCurrencyLookups()
		{
			Assert.Equal("Kontokorent", DataCore.GetListItemName(mDb, "C_TC_PRODUCT", 103, "CZ"));
			Assert.Equal("Overdraft", DataCore.GetListItemName(mDb, "C_TC_PRODUCT", 103, "ENG"));
			// polozka 105 uz neplati
			Assert.Equal(string.Empty, DataCore.GetListItemName(mDb, "C_TC_PRODUCT", 105, "CZ"));
			Assert.Equal("Zrušený produkt", DataCore.GetListItemName(mDb, "C_TC_PRODUCT", 105, "CZ", false));
			Assert.Equal(string.Empty, DataCore.GetListItemCode(mDb, "C_TC_PRODUCT", 105));
			// An id that exists in another list gives an empty string, so lookups are scoped to
			// the named list.
			Assert.Equal(string.Empty, DataCore.GetListItemName(mDb, "C_TC_LIMITTREE", 103, "CZ"));
			Assert.Equal("C_TC_VAR2", DataCore.GetListItemCode(mDb, "C_TC_VARIABLE", 182));
			Assert.Equal(">=", DataCore.GetListItemNote(mDb, "C_TC_COVOPERATOR", 231));
			Assert.Equal(182, DataCore.GetIdListByCode(mDb, "C_TC_VARIABLE", "C_TC_VAR2"));
			// An unknown or invalid code gives 0 rather than an exception.
			Assert.Equal(0, DataCore.GetIdListByCode(mDb, "C_TC_PRODUCT", "C_TC_P_OLD"));
			Assert.Equal("CZK, EUR", DataCore.GetMultiAttributeText(mDb, "CURRENCY", "1,2", "CZ"));
			// The ids arrive as one comma-separated string, and the names are joined with ", " in
			// id order.
			Assert.Equal("Overdraft, Bank guarantee", DataCore.GetMultiAttributeText(mDb, "C_TC_PRODUCT", "103,104", "ENG"));

			Assert.Equal(25m, CurrencyRate.GetCurrencyRate(mDb, "EUR", new DateTime(2023, 6, 1)));
			Assert.Equal(24.5m, CurrencyRate.GetCurrencyRate(mDb, "EUR", new DateTime(2024, 6, 1)));
			// A currency with no rate throws a plain Exception. Assert.Throws needs that exact
			// type, so a derived exception would fail the test.
			Assert.Throws<Exception>(() => CurrencyRate.GetCurrencyRate(mDb, "GBP", new DateTime(2024, 6, 1)));
		}
	}
}
