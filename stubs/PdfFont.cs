// Helper of the stand-ins PdfUtils and PDF (no maker's class): the font they print with -
// DejaVu Sans (Debian package fonts-dejavu-core) for Czech diacritics, Helvetica when absent.
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Stubs
{
	internal static class PdfFont
	{
		private const string DEJAVU = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

		private static BaseFont mBaseFont;

		public static Font Get(float aSize)
		{
			if (mBaseFont == null)
				mBaseFont = File.Exists(DEJAVU) ? BaseFont.CreateFont(DEJAVU, BaseFont.IDENTITY_H, BaseFont.EMBEDDED) : BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
			return new Font(mBaseFont, aSize);
		}
	}
}
