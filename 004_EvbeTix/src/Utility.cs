using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace EvbeTix
{
    /// <summary>
    /// Provides various helper methods.
    /// </summary>
#if (!SuppressObfuscation) 
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
#endif
    internal class Utility
    {
        #region Variable Declarations
        /// <summary>The Celsius suffux.</summary>
        internal const string DegCSymbol = "\u00B0C";

        /// <summary>The Fahrenheit suffix.</summary>
        internal const string DegFSymbol = "\u00B0F";

        /// <summary>The Kelvin suffix.</summary>
        internal const string DegKSymbol = "K";

        /// <summary>The performance counter frequency.</summary>
        private static long performanceFrequency;
        #endregion Variable Declarations

        #region Constructors and Destructors

        /// <summary>
        /// Prevent an instance of the Utility class.
        /// </summary>
        private Utility() {}
        #endregion Constructors and Destructors

        #region Static Methods       
        #region Methods (Color)

        /// <summary>
        /// Blends colors with varying factor of contribution.
        /// </summary>
        /// <param name="blendFactor">The factor of c_alpha contribution.</param>
        /// <param name="alphaColor">The primary color.</param>
        /// <param name="betaColor">The secondary color.</param>
        /// <returns>The result of blending primary with secondary color.</returns>
        public static int ColorBlending(
            float blendFactor, Color alphaColor, Color betaColor)
        {
            byte alpha, red, green, blue;

            alpha = (byte)((blendFactor * alphaColor.A) + ((1 - blendFactor) * betaColor.A));
            red = (byte)((blendFactor * alphaColor.R) + ((1 - blendFactor) * betaColor.R));
            green = (byte)((blendFactor * alphaColor.G) + ((1 - blendFactor) * betaColor.G));
            blue = (byte)((blendFactor * alphaColor.B) + ((1 - blendFactor) * betaColor.B));

            return Color.FromArgb(alpha, red, green, blue).ToArgb();
        }

        /// <summary>
        /// Returns alpha channel adjusted color.
        /// </summary>
        /// <param name="alphaFactor">The alpha channel adjustment factor.</param>
        /// <param name="color">The color to be adjusted.</param>
        /// <returns>The alpha channel adjusted color.</returns>
        public static int AlphaAdjust(
            float alphaFactor, Color color)
        {
            byte adjustedAlpha;

            adjustedAlpha = (byte)(alphaFactor * color.A);

            return Color.FromArgb(adjustedAlpha, color.R, color.G, color.B).ToArgb();
        }

        /// <summary>
        /// Adjusts color brightness (contrast).
        /// </summary>
        /// <param name="contrastFactor">The contrast adjustment factor.</param>
        /// <param name="brightColor">The color used for value is above 0.5.</param>
        /// <param name="darkColor">The color used for value is below 0.5.</param>
        /// <returns>The enhanced color.</returns>
        public static int ContrastAdjust(
            float contrastFactor, Color brightColor, Color darkColor)
        {
            Color referenceColor;
            float factor;
            byte adjustedAlpha;

            // Update color according to the contrast.
            referenceColor = ((contrastFactor >= 0.5)) ? brightColor : darkColor;
            factor = 2f * Math.Abs(contrastFactor - 0.5f);
            adjustedAlpha = (byte)(factor * referenceColor.A);

            return Color.FromArgb(
                adjustedAlpha, referenceColor.R, referenceColor.G, referenceColor.B).ToArgb();
        }
        #endregion Methods (Color)

        #region Methods (Form)

        /// <summary>
        /// Determines whether the Form with the given th m_handle is a Layered Form or not.
        /// </summary>
        /// <param name="hWnd">The m_handle of a Form.</param>
        /// <returns>True for Yes and False for No.</returns>
        internal static bool IsLayeredForm(IntPtr hWnd)
        {
           
            if ((NativeMethods.GetWindowLong(hWnd, NativeMethods.GWL_EXSTYLE) & NativeMethods.WS_EX_LAYERED) == 0)
            {
                return false;
            }

            return true;
        }
        #endregion Methods (Form)
        
        #region Methods (Adjustment)
        internal static MouseEventArgs GenerateMouseEventArgs(Control control)
        { // Generates a MouseEventArgs at the current mouse position.
            NativeMethods.POINT p = new NativeMethods.POINT();
            Point point = new Point();
            if (NativeMethods.GetCursorPos(ref p) != 0)
            {
                point.X = p.X;
                point.Y = p.Y;
                return new MouseEventArgs(MouseButtons.None, 0, control.PointToClient(point).X, control.PointToClient(point).Y, 0);
            }
            return new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);
        }

        internal static void SmartAdjust( // Adjusts the value using the default minimum adjustment.
            ref float value, float upperLimit, float lowerLimit, AdjustLevel adjusLevel, AdjustDirection adjustDirection)
        {
            Utility.SmartAdjust(ref value, upperLimit, lowerLimit, .001f, adjusLevel, adjustDirection);
        }

        internal static void SmartAdjust( // Dynamically adjusts the step when the value moves past a change of magnitude (e.g. .099 -> .100)
            ref float value, float upperLimit, float lowerLimit, float minAdjustment, AdjustLevel adjusLevel, AdjustDirection adjustDirection)
        {
            minAdjustment = (long)Math.Round(Math.Abs(minAdjustment) * 1e6f) / 1e6f;
            value = (long)Math.Round((minAdjustment * Math.Round(value / minAdjustment)) * 1e6f) / 1e6f;
            if (Math.Abs(value) < minAdjustment)
            {
                if ((value < 0 && adjustDirection == AdjustDirection.Up) || (value > 0 && adjustDirection == AdjustDirection.Down))
                {
                    value = 0;
                }
                else
                {
                    switch (adjusLevel)
                    {
                        case AdjustLevel.Fine:
                            value = minAdjustment;
                            break;
                        case AdjustLevel.Medium:
                            value = 10 * minAdjustment;
                            break;
                        case AdjustLevel.Coarse:
                            value = 100 * minAdjustment;
                            break;
                    }
                    if (adjustDirection == AdjustDirection.Down)
                    {
                        value = value * -1f;
                    }
                }
                value = Math.Max(lowerLimit, Math.Min(upperLimit, value));
                return;
            }

            long minAdjustmentMicro = (long)Math.Round(Math.Abs(minAdjustment) * 1e6f);
            long preValTruncatedMicro = (long)Math.Round(Math.Abs(minAdjustment * Math.Round(value / minAdjustment)) * 1e6);
            long sign = Math.Sign(value);
            long valueOrder = (long)Math.Floor(Math.Log10(preValTruncatedMicro));
            long increment = (long)Math.Pow(10, valueOrder - (int)adjusLevel);

            if ((long)Math.Floor(Math.Log10((preValTruncatedMicro + ((int)adjustDirection * increment)))) < valueOrder)
            {
                increment /= 10;
                if (adjusLevel == AdjustLevel.Fine)
                {
                    long nextIncrementDigit = (preValTruncatedMicro % (10 * increment)) / increment;
                    if (nextIncrementDigit >= 5)
                    {
                        increment *= nextIncrementDigit;
                    }
                    else
                    {
                        increment *= (nextIncrementDigit + 1);
                    }
                }
            }
            increment = Math.Max(minAdjustmentMicro, increment);

            if (adjustDirection == AdjustDirection.Up)
            {
                value = Math.Max(lowerLimit, Math.Min(upperLimit, ((sign * preValTruncatedMicro) + (increment)) / 1e6f));
            }
            else //decrement
            {
                value = Math.Max(lowerLimit, Math.Min(upperLimit, ((sign * preValTruncatedMicro) - (increment)) / 1e6f));
            }
            if (Math.Abs(value) < minAdjustment)
            {
                value = 0;
            }
        }

        internal static float GetIncrement(float value, Direction direction)
        {
            if (direction == Direction.Decrement)
            {
                if (value > 1000000f)
                {
                    return 10000f;
                }
                if (value > 100000f)
                {
                    return 1000f;
                }
                if (value > 10000f)
                {
                    return 100f;
                }
                if (value > 1000f)
                {
                    return 10f;
                }
                if (value > 100f)
                {
                    return 1f;
                }
                if (value > 10f)
                {
                    return .1f;
                }
                if (value > 1f)
                {
                    return .01f;
                }
                if (value > .1f)
                {
                    return .001f;
                }
                if (value > .01f)
                {
                    return .0001f;
                }
                if (value > .001f)
                {
                    return .00001f;
                }
                return .000001f;
            }
            else
            {
                if (value > 999999.9f)
                {
                    return 10000f;
                }
                if (value > 99999.9f)
                {
                    return 1000f;
                }
                if (value > 9999.9f)
                {
                    return 100f;
                }
                if (value > 999.9f)
                {
                    return 10f;
                }
                if (value > 99.9f)
                {
                    return 1f;
                }
                if (value > 9.9f)
                {
                    return .1f;
                }
                if (value > .99f)
                {
                    return .01f;
                }
                if (value > .099f)
                {
                    return .001f;
                }
                if (value > .0099f)
                {
                    return .0001f;
                }
                if (value > .00099f)
                {
                    return .00001f;
                }
                return .000001f;
            }
        }

        internal static string MeasureString(float value, string units)
        {
            if (float.IsNaN(value))
            {
                return "?" + units;
            }
            else if (value == 0)
            {
                return "0.00" + units;
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e12f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.000}n"+units, 1e9f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e11f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.00}n"+units, 1e9f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e10f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:00}n"+units, 1e9f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e9f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.000}µ"+units, 1e6f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e8f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.00}µ"+units, 1e6f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e7f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:00}µ"+units, 1e6f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e6f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.000}m"+units, 1000f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e5f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.00}m"+units, 1000f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e4f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.0}m"+units, 1000f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e3f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.000}"+units, value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e2f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.00}"+units, value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e1f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.0}"+units, value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.000}k"+units, .001f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e-1f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.00}k"+units, .001f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e-2f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.0}k"+units, .001f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e-3f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.000}M"+units, 1e-6f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e-4f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.00}M"+units, 1e-6f * value)).Trim();
            }
            else if ((Math.Truncate(Math.Abs(value) * 1e-5f) < 9995))
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0,5:0.0}M"+units, 1e-6f * value)).Trim();
            }
            else
            {
                return (string.Format(CultureInfo.InvariantCulture, "{0:e1}"+units, value));
            }
        }

        internal static void AdjustScaleValue(float value, out float adjustedValue, ref string displayValue)
        {
            float adjuster = 1e9f;
            float thresholdValue = 1e12f;
            int postDecimalMaxDigits = 2;
            adjustedValue = value;

            string[] siPostFix = new string[8] { "n", "µ", "m", "", "k", "M", "G", "T" };
            int iPostFix = 0;

            for (int i = 0; i < 22; i++)
            {
                if ((Math.Truncate(Math.Abs(value) * thresholdValue) < 9995))
                {
                    adjustedValue = adjuster * value;
                    break;
                }
                thresholdValue /= 10;
                postDecimalMaxDigits--;
                if (postDecimalMaxDigits < 0)
                {
                    adjuster /= 1000;
                    postDecimalMaxDigits = 2;
                    iPostFix++;
                }
            }
            adjustedValue = (float)Math.Round(adjustedValue, postDecimalMaxDigits);

            string[] decimalMask = new string[3] { "", "0", "00" };
            string zoo = string.Format("0,4:0.{0}", decimalMask[postDecimalMaxDigits]);
            if (adjustedValue == 0) //case 0 comes before case : "#m"
            {
                displayValue = string.Format("{" + zoo + "}", adjustedValue);
            }
            else if (Math.Abs(adjustedValue) < 1e6)
            {
                displayValue = string.Format("{" + zoo + "}" + siPostFix[iPostFix], adjustedValue);
            }
            else
            {
                displayValue = string.Format("{0:e0}", adjustedValue);
            }
            if (displayValue.Contains("e+"))
            {
                int preplus = displayValue.IndexOf("+");
                for (int i = displayValue.Length - 1; i > preplus; i--)
                {
                    if ((displayValue[i] == '0' && displayValue[i - 1] == '+') || (displayValue[i] == '0' && displayValue[i - 1] == '0'))
                    {
                        displayValue = displayValue.Remove(i, 1);
                    }
                }
            }

            float error = (float)Math.Truncate(value);
            if (value > error)
            {
                adjustedValue = adjustedValue / adjuster;
            }
            else
            {
                adjustedValue = value;
            }
        }

        #endregion Methods (Adjustment)
        
        #region Methods (Time)

        /// <summary>
        /// Returns current time-count.
        /// </summary>
        /// <returns>Current time-cout.</returns>
        internal static double GetCurrentTime()
        {
            long countValue = 0;

            // Get the current time.
            if (performanceFrequency == 0)
            {
                NativeMethods.QueryPerformanceFrequency(ref performanceFrequency);
            }
            NativeMethods.QueryPerformanceCounter(ref countValue);

            return (countValue / (double)performanceFrequency);
        }

        /// <summary>
        /// Returns the amount of time elapsed between previous and current time.
        /// </summary>
        /// <param name="previousTime">The previous time.</param>
        /// <param name="currentTime">The current time.</param>
        /// <returns>The amount of time elapsed.</returns>
        internal static double GetElapsedTime(double previousTime, double currentTime)
        {
            long performanceFrequency = 0;

            if ((currentTime < previousTime))
            {
                NativeMethods.QueryPerformanceFrequency(ref performanceFrequency);
                currentTime += ((double)long.MaxValue / performanceFrequency);
            }
            return (currentTime - previousTime);
        }
        #endregion Methods (Time)

        #region Methods (Utility)

        /// <summary>
        /// Parses a data array and if the data is valid returns a variable with
        /// the appropricate data otherwise points to null and returns the error code.
        /// </summary>
        /// <param name="externalData">Data Array.</param>
        /// <param name="scanWidth">Width to fetch.</param>
        /// <param name="freshData">A variable to hold user data.</param>
        /// <returns>No errors if data is valid else error code.</returns>
        internal static string ParseDataArray(object externalData, int scanWidth, out float[, ] freshData)
        {
            freshData = null;
            string errorCode = "No Errors";

            // Is user data a valid array.
            if (null == externalData || externalData.GetType().IsArray == false)
            {
                errorCode = "Data must be 1D or 2D array of numeric values.";
            }
            else
            {
                // Is array one dimensional or two dimensional and does it 
                // contain a valid element.
                Array arrayData = externalData as Array;
                if (arrayData.Length < 1 || arrayData.Rank > 2)
                {
                    errorCode =
                        "Data must be 1D or 2D array of numeric values " +
                        "with at least one element.";
                }
                else
                {
                    if (1 == arrayData.Rank)
                    {
                        freshData = new float[scanWidth, arrayData.Length];
                        for (int i = 0; i < arrayData.Length; i++)
                        {
                            try
                            {
                                freshData[0, i] = Convert.ToSingle(
                                    arrayData.GetValue(i), CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                errorCode = string.Format(
                                    CultureInfo.InvariantCulture,
                                    "Data contains invalid values at index {0}.", i);
                                break;
                            }
                        }
                    }

                    if (2 == arrayData.Rank)
                    {
                        freshData = new float[scanWidth, arrayData.GetLength(1)];
                        for (int i = 0; i < Math.Min(arrayData.GetLength(0), scanWidth); i++)
                        {
                            for (int j = 0; j < arrayData.GetLength(1); j++)
                            {
                                try
                                {
                                    freshData[i, j] = Convert.ToSingle(
                                        arrayData.GetValue(i, j), CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    errorCode = string.Format(
                                        CultureInfo.InvariantCulture,
                                        "Data contains invalid values " +
                                        "at index ({0},{1}).", i, j);
                                    break;
                                }
                            }

                            if ("No Errors" != errorCode)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return errorCode;
        }
        #endregion Methods (Utility)

        #region Methods (Conversion)

        /// <summary>
        /// Returns the value converted from Celsius to Fahrenheit.
        /// </summary>
        /// <param name="degC">The value reading in Celcius.</param>
        /// <returns>The value reading in Fahrenheit.</returns>
        internal static float DegCtoF(float degC)
        {
            return (32.0f + (1.8f * degC));
        }

        /// <summary>
        /// Returns the value converted from Celsius to Kelvin.
        /// </summary>
        /// <param name="degC">The value reading in Celsius.</param>
        /// <returns>The value reading in Kelvin.</returns>
        internal static float DegCtoK(float degC)
        {
            return (degC + 273.15f);
        }
        #endregion Methods (Conversion)
        #endregion Static Methods
    }
}
