/*
 * Declares the option enums and the page callback delegate used by the barcode reader.
 */
namespace PrivaNix {
	/// <summary>
	/// The types are bit flags. BT_All_2D joins MicroQRCode, QRCode, DataMatrix and PDF417
	/// (0x400000 | 0x8000 | 0x4000 | 0x2000), BT_All_1D holds every other flag, and BT_All, -1, has
	/// every bit set.
	/// </summary>
	public enum BarcodeTypeEnum { BT_All = -1,
		  BT_All_2D = 0x40E000,
		  BT_All_1D = 0xFBF1FFF,
		  BT_RSSExpanded = 0x8000000,
		  BT_RSSLimited = 0x4000000,
		  BT_RSS14 = 0x2000000,
		  BT_UCC128 = 0x1000000,
		  BT_PharmaCode = 0x800000,
		  BT_MicroQRCode = 0x400000,
		  BT_Code39Extended = 0x200000,
		  BT_IntelligentMail = 0x100000,
		  BT_AustraliaPost = 0x80000,
		  BT_RM4SCC = 0x40000,
		  BT_Planet = 0x20000,
		  BT_Postnet = 0x10000,
		  BT_QRCode = 0x8000,
		  BT_DataMatrix = 0x4000,
		  BT_PDF417 = 0x2000,
		  BT_Plus5 = 0x1000,
		  BT_Plus2 = 0x800,
		  BT_UPCA = 0x400,
		  BT_EAN13 = 0x200,
		  BT_UPCE = 0x100,
		  BT_EAN8 = 0x80,
		  BT_PatchCode = 0x40,
		  BT_Inter2of5 = 0x20,
		  BT_Codabar = 0x10,
		  BT_Code128 = 8,
		  BT_Code93 = 4,
		  BT_Code39 = 2,
		  BT_Code11 = 1,
		  BT_Unknown = 0
	};
	/// <summary>
	/// BO_All, 0xFF, covers all four direction bits 1, 2, 4 and 8.
	/// </summary>
	public enum BarcodeOrientationEnum { BO_All = 0xFF,
		  BO_BottomToTop = 8,
		  BO_TopToBottom = 4,
		  BO_RightToLeft = 2,
		  BO_LeftToRight = 1,
		  BO_Unknown = 0
	};
	public enum QuietZoneSizeEnum { QZ_ExtraSmall = 1,
		  QZ_Small = 2,
		  QZ_Normal = 3,
		  QZ_Large = 4
	};
	public enum PDFReadingTypeEnum { PDF_Render = 1,
		  PDF_Images = 2
	};
	public enum ThresholdModeEnum { TM_Automatic = 1,
		  TM_Fixed = 2,
		  TM_Multiple = 3,
		  TM_Adaptive = 4
	};

	public delegate void PageProcessingCompleted(int page, int statusCode);
}
