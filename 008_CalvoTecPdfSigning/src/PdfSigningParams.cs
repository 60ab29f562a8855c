/*
 * Collects the caller's choices for one signing call, which signPdf copies onto iText's signature
 * appearance and signature dictionary. Plain properties are set directly, while the rectangle,
 * image and render mode are set only through methods that convert raw inputs into iText types.
 * SetLayer2Font keeps its font settings in an inner wrapper; when it is never called, signPdf
 * falls back to its own default font.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.ComponentModel;

namespace CalvoTec.PdfSigning
{
    public class PdfSigningParams
    {
        #region Public Properties

        public bool Acro6Layer { get; set; }
        public PdfSignatureCertificateLevel CertificateLevel { get; set; }
        /// <summary>
        /// Bytes reserved for the CMS; signPdf writes a hex placeholder of CSize * 2 + 2 characters
        /// and fails when the CMS is larger.
        /// </summary>
        public int CSize { get; set; }
        public float ImageScale { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// Passed to SetVisibleSignature as the page that holds the signature field.
        /// </summary>
        public int Page { get; set; }
        public string Reason { get; set; }
        public string Layer2Text { get; set; }
        public Rectangle Rectangle { get; private set; }
        public Image Image { get; private set; }        
        public PdfSignatureAppearance.SignatureRender RenderMode { get; private set; }

        #endregion

        public PdfSigningParams()
        {
            // Layer2Text starts empty while the other strings stay null; signPdf leaves a null
            // Reason or Location out of the signature dictionary.
            this.Layer2Text = string.Empty;
        }

        #region Public Methods

        public void SetSignatureArea(float leftBottomX, float leftBottomY, float rightUpX, float rightUpY)
        {
            this.Rectangle = new Rectangle(leftBottomX, leftBottomY, rightUpX, rightUpY);
        }

       
        /// <summary>
        /// Null clears an image set earlier; any other bytes are parsed by Image.GetInstance.
        /// </summary>
        public void SetImageBytes(byte[] imageBytes)
        {
            if (imageBytes == null)
            {
                this.Image = null;
                return;
            }

            this.Image = Image.GetInstance(imageBytes);
        }

        public void SetRenderMode(PdfSignatureRenderMode renderMode)
        {
            // Converts by numeric value, so each PdfSignatureRenderMode value must equal the
            // matching iText SignatureRender value.
            this.RenderMode = (PdfSignatureAppearance.SignatureRender)renderMode;
        }

      

        public void SetLayer2Font(string fontName, string encoding, int fontSize, int fontStyle, string color)
        {
            this.Layer2FontParams = new Layer2FontParamsWrapper();
            this.Layer2FontParams.FontName = fontName;
            this.Layer2FontParams.Encoding = encoding;
            this.Layer2FontParams.FontSize = fontSize;
            this.Layer2FontParams.FontStyle = fontStyle;
            // The color name is resolved here, so an unknown name throws before any signing
            // starts.
            this.Layer2FontParams.FontColor = Layer2FontParamsWrapper.GetColor(color);
        }

        /// <summary>
        /// Null until SetLayer2Font runs; signPdf checks for null to choose the default font.
        /// </summary>
        internal Layer2FontParamsWrapper Layer2FontParams { get; set; }

        #endregion

        #region Inner Classes

        internal class Layer2FontParamsWrapper
        {
            public string FontName { get; set; }
            public string Encoding { get; set; }
            public int FontSize { get; set; }
            public int FontStyle { get; set; }
            public iTextSharp.text.BaseColor FontColor { get; set; }

            

            /// <summary>
            /// Matches only the exact uppercase names listed; any other text, including lowercase
            /// names or null, throws InvalidEnumArgumentException.
            /// </summary>
            public static iTextSharp.text.BaseColor GetColor(String colorName)
            {
                switch (colorName)
                {
                    case "BLACK":
                        return iTextSharp.text.BaseColor.Black;
                    case "BLUE":
                        return iTextSharp.text.BaseColor.Blue;
                    case "CYAN":
                        return iTextSharp.text.BaseColor.Cyan;
                    case "DARK_GRAY":
                        return iTextSharp.text.BaseColor.DarkGray;
                    case "GRAY":
                        return iTextSharp.text.BaseColor.Gray;
                    case "GREEN":
                        return iTextSharp.text.BaseColor.Green;
                    case "LIGHT_GRAY":
                        return iTextSharp.text.BaseColor.LightGray;
                    case "MAGENTA":
                        return iTextSharp.text.BaseColor.Magenta;
                    case "ORANGE":
                        return iTextSharp.text.BaseColor.Orange;
                    case "PINK":
                        return iTextSharp.text.BaseColor.Pink;
                    case "RED":
                        return iTextSharp.text.BaseColor.Red;
                    case "WHITE":
                        return iTextSharp.text.BaseColor.White;
                    case "YELLOW":
                        return iTextSharp.text.BaseColor.Yellow;
                    default:
                        throw new InvalidEnumArgumentException(colorName+" is not defined");
                }
            }
        }

        #endregion
    }
}
