/*
 * Decodes barcodes from image and PDF files with ZXing.Net, using SkiaSharp to decode images and
 * PdfPig to open and render PDFs. ReadFromFile checks the bytes for a PDF header and turns the
 * image, or each PDF page or embedded image, into a bitmap. It hands each bitmap to ReadPage along
 * with one shared result list. ReadPage grays and may threshold the bitmap, decodes it with the
 * formats the type mask selects, and keeps results that pass both the type and orientation masks.
 * The settings fields are read on each call, so changing them affects later reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Rendering.Skia;
using ZXing;
using ZXing.Common;
using static PrivaNix.BarcodeTypeEnum;
using static PrivaNix.ThresholdModeEnum;
using static ZXing.BarcodeFormat;

namespace PrivaNix {
	/// <summary>
	/// Finds the barcodes in an image or PDF file.
	/// </summary>
	public class BarcodeReader
	{
		// Codes of a BarcodeReaderException's HResult and of a page's status.
		private const int FileNotFound = 1, NotAnImage = 2, NotAPdf = 3, ImageNotConverted = 4;

		// Each type bit and the ZXing.Net format that decodes it; the bits not here find nothing.
		private static readonly (BarcodeTypeEnum Type, BarcodeFormat Format)[] s_formats =
		{
			(BT_Code39, CODE_39), (BT_Code39Extended, CODE_39), (BT_Code93, CODE_93), (BT_Code128, CODE_128),
			(BT_UCC128, CODE_128), (BT_Codabar, CODABAR), (BT_Inter2of5, ITF), (BT_EAN8, EAN_8), (BT_UPCE, UPC_E),
			(BT_EAN13, EAN_13), (BT_UPCA, UPC_A), (BT_PDF417, PDF_417), (BT_DataMatrix, DATA_MATRIX), (BT_QRCode, QR_CODE),
			(BT_IntelligentMail, IMB), (BT_PharmaCode, PHARMA_CODE), (BT_RSS14, RSS_14), (BT_RSSExpanded, RSS_EXPANDED),
		};

		/// <summary>
		/// The threshold of 128 applies only in TM_Fixed mode; TM_Multiple uses its own list.
		/// </summary>
		private BarcodeTypeEnum m_BarcodeTypes = BT_All;
		private BarcodeOrientationEnum m_Orientation = BarcodeOrientationEnum.BO_All;
		private ThresholdModeEnum m_ThresholdMode = TM_Automatic;
		private int m_Threshold = 128;
		private PDFReadingTypeEnum m_PDFReadingType = PDFReadingTypeEnum.PDF_Render;

		/// <summary>
		/// Raised after each page is read, even with no barcodes, with a status of 0 or
		/// ImageNotConverted; an image file counts as page 1.
		/// </summary>
		public event PageProcessingCompleted PageProcessingCompleted;

		public BarcodeTypeEnum BarcodeTypes { get { return m_BarcodeTypes; } set { m_BarcodeTypes = value; } }
		public BarcodeOrientationEnum Orientation { get { return m_Orientation; } set { m_Orientation = value; } }
		public ThresholdModeEnum ThresholdMode { get { return m_ThresholdMode; } set { m_ThresholdMode = value; } }
		public int Threshold { get { return m_Threshold; } set { m_Threshold = value; } }
		public PDFReadingTypeEnum PDFReadingType { get { return m_PDFReadingType; } set { m_PDFReadingType = value; } }

		/// <summary>
		/// Throws BarcodeReaderException with code FileNotFound, NotAnImage or NotAPdf; results
		/// come in page order.
		/// </summary>
		public Barcode[] ReadFromFile(string fileName)
		{
			if (!File.Exists(fileName))
				throw new BarcodeReaderException(FileNotFound, "File not found: " + fileName);
			byte[] data = File.ReadAllBytes(fileName);
			List<Barcode> found = new List<Barcode>();
			// Any file not starting with the bytes %PDF is treated as an image, whatever its name.
			if (!data.AsSpan().StartsWith("%PDF"u8))
			{
				using (SKCodec codec = SKCodec.Create(new MemoryStream(data)))
				{
					// SKCodec.Create gives null when no Skia codec recognizes the bytes.
					if (codec == null)
						throw new BarcodeReaderException(NotAnImage, "Not a readable image: " + fileName);
					// ReadPage disposes the bitmap it is given, so it is not wrapped in a using
					// here.
					ReadPage(SKBitmap.Decode(codec), 1, found);
				}
				PageProcessingCompleted?.Invoke(1, 0);
				return found.ToArray();
			}
			PdfDocument document;
			// Any exception PdfPig throws while opening, such as for a bare header, becomes
			// NotAPdf carrying its message.
			try
			{
				document = PdfDocument.Open(data);
			}
			catch (Exception e)
			{
				throw new BarcodeReaderException(NotAPdf, "Not a readable PDF: " + e.Message);
			}
			using (document)
			{
				// Needed for GetPageAsSKBitmap to render pages; page numbers run from 1.
				document.AddSkiaPageFactory();
				for (int page = 1; page <= document.NumberOfPages; page++)
				{
					int status = 0;
					// PDF_Images reads each embedded image separately, and one that cannot become
					// a PNG sets ImageNotConverted without stopping the rest. Any other mode
					// renders the whole page at scale 2 on white.
					if (m_PDFReadingType == PDFReadingTypeEnum.PDF_Images)
					{
						foreach (IPdfImage image in document.GetPage(page).GetImages())
							if (image.TryGetPng(out byte[] png))
								ReadPage(SKBitmap.Decode(png), page, found);
							else
								status = ImageNotConverted;
					}
					else
						ReadPage(document.GetPageAsSKBitmap(page, 2f, SKColors.White), page, found);
					PageProcessingCompleted?.Invoke(page, status);
				}
			}
			return found.ToArray();
		}

		private void ReadPage(SKBitmap bitmap, int page, List<Barcode> found)
		{
			// Code 39 and its extended form share CODE_39, as Code 128 and UCC-128 share CODE_128,
			// hence Distinct.
			BarcodeFormat[] formats = s_formats.Where(f => (m_BarcodeTypes & f.Type) != 0).Select(f => f.Format).Distinct().ToArray();
			// Pharmacode has no start or stop pattern, so the bars of any other code read as one:
			// it is searched only on its own.
			if (formats.Length > 1)
				formats = formats.Where(format => format != PHARMA_CODE).ToArray();
			int width = bitmap.Width, height = bitmap.Height;
			// The using on bitmap disposes the caller's bitmap here, even when the format check
			// below returns early.
			byte[] gray;
			// Drawn on white, as an RGBA image does not decode straight to Gray8.
			using (bitmap)
			using (SKBitmap grayBitmap = new SKBitmap(width, height, SKColorType.Gray8, SKAlphaType.Opaque))
			using (SKCanvas canvas = new SKCanvas(grayBitmap))
			{
				canvas.Clear(SKColors.White);
				canvas.DrawBitmap(bitmap, 0, 0);
				gray = grayBitmap.Bytes;
			}
			// With no formats ZXing.Net would search them all.
			if (formats.Length == 0)
				return;
			// Extended mode is used only when BT_Code39Extended is set without BT_Code39; with
			// both set, plain Code 39 is decoded.
			bool code39Extended = (m_BarcodeTypes & (BT_Code39 | BT_Code39Extended)) == BT_Code39Extended;
			// TM_Adaptive uses the local HybridBinarizer. Every other mode uses the global
			// histogram binarizer, which in the fixed modes receives an image already reduced to
			// black and white.
			BarcodeReaderGeneric reader = new BarcodeReaderGeneric(null, source => m_ThresholdMode == TM_Adaptive
				? new HybridBinarizer(source) : new GlobalHistogramBinarizer(source), null);
			reader.Options = new DecodingOptions { TryHarder = true, PossibleFormats = formats, UseCode39ExtendedMode = code39Extended };
			bool fixedThreshold = m_ThresholdMode == TM_Fixed || m_ThresholdMode == TM_Multiple;
			// TM_Multiple tries seven thresholds from 32 to 224. Other modes run one pass, whose
			// threshold of 0 in automatic or adaptive mode is only recorded on the results.
			int[] thresholds = m_ThresholdMode == TM_Multiple ? new[] { 32, 64, 96, 128, 160, 192, 224 }
				: new[] { fixedThreshold ? m_Threshold : 0 };
			foreach (int threshold in thresholds)
			{
				// Pixels below the threshold go black: at 200 a grey of 170 becomes 0, while at
				// 128 it becomes 255 and the bars vanish.
				byte[] luminance = fixedThreshold ? Array.ConvertAll(gray, pixel => pixel < threshold ? (byte)0 : (byte)255) : gray;
				// DecodeMultiple gives null when nothing is found. The mask filter runs after
				// decoding, so types that share a format still honour the mask. Only the first
				// pass that leaves a barcode counts.
				Barcode[] barcodes = (reader.DecodeMultiple(new RGBLuminanceSource(luminance, width, height, RGBLuminanceSource.BitmapFormat.Gray8)) ?? new Result[0])
					.Select(result => new Barcode(result, TypeOf(result, code39Extended), page, threshold))
					.Where(barcode => (m_BarcodeTypes & barcode.Type) != 0 && (m_Orientation & barcode.Orientation) != 0).ToArray();
				if (barcodes.Length > 0)
				{
					found.AddRange(barcodes);
					return;
				}
			}
		}

		/// <summary>
		/// Code 128 counts as UCC-128 when its symbology identifier is ]C1, which marks GS1 data.
		/// Other formats map back through the table, where each of them appears once.
		/// </summary>
		private static BarcodeTypeEnum TypeOf(Result result, bool code39Extended) => result.BarcodeFormat switch
		{
			CODE_39 => code39Extended ? BT_Code39Extended : BT_Code39,
			CODE_128 => "]C1".Equals(Barcode.Metadata(result, ResultMetadataType.SYMBOLOGY_IDENTIFIER)) ? BT_UCC128 : BT_Code128,
			_ => s_formats.First(f => f.Format == result.BarcodeFormat).Type,
		};
	}
}
