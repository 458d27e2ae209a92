/*
 * Exercises BarcodeReader end to end on PNG and PDF files written to temp files. Codes are drawn
 * into Skia bitmaps with ZXing.Net's writer, saved, read back, and checked for text, type, page,
 * orientation, threshold, error codes and page events. The side-by-side QR and Code 128 image is
 * built once in a static field and shared by several tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SkiaSharp;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;
using ZXing;
using static PrivaNix.BarcodeTypeEnum;
using static ZXing.BarcodeFormat;

namespace PrivaNix.Tests {
	public class BarcodeReaderTests
	{
		private const string QrText = "PrivaNix QR", Code128Text = "CODE-128";

		// The codes 240 pixels apart, in the given grey on white, turned clockwise if asked.
		private static SKBitmap Draw(byte shade, bool turned, params BarcodeFormat[] formats)
		{
			// Each code gets a 240-pixel slot with a 20-pixel margin, and a 200 by 160 code fits
			// inside a 200-pixel strip. When turned, x becomes the row and 179 - y the column, so
			// the code's top lands on the right.
			SKBitmap bitmap = turned ? new SKBitmap(200, 240 * formats.Length) : new SKBitmap(240 * formats.Length, 200);
			bitmap.Erase(SKColors.White);
			for (int i = 0; i < formats.Length; i++)
			{
				ZXing.Common.BitMatrix matrix = new MultiFormatWriter().encode(formats[i] == QR_CODE ? QrText : Code128Text, formats[i], 200, 160);
				for (int y = 0; y < matrix.Height; y++)
					for (int x = 0; x < matrix.Width; x++)
						if (matrix[x, y])
							bitmap.SetPixel(turned ? 179 - y : 20 + 240 * i + x, turned ? 20 + 240 * i + x : 20 + y, new SKColor(shade, shade, shade));
			}
			return bitmap;
		}

		private static byte[] Png(SKBitmap bitmap)
		{
			return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
		}

		private static string Save(byte[] data)
		{
			string file = Path.GetTempFileName();
			File.WriteAllBytes(file, data);
			return file;
		}

		/// <summary>
		/// Black QR code in the first slot and Code 128 in the second.
		/// </summary>
		private static readonly string s_sideBySide = Save(Png(Draw(0, false, QR_CODE, CODE_128)));

		[Fact]
		public void FindsQrCodeAndCode128SideBySide()
		{
			BarcodeReader reader = new BarcodeReader();
			List<(int, int)> pages = new();
			reader.PageProcessingCompleted += (page, status) => pages.Add((page, status));
			// Sorting by left edge puts the QR code, drawn in the first slot, first.
			Barcode[] barcodes = reader.ReadFromFile(s_sideBySide).OrderBy(barcode => barcode.Left).ToArray();
			Assert.Equal(new[] { (1, 0) }, pages);
			Assert.Equal(new[] { (QrText, BT_QRCode), (Code128Text, BT_Code128) }, barcodes.Select(barcode => (barcode.BarcodeString, barcode.Type)));
			Assert.All(barcodes, barcode => Assert.Equal((1, BarcodeOrientationEnum.BO_LeftToRight, 0f), (barcode.Page, barcode.Orientation, barcode.Angle)));
			// The Code 128 box must start within the second 240-pixel slot.
			Assert.InRange(((Rectangle)barcodes[1].BoundingRectangle).Left, 240, 480);
			// The short QR text fits version 1, which is 21 modules a side.
			Assert.Equal((1, 21, 0), (barcodes[0].QRVersion, barcodes[0].Dim1, barcodes[0].ErrorCorrectionLevel));
		}

		/// <summary>
		/// UCC-128 alone finds nothing because the drawn Code 128 has no ]C1 identifier. Code 11
		/// has no format in the reader's table, so ReadPage searches nothing.
		/// </summary>
		[Theory]
		[InlineData(BT_All_2D, QrText)]
		[InlineData(BT_All_1D, Code128Text)]
		[InlineData(BT_UCC128, null)]
		[InlineData(BT_Code11, null)]
		public void FindsOnlyTheTypesInTheMask(BarcodeTypeEnum types, string text)
		{
			BarcodeReader reader = new BarcodeReader();
			reader.BarcodeTypes = types;
			Assert.Equal(text == null ? new string[0] : new[] { text }, reader.ReadFromFile(s_sideBySide).Select(barcode => barcode.BarcodeString));
		}

		[Fact]
		public void TurnedImageReadsTopToBottom()
		{
			string file = Save(Png(Draw(0, true, QR_CODE, CODE_128)));
			BarcodeReader reader = new BarcodeReader();
			Barcode[] barcodes = reader.ReadFromFile(file);
			Assert.Equal(2, barcodes.Length);
			Assert.All(barcodes, barcode => Assert.Equal((BarcodeOrientationEnum.BO_TopToBottom, 90f), (barcode.Orientation, barcode.Angle)));
			// Limiting orientation to left-to-right filters out both turned codes after decoding.
			reader.Orientation = BarcodeOrientationEnum.BO_LeftToRight;
			Assert.Empty(reader.ReadFromFile(file));
		}

		[Fact]
		public void UnreadableFilesGiveTheirCodes()
		{
			BarcodeReader reader = new BarcodeReader();
			// Codes 1, 2 and 3 come from a missing file, bytes no image codec recognizes, and a
			// bare PDF header that PdfPig cannot open.
			Assert.Equal(1, Assert.Throws<BarcodeReaderException>(() => reader.ReadFromFile(s_sideBySide + ".missing")).HResult);
			Assert.Equal(2, Assert.Throws<BarcodeReaderException>(() => reader.ReadFromFile(Save(new byte[] { 1, 2, 3 }))).HResult);
			Assert.Equal(3, Assert.Throws<BarcodeReaderException>(() => reader.ReadFromFile(Save("%PDF-1.7"u8.ToArray()))).HResult);
		}

		[Fact]
		public void ThresholdModesBinarizeLowContrast()
		{
			// Grey 170 on white: at the default fixed threshold of 128 every pixel turns white,
			// and at 200 the bars turn black. Multiple mode passes 32 through 160 before 192 first
			// reads it.
			string file = Save(Png(Draw(170, false, CODE_128)));
			BarcodeReader reader = new BarcodeReader();
			reader.ThresholdMode = ThresholdModeEnum.TM_Fixed;
			Assert.Empty(reader.ReadFromFile(file));
			reader.Threshold = 200;
			Assert.Equal(200, Assert.Single(reader.ReadFromFile(file)).Threshold);
			reader.ThresholdMode = ThresholdModeEnum.TM_Multiple;
			Assert.Equal(192, Assert.Single(reader.ReadFromFile(file)).Threshold);
		}

		[Theory]
		[InlineData(PDFReadingTypeEnum.PDF_Render)]
		[InlineData(PDFReadingTypeEnum.PDF_Images)]
		public void ReadsEachPdfPage(PDFReadingTypeEnum readingType)
		{
			PdfDocumentBuilder builder = new PdfDocumentBuilder();
			PdfPageBuilder first = builder.AddPage(PageSize.A4);
			// Page one holds the QR code plus text and page two the Code 128, each in a 240 by 200
			// point box.
			first.AddPng(Png(Draw(0, false, QR_CODE)), new PdfRectangle(50, 500, 290, 700));
			first.AddText("Page one", 12, new PdfPoint(50, 750), builder.AddStandard14Font(Standard14Font.Helvetica));
			builder.AddPage(PageSize.A4).AddPng(Png(Draw(0, false, CODE_128)), new PdfRectangle(50, 500, 290, 700));
			BarcodeReader reader = new BarcodeReader();
			reader.PDFReadingType = readingType;
			List<(int, int)> pages = new();
			reader.PageProcessingCompleted += (page, status) => pages.Add((page, status));
			Barcode[] barcodes = reader.ReadFromFile(Save(builder.Build()));
			// Both reading modes must report each page with status 0 and return barcodes in page
			// order.
			Assert.Equal(new[] { (1, 0), (2, 0) }, pages);
			Assert.Equal(new[] { (1, QrText), (2, Code128Text) }, barcodes.Select(barcode => (barcode.Page, barcode.BarcodeString)));
		}
	}
}
