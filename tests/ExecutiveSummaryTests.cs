/*
 * Renders executive summary PDFs through ExportCore for folder 1 in several export variants and
 * languages, extracts the text of every page, and matches fixed fragments of it. Export works in a
 * throwaway temp directory that is deleted afterwards. AssertCommonParts checks the header,
 * analysis and forbearance sections shared by the English variants, and the other facts cover
 * partner numbering, booking values, real-estate types, the cover sheet and forbearance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using cz.belletix.db;
using cz.belletix.ISRCorporateBase;
using iTextSharp.text.pdf;
using RB.Isor.Common.Pdf;
using Xunit;

namespace EldeRio.Tests
{
	/// <summary>Executive summary (ExportCore.PrintExecutiveSummaryToPdf), titulni list a forbearance nad seedem slozky 1.</summary>
	public class ExecutiveSummaryTests
	{
		private readonly DBLib mDb = Db.Open();

		private static string AllText(byte[] aPdf)
		{
			// Joins the text of pages 1 to NumberOfPages and removes "\r", so every expected
			// fragment can use "\n" alone.
			return string.Concat(Enumerable.Range(1, new PdfReader(aPdf).NumberOfPages).Select(p => PdfTests.Text(aPdf, p))).Replace("\r", "");
		}

		private string Export(string aExportType, string aCodeLanguage, long aIdApprovalProcedure = 1)
		{
			// A GUID-named directory with a trailing separator keeps each export's files apart.
			// The finally block deletes it even when rendering throws.
			string lTmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(lTmp);
			try {
				return AllText(new ExportCore().PrintExecutiveSummaryToPdf(mDb, lTmp, 1, aIdApprovalProcedure, aExportType, true, aCodeLanguage, null));
			} finally {
				Directory.Delete(lTmp, true);
			}
		}

		private static int Count(string aText, string aPart)
		{
			// Regex.Escape makes the count literal, so "\n", "(" and "." in fragments are not
			// treated as patterns.
			return Regex.Matches(aText, Regex.Escape(aPart)).Count;
		}

		// spolecne casti vsech variant: hlavicka, TaC limitu 1 a 2, analyza (management, track record, RORWA) a forbearance
		private static void AssertCommonParts(string aText)
		{
			Assert.StartsWith("Executive Summary\nUF-2024-0001, 15.1.2024 - 1.3.2024\nSynopsis\nKlient žádá o navýšení rámce.\n", aText);
			// Two Borrower labels, one for each limit's terms section.
			Assert.Equal(2, Count(aText, "\nBorrower\n"));
			Assert.Contains("Management Team\nAlfa Stroj a.s.\nBeta Invest s.r.o.\nPortfolio Information\nPortfolio bez prodlení.", aText);
			Assert.Contains("Track Record\nIs the client in default?\nNo\nbez poznámky\nOther facts?\nVlastní odpověď", aText);
			// The RORWA block appears twice in the shared text.
			Assert.Equal(2, Count(aText, "RORWA p.a. (in bps)\n136\n137\n138"));
			Assert.Contains("\nThe annex lists the five largest customers of the company.", aText);
			Assert.EndsWith("Forbearance\nUF-2024-0001, 15.1.2024 - 1.3.2024\nReason\nDočasný výpadek tržeb po ztrátě odběratele.\nMeasures\nOdklad splátek jistiny o 6 měsíců.\n", aText);
		}

		[Fact]
		public void Cyrenor()
		{
			string lText = Export("CYRENOR", "ENG");

			AssertCommonParts(lText);
			// cislovani partneru a necerpajici spoludluznici; bookingova hodnota schvaleneho procesu
			Assert.Contains("Borrower\n#1 Alfa Stroj a.s. + #2 Dvořák Petr (Co-signer: Beta Invest s.r.o.)\nLimit type\nFX/Derivatives\nOld conditions\nYes\n", lText);
			Assert.Contains("Borrower\n#1 Alfa Stroj a.s. (Co-signer: Malá Jana)\nLimit type\nLoans\n", lText);
			Assert.Contains("Amount\nBooking value 5 000 000.00.CZK (Face value 5 000 000.00.CZK)\nPurpose\nWorking capital\n", lText);
			// ucel 09 (refinancovani) bez vazby na ucel refinancovani
			Assert.Contains("Purpose\nRefinancing\nRefinancing purpose relation:\nRefinanced creditor:\nRefinanced credit:\n", lText);
			// FX limit: MTM ztrata; ramec: cerpani pres sublimity, promenna sazba, poplatky, dokumentace
			Assert.Contains("\nMTM loss\n", lText);
			Assert.Contains("Drawing as\nFrame Overdraft 1:, Bank guarantee 2:\n", lText);
			Assert.Contains("Overdraft 1: 10 000 000.00 CZK\nBank guarantee 2: 200 000.00 EUR\nVariable\nFloating\nPRIBOR 3M + 1,5 %\n", lText);
			Assert.Contains("Flat fee\n0.5 CZK\nCommitment fee\n0.25\nAdministration fee\nNo\n", lText);
			Assert.Contains("Kontokorent 1: - Real estate pledge\n Value: 15 000 000.00,  Currency: CZK,  Insured: Yes,  Insurer: Kooperativa", lText);
			Assert.Contains(" Foreign law: No\n", lText);
			Assert.Contains("Documentation\nLaw: Czech, Language: Czech\n", lText);
			Assert.Contains("Deviation: LTV exceeded\nDescription: LTV 85 %\nReason: Silný cash flow", lText);
			// kovenant DSCR ulozeny, vlastni kapital ne
			Assert.Contains("Covenants\nAlfa Stroj a.s. DSCR >= 1.2  Yearly 30.6.2024 \n - covenant detail wasn't saved by user\n", lText);
		}

		[Fact]
		public void Cyrenor2()
		{
			string lText = Export("CYRENOR2", "ENG");

			AssertCommonParts(lText);
			Assert.Contains("Borrower\n#1 Alfa Stroj a.s. + #2 Dvořák Petr (Co-signer: Beta Invest s.r.o.)\n", lText);
			// atributy i zajisteni po radcich, zajisteni s typem KZ
			Assert.Contains("#1-Times\n Availability period: 12 měsíců, \n Repayment: Monthly\n", lText);
			Assert.Contains("Overdraft 1: - Real estate pledge\nZástava nemovitosti\n Value: 15 000 000.00, \n", lText);
			// This variant writes the amount with comma decimals, unlike CYRENOR.
			Assert.Contains("Booking value 30 000 000,00,CZK (Face value 30 000 000,00,CZK)", lText);
		}

		[Fact]
		public void BigShiftShowsOriginalValuesAndDeletions()
		{
			string lText = Export("BIGSHIFT", "ENG");

			AssertCommonParts(lText);
			// Shift exports append "(originally …)" to changed values and list removed items as
			// "Deleted (…)".
			Assert.Contains("Borrower\n#1 Alfa Stroj a.s. + #2 Dvořák Petr + Deleted (Malá Jana) (Co-signer: Beta Invest s.r.o.)\nLimit type\nFX/Derivatives (originally Loans)\n", lText);
			Assert.Contains("Availability period: 12 měsíců (originally 6 měsíců)", lText);
			Assert.Contains("Value: 15 000 000.00 (originally 14 000 000,00)", lText);
			Assert.Contains("\nDeleted (Výrobní hala Brno)\n", lText);
			Assert.Contains("DSCR >= 1.2  Yearly 30.6.2024  (originally <=  Yearly 30.6.2023 )", lText);
			Assert.Contains("Overdraft 10 000 000,00  CZK (originally 9 000 000,00 EUR)\nBank guarantee 200 000,00 EUR\nVariable\nFloating\nPRIBOR 3M + 1,5 %\n", lText);
			Assert.Contains("Foreign law: 272 (originally 271)", lText);
			Assert.Contains(" - Guarantee\n Guarantor: Beta Invest s.r.o. (87654321),  Guaranteed amount: 5 000 000.00", lText);
			// ramec: zavaznost, zmena jen popisu promenne sazby, smazany sublimit; typ nemovitosti driv prazdny; smazane zajisteni bez banky, meny a typu
			Assert.Contains("Committed / Uncommitted\nCommitted (originally Uncommitted)\nDrawing as\nKontokorent, Záruky, Deleted (Starý kontokorent)\n", lText);
			Assert.Contains("Amount\n30 000 000,00 CZK\nPRIBOR 3M + 1,5 % (originally 30 000 000,00 CZK\nPRIBOR 1M + 2 %)\n", lText);
			Assert.Contains("Real estate type: Production hall (originally ),", lText);
			// A deleted collateral prints empty bank, currency and real-estate type values.
			Assert.Contains("Deleted (Sklad Ostrava)\n Value: 8 000 000.00,  Currency: ,  Insured: No,  Real estate type: ,  Bank: ,", lText);
		}

		[Fact]
		public void LocalExportHasCzechLabels()
		{
			string lText = Export("CYRENOR_LOC", "CZ");

			Assert.Contains("Dlužník\n#1 Alfa Stroj a.s. + #2 Dvořák Petr (nečerpající spoludlužník: Beta Invest s.r.o.)\nTyp limitu\nFX/Derivatives\nPůvodní podmínky\nAno\nSystém\nMidas\nProdukt\nDerivátové obchody\n", lText);
			Assert.Contains("Účel\nProvozní financování\n", lText);
			Assert.Contains("Rozhodné právo: České, Jazyk: čeština", lText);
			Assert.Contains("Smluvní ujednání\nAlfa Stroj a.s. DSCR >= 1.2  Ročně 30.6.2024 \n - detail ukazatele nebyl uživatelem vyplněn\n", lText);
			Assert.Contains(" Doba čerpání: 12 měsíců,  Splácení: Měsíčně\n", lText);
			// The local export has Czech labels only, so no English label may appear.
			Assert.DoesNotContain("Borrower", lText);
		}

		[Fact]
		public void PartnerNumbersBookingValueAndRealEstateTypes()
		{
			// vsichni partneri vsech limitu dokumentu (i spoludluznici), poradi podle limitu
			Assert.Equal(new Dictionary<string, string> { { "1", "#1" }, { "2", "#2" }, { "3", "#3" }, { "4", "#4" } }, isrEssApprovalFolder.GetPartnerNumsForExport(mDb, 2));
			Assert.True(isrEssApprovalFolder.IsProcedureBookingValue(mDb, 1));
			Assert.False(isrEssApprovalFolder.IsProcedureBookingValue(mDb, 2));
			// neschvaleny proces 2 bere aktualni dokumenty slozky a uvadi nominalni hodnotu
			string lText = Export("CYRENOR", "ENG", 2);
			Assert.Contains("Amount\n5 000 000.00.CZK\n", lText);
			Assert.DoesNotContain("Booking value", lText);

			Assert.Equal("Zástava nemovitosti", isrCollateralSheetNew.GetTypNemovitosti(mDb, 211, 2, "CZ"));
			// Type 212 gives an empty string rather than null.
			Assert.Equal(string.Empty, isrCollateralSheetNew.GetTypNemovitosti(mDb, 212, 1, "CZ"));
		}

		[Fact]
		public void CoverSheetAndForbearance()
		{
			// The cover part is built as a Word file and converted to PDF before its text is read.
			string lCover = AllText(PdfUtils.PrintWordFileToPdf(CreditLimitPurposeFormatter.CreateCYRENORExportPartForPdf(mDb, mDb, 1, 1, Path.GetTempPath(), "ENG", new DateTime(2024, 3, 1))));
			Assert.Contains("UF-2024-0001, 15.1.2024 - 1.3.2024\nApproval date: 1.3.2024\nClosed by: Svobodová Eva\nLast step: Schválení\n", lCover);
			Assert.Contains("Product\nLimit type\nAmount\nFX/Derivative deals\nFX/Derivatives\n5 000 000,00,CZK\nFrame facility\nLoans\n30 000 000,00,CZK\n", lCover);

			Assert.NotEmpty(CreditLimitPurposeFormatter.CreateForbearance(mDb, 1, 2, "ENG"));
			// The arguments (2, 1) produce no forbearance output, while (1, 2) do.
			Assert.Empty(CreditLimitPurposeFormatter.CreateForbearance(mDb, 2, 1, "ENG"));
		}
	}
}
