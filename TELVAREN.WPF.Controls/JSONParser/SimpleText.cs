/*
 * Deserializes a text item from board JSON and renders it as a TextBlock. RenderContent applies
 * size, font, wrapping, style, weight, decorations and color from the item. It sizes and places
 * the block from the item bounds converted from device to display pixels, and stores base size,
 * angle, scale and page on it. Empty text gives null; so does any exception, which is logged
 * first.
 */
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using log4net;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.JSONParser
{
    public class SimpleText : ContentBase, IRenderContent
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(SimpleText));

        [JsonProperty("elementColor", NullValueHandling = NullValueHandling.Ignore)]
        public string ElementColor { get; set; }

        [JsonProperty("elementSize", NullValueHandling = NullValueHandling.Ignore)]
        public double ElementSize { get; set; }

        [JsonProperty("text", NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }
        [JsonProperty("fontStyle", NullValueHandling = NullValueHandling.Ignore)]
        public string FontStyle { get; set; }
        [JsonProperty("fontUnderline", NullValueHandling = NullValueHandling.Ignore)]
        public bool? FontUnderline { get; set; }
        [JsonProperty("wordWrap", NullValueHandling = NullValueHandling.Ignore)]
        public bool? WordWrap { get; set; }
        [JsonProperty("strikethrough", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Strikethrough { get; set; }
        [JsonProperty("fontFamily", NullValueHandling = NullValueHandling.Ignore)]
        public string FontFamily { get; set; }
        [JsonProperty("fontWeight", NullValueHandling = NullValueHandling.Ignore)]
        public int FontWeight { get; set; }

        public FrameworkElement RenderContent()
        {
            try
            {
                // Text is the only required field; without it no element is built.
                if (!String.IsNullOrEmpty(Text))
                {
                    TextBlock textBlock = new TextBlock();

                    textBlock.Text = Text;
                    // A size of 0 falls back to 16 device pixels; 0 is also what a missing
                    // elementSize deserializes to. The converted size is rounded to a whole
                    // number.
                    textBlock.FontSize = Math.Round(ElementSize == 0 ? DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(16)) : DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(ElementSize)));
                    // Always uses the Poppins font from application resources. FindResource throws
                    // when the key is absent, and the catch turns that into a null result.
                    textBlock.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;
                    textBlock.TextWrapping = TextWrapping.Wrap;
                    textBlock.Tag = ElementId;
                    textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;

                    // Block line height fixes every line at 1.5 times the font size, independent
                    // of the font's own metrics. For example, a font size of 20 gives 30 per line.
                    textBlock.LineHeight = textBlock.FontSize * 1.5;

                    // Wrap is already set above, so a wordWrap of false or missing still leaves
                    // wrapping on.
                    if (WordWrap != null)
                    {
                        if (WordWrap.Value)
                        {
                            textBlock.TextWrapping = TextWrapping.Wrap;
                        }
                    }

                    // Only the exact lowercase value "italic" changes the style; any other value
                    // keeps the normal style.
                    if (!String.IsNullOrEmpty(FontStyle))
                    {
                        if (FontStyle == "italic")
                        {
                            textBlock.FontStyle = FontStyles.Italic;
                        }
                    }

                    // 0 means unset. Other values go through FromOpenTypeWeight, which accepts 1
                    // to 999 and throws outside that range, ending in the catch.
                    if (FontWeight != 0)
                    {
                        textBlock.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(FontWeight);
                    }

                    // Underline and strikethrough can both be added to the same block.
                    if (FontUnderline != null)
                    {
                        if (FontUnderline.Value)
                        {
                            textBlock.TextDecorations.Add(TextDecorations.Underline);
                        }
                    }

                    if (Strikethrough != null)
                    {
                        if (Strikethrough.Value)
                        {
                            textBlock.TextDecorations.Add(TextDecorations.Strikethrough);
                        }
                    }

                    if (!String.IsNullOrEmpty(ElementColor))
                    {
                        // BrushConverter accepts named colors and hex strings such as "#FF0000".
                        // An unparseable value throws, and the whole render returns null.
                        textBlock.Foreground = (Brush)(new BrushConverter().ConvertFromString(ElementColor));
                    }

                    var converted = DispUtil.DevicePixelsToDisplayPixels(ElementBounds.Width, ElementBounds.Height);
                    // Width is converted with the text-specific function; height uses the general
                    // conversion also used for position.
                    textBlock.Width = DispUtil.DevicePixelsToDisplayPixelsText(ElementBounds.Width);
                    textBlock.Height = converted.Item2;
                    // Base width and height are recorded from the converted values, alongside the
                    // base angle and scale set below.
                    textBlock.SetBaseWidth(textBlock.Width);
                    textBlock.SetBaseHeight(textBlock.Height);

                    var newPos = DispUtil.DevicePixelsToDisplayPixels(ElementBounds.X, ElementBounds.Y);

                    textBlock.Transform(newPos.Item1, newPos.Item2, Convert.ToDouble(ElementAngle), ElementScale.X, ElementScale.Y);
                    textBlock.SetPageProperty(PageId);
                    textBlock.SetBaseAngle(Convert.ToDouble(ElementAngle));
                    textBlock.SetBaseScaleX(Convert.ToDouble(ElementScale.X));

                    textBlock.SetBaseScaleY(Convert.ToDouble(ElementScale.Y));

                    return textBlock;
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("SimpleText::RenderContent:Error occured while processing text");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            return null;
        }
    }
}
