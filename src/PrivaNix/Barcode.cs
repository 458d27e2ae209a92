/*
 * Turns one decoded ZXing result into a read-only record of a barcode's text, bytes, position,
 * direction and error-correction details. The constructor does all the work. It picks three of the
 * result's points by format and derives the bounding box, two border edges and the reading angle
 * from them. It then reads optional decoder metadata through Metadata, and for QR codes it also
 * recovers the symbol version and size. The properties only return the stored fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using ZXing;
using QrLevel = ZXing.QrCode.Internal.ErrorCorrectionLevel;
using QrVersion = ZXing.QrCode.Internal.Version;
using static PrivaNix.BarcodeOrientationEnum;
using static ZXing.BarcodeFormat;
using static ZXing.ResultMetadataType;

namespace PrivaNix
{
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

        internal Barcode(Result result, BarcodeTypeEnum type, int page, int threshold)
        {
            ResultPoint[] points = result.ResultPoints;
            // The points that the reading direction runs from and to (-1: the last one), and the
            // one that the start edge runs to.
            int[] edge = result.BarcodeFormat switch
            {
                QR_CODE => new[] { 1, 2, 0 },
                DATA_MATRIX => new[] { 0, 3, 1 },
                PDF_417 => new[] { 0, 2, 1 },
                _ => new[] { 0, -1, 0 },
            };
            // In the default case, {0, -1, 0} runs from the first point to the last, and cross
            // equals start, so the start edge shrinks to a single point.
            ResultPoint start = points[edge[0]], end = points[edge[1] < 0 ? points.Length - 1 : edge[1]];
            ResultPoint cross = points[edge[2]];
            m_barcodeString = result.Text;
            // Byte segments reported by the decoder are joined in order; without them the text is
            // re-encoded as UTF-8.
            m_barcodeData = Metadata(result, BYTE_SEGMENTS) is List<byte[]> segments
                ? segments.SelectMany(segment => segment).ToArray() : Encoding.UTF8.GetBytes(result.Text);
            m_Type = type;
            // Drops the three-character enum prefix, so BT_QRCode becomes QRCode.
            m_TypeString = type.ToString().Substring(3);
            // The box spans every result point, truncated to whole pixels, not only the three
            // picked above.
            m_Left = (int)points.Min(p => p.X);
            m_Top = (int)points.Min(p => p.Y);
            m_Right = (int)points.Max(p => p.X);
            m_Bottom = (int)points.Max(p => p.Y);
            m_BoundingRectangle = Rectangle.FromLTRB(m_Left, m_Top, m_Right, m_Bottom);
            m_BorderStartX1 = (int)start.X;
            m_BorderStartY1 = (int)start.Y;
            m_BorderStartX2 = (int)cross.X;
            m_BorderStartY2 = (int)cross.Y;
            m_BorderEndX1 = (int)end.X;
            m_BorderEndY1 = (int)end.Y;
            // The second end corner moves the end point by the same offset as start to cross,
            // which completes a parallelogram: start (10,20), cross (10,80) and end (110,20) give
            // (110,80).
            m_BorderEndX2 = (int)(end.X + cross.X - start.X);
            m_BorderEndY2 = (int)(end.Y + cross.Y - start.Y);
            // PDF417's points stay those of the upright symbol, so its turn comes from the decoder.
            double angle = Math.Atan2(end.Y - start.Y, end.X - start.X) * 180 / Math.PI
                + (result.BarcodeFormat == PDF_417 ? (int)Metadata(result, ORIENTATION) : 0);
            // Maps any angle into [0, 360): -90 becomes (-90 + 360) % 360 = 270, and 450 becomes
            // 90.
            m_Angle = (float)((angle % 360 + 360) % 360);
            // Rounds to the nearest quarter turn, with y growing downward so that 90 degrees is
            // top to bottom; 350 gives round(3.89) = 4, and % 4 wraps that to left to right.
            // Math.Round sends halves to the even number, so 45 degrees counts as left to right
            // and 135 as right to left.
            m_Orientation = new[] { BO_LeftToRight, BO_TopToBottom, BO_RightToLeft, BO_BottomToTop }[(int)Math.Round(m_Angle / 90) % 4];
            m_OrientationString = m_Orientation.ToString().Substring(3);
            m_Page = page;
            m_Threshold = threshold;
            string level = Metadata(result, ERROR_CORRECTION_LEVEL) as string;
            // A numeric level is used as is; a letter becomes its index in LMQH, so M gives 1 and
            // an unknown letter gives -1; a missing level gives 0.
            m_ErrorCorrectionLevel = level == null ? 0 : int.TryParse(level, out int parsed) ? parsed : "LMQH".IndexOf(level);
            m_NumErrorsCorrected = Metadata(result, ERRORS_CORRECTED) as int? ?? 0;
            if (result.BarcodeFormat == DATA_MATRIX)
                m_DataMatrix_NumErrorsCorrected = m_NumErrorsCorrected;
            // Other formats stop here, so QRVersion, Dim1 and Dim2 stay zero.
            if (result.BarcodeFormat != QR_CODE)
                return;
            // The version whose data codewords at this level are the result's raw bytes.
            QrLevel qrLevel = new[] { QrLevel.L, QrLevel.M, QrLevel.Q, QrLevel.H }[m_ErrorCorrectionLevel];
            // Tries versions 1 to 40 in order and keeps the first match; First throws if no
            // version fits the raw byte count.
            m_QRVersion = Enumerable.Range(1, 40).Select(QrVersion.getVersionForNumber).First(version =>
                version.TotalCodewords - version.getECBlocksForLevel(qrLevel).TotalECCodewords == result.RawBytes.Length).VersionNumber;
            // Each QR version adds four modules per side to a base of 17, so version 2 is 25 by
            // 25.
            m_Dim1 = m_Dim2 = 17 + 4 * m_QRVersion;
        }

        /// <summary>
        /// Returns the stored value, or null when the result has no metadata or lacks that key, so
        /// callers can test the value with is or as.
        /// </summary>
        internal static object Metadata(Result result, ResultMetadataType type)
        {
            return result.ResultMetadata != null && result.ResultMetadata.TryGetValue(type, out object value) ? value : null;
        }

        public string BarcodeString { get { return m_barcodeString; } }
        public byte[] BarcodeData { get { return m_barcodeData; } }
        /// <summary>
        /// Counts the joined segment bytes or the UTF-8 bytes, which can differ from the text's
        /// character count.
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
        public ValueType BoundingRectangle { get { return m_BoundingRectangle; } }
        public int Checksum { get { return m_Checksum; } }
        public int RSSExpandedStacked { get { return (m_RSSExpandedStacked ? 1 : 0); } }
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
        public int Page { get { return m_Page; } }
        public int Threshold { get { return m_Threshold; } }
        public BarcodeTypeEnum Type { get { return m_Type; } }
        public string TypeString { get { return m_TypeString; } }
    };

}
