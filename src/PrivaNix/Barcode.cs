using System;

namespace PrivaNix
{
    /// <summary>
    /// Read-only result for one decoded barcode; every property is a getter, so values are fixed
    /// once the fields are filled.
    /// </summary>
    public class Barcode
    {
        private string m_barcodeString;
        private byte[] m_barcodeData;
        private float m_Angle;
        private int m_BorderEndX1;
        private int m_BorderEndX2;
        private int m_BorderEndY1;
        private int m_BorderEndY2;
        private int m_BorderStartX1;
        private int m_BorderStartX2;
        private int m_BorderStartY1;
        private int m_BorderStartY2;
        private int m_Top;
        private int m_Left;
        private int m_Bottom;
        private int m_Right;
        private ValueType m_BoundingRectangle;
        private int m_Checksum;
        private bool m_RSSExpandedStacked;
        private int m_DataMatrix_Dim1;
        private int m_DataMatrix_Dim2;
        private int m_DataMatrix_NumErrorsCorrected;
        private int m_Dim1;
        private int m_Dim2;
        private int m_NumErrorsCorrected;
        private int m_ErrorCorrectionLevel;
        private int m_QRVersion;
        private string m_InfoString;
        private BarcodeOrientationEnum m_Orientation;
        private string m_OrientationString;
        private int m_Page;
        private int m_Threshold;
        private BarcodeTypeEnum m_Type;
        private string m_TypeString;

        public string BarcodeString { get { return m_barcodeString; } }
        /// <summary>
        /// Raw decoded bytes, which may hold binary content that BarcodeString cannot represent.
        /// </summary>
        public byte[] BarcodeData { get { return m_barcodeData; } }
        /// <summary>
        /// Throws NullReferenceException if the data array was never assigned; there is no null
        /// guard here.
        /// </summary>
        public int BarcodeDataLen { get { return m_barcodeData.Length; } }
        public float Angle { get { return m_Angle; } }
        public int BorderEndX1 { get { return m_BorderEndX1; } }
        public int BorderEndX2 { get { return m_BorderEndX2; } }
        public int BorderEndY1 { get { return m_BorderEndY1; } }
        public int BorderEndY2 { get { return m_BorderEndY2; } }
        public int BorderStartX1 { get { return m_BorderStartX1; } }
        public int BorderStartX2 { get { return m_BorderStartX2; } }
        public int BorderStartY1 { get { return m_BorderStartY1; } }
        public int BorderStartY2 { get { return m_BorderStartY2; } }
        public int Top { get { return m_Top; } }
        public int Left { get { return m_Left; } }
        public int Right { get { return m_Right; } }
        public int Bottom { get { return m_Bottom; } }
        /// <summary>
        /// Boxed as ValueType, so callers must unbox to the concrete rectangle type to read it.
        /// </summary>
        public ValueType BoundingRectangle { get { return m_BoundingRectangle; } }
        public int Checksum { get { return m_Checksum; } }
        /// <summary>
        /// Exposed as 1 or 0 rather than bool, so callers test against 1 instead of true.
        /// </summary>
        public int RSSExpandedStacked { get { return (m_RSSExpandedStacked ? 1 : 0); } }
        /// <summary>
        /// These three are separate fields from Dim1, Dim2 and NumErrorsCorrected and need not
        /// match them.
        /// </summary>
        public int DataMatrix_Dim1 { get { return m_DataMatrix_Dim1; } }
        public int DataMatrix_Dim2 { get { return m_DataMatrix_Dim2; } }
        public int DataMatrix_NumErrorsCorrected { get { return m_DataMatrix_NumErrorsCorrected; } }
        public int Dim1 { get { return m_Dim1; } }
        public int Dim2 { get { return m_Dim2; } }
        public int NumErrorsCorrected { get { return m_NumErrorsCorrected; } }
        public int ErrorCorrectionLevel { get { return m_ErrorCorrectionLevel; } }
        public int QRVersion { get { return m_QRVersion; } }
        public string BarcodeInfoString { get { return m_InfoString; } }
        public BarcodeOrientationEnum Orientation { get { return m_Orientation; } }
        public string OrientationString { get { return m_OrientationString; } }
        /// <summary>
        /// Page the barcode was found on, when the input has several pages.
        /// </summary>
        public int Page { get { return m_Page; } }
        public int Threshold { get { return m_Threshold; } }
        public BarcodeTypeEnum Type { get { return m_Type; } }
        public string TypeString { get { return m_TypeString; } }
    };

}
