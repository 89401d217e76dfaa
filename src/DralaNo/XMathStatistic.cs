/*
 * Numeric helpers that each take their arguments packed into one comma-separated string and split
 * it themselves. GetResult checks a set of readings against a limit carried as the last value and
 * averages them. It uses Range and Average, and for four or five readings GetDataExceptOutLier to
 * drop one outlying reading. The rounding members chain into one another: MROUNDASTM_OLD and
 * INCSIGFIG call MROUND, INCSIGFIG then calls SIGFIG, MROUNDASTM calls ASTMROUND, and FormatValue
 * pads decimal results to a fixed number of places. The class has no fields, so calls do not
 * affect each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DralaNo
{
    public class XMathStatistic
    {
        #region public Function

        /// <summary>
        /// Splits on commas: the last value is a limit and the others are readings. One reading is
        /// returned as is. Two to five readings give their mean when their range is below the limit
        /// times 1, 1.2, 1.3 or 1.4 respectively, so "10,12,5" has range 2, below 5, and gives 11.
        /// Any other count, or a check that fails, gives null.
        /// </summary>
        public double? GetResult(string actualData)
        {
            // A null string passes the first test and then throws on Contains. A single value with
            // no comma gives null.
            if (actualData == string.Empty || !actualData.Contains(","))
            {
                return null;
            }

            string[] stringdata = actualData.Split(',');
            string actualdata_withoutlastvalue = string.Empty;
            string[] stringdata_withoutlastvalue = new string[stringdata.Count() - 1];
            for (int i = 0; i < stringdata.Count() - 1; i++)
            {
                stringdata_withoutlastvalue[i] = stringdata[i];
                actualdata_withoutlastvalue = actualdata_withoutlastvalue + stringdata[i] + ",";
            }
            // Removes the comma appended after the last reading so the joined readings can be
            // split again by Range and Average.
            actualdata_withoutlastvalue = actualdata_withoutlastvalue.Trim(',');
            double lastvalue = Convert.ToDouble(stringdata[stringdata.Count() - 1]);
            if (stringdata_withoutlastvalue.Count() == 1)
            {
                // The single reading is returned without comparing it to the limit, so "7,3" gives
                // 7.
                return Convert.ToDouble(stringdata_withoutlastvalue[0]);
            }
            else if (stringdata_withoutlastvalue.Count() == 2)
            {
                if (Range(actualdata_withoutlastvalue) < lastvalue)
                {
                    return Average(actualdata_withoutlastvalue);
                }
            }
            else if (stringdata_withoutlastvalue.Count() == 3)
            {
                if (Range(actualdata_withoutlastvalue) < lastvalue * 1.2)
                {
                    return Average(actualdata_withoutlastvalue);
                }
            }
            else if (stringdata_withoutlastvalue.Count() == 4)
            {
                if (Range(actualdata_withoutlastvalue) < lastvalue * 1.3)
                {
                    return Average(actualdata_withoutlastvalue);
                }
                else if (Range(actualdata_withoutlastvalue) > lastvalue * 1.3)
                {
                    // One reading may be dropped if the remaining three have a range below the
                    // tighter factor 1.2. For five readings the next branch keeps four under 1.3
                    // in the same way.
                    string actualdata = GetDataExceptOutLier(actualdata_withoutlastvalue, lastvalue * 1.2, 3);
                    if (actualdata != string.Empty)
                    {
                        return Average(actualdata);
                    }
                }
            }
            else if (stringdata_withoutlastvalue.Count() == 5)
            {
                if (Range(actualdata_withoutlastvalue) < lastvalue * 1.4)
                {
                    return Average(actualdata_withoutlastvalue);
                }
                else if (Range(actualdata_withoutlastvalue) > lastvalue * 1.4)
                {
                    string actualdata = GetDataExceptOutLier(actualdata_withoutlastvalue, lastvalue * 1.3, 4);
                    if (actualdata != string.Empty)
                    {
                        return Average(actualdata);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tries subsets that each leave out one reading, in a fixed order, and returns the first
        /// whose range is below condition as a comma-joined string. An empty string means none
        /// qualified or minimumcount was neither 3 nor 4. For "10,11,12,30" with condition 6, the
        /// first subset 10,11,12 has range 2 and is returned. The data must hold at least
        /// minimumcount + 1 values, or indexing throws.
        /// </summary>
        private string GetDataExceptOutLier(string data, double condition, int minimumcount)
        {
            string[] inputstringsplit = data.Split(',');
            string outputvalue = string.Empty;
            // With four readings, the left-out reading is tried in this order: fourth, second,
            // third, first.
            if (minimumcount == 3)
            {
                if (Range(inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[2]) < condition)
                {
                    outputvalue = inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[2];
                }
                else if (Range(inputstringsplit[0] + "," + inputstringsplit[2] + "," + inputstringsplit[3]) < condition)
                {
                    outputvalue = inputstringsplit[0] + "," + inputstringsplit[2] + "," + inputstringsplit[3];
                }
                else if (Range(inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[3]) < condition)
                {
                    outputvalue = inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[3];
                }
                else if (Range(inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[3]) < condition)
                {
                    outputvalue = inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[3];
                }
                return outputvalue;
            }
            else if (minimumcount == 4)
            {
                // With five readings, the left-out reading goes from the fifth down to the first.
                if (Range(inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[3]) < condition)
                {
                    outputvalue = inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[3];
                }
                else if (Range(inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[4]) < condition)
                {
                    outputvalue = inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[4];
                }
                else if (Range(inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[3] + "," + inputstringsplit[4]) < condition)
                {
                    outputvalue = inputstringsplit[0] + "," + inputstringsplit[1] + "," + inputstringsplit[3] + "," + inputstringsplit[4];
                }
                else if (Range(inputstringsplit[0] + "," + inputstringsplit[2] + "," + inputstringsplit[3] + "," + inputstringsplit[4]) < condition)
                {
                    outputvalue = inputstringsplit[0] + "," + inputstringsplit[2] + "," + inputstringsplit[3] + "," + inputstringsplit[4];
                }
                else if (Range(inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[3] + "," + inputstringsplit[4]) < condition)
                {
                    outputvalue = inputstringsplit[1] + "," + inputstringsplit[2] + "," + inputstringsplit[3] + "," + inputstringsplit[4];
                }
                return outputvalue;
            }
            return string.Empty;
        }

        /// <summary>
        /// Arithmetic mean of the comma-separated values. An empty string throws, because its
        /// single empty piece cannot be converted.
        /// </summary>
        private double Average(string data)
        {
            string[] dataSplit = data.Split(',');
            double sum = 0;
            double count = 0;
            foreach (string d in dataSplit)
            {
                sum = sum + Convert.ToDouble(d);
                count = count + 1;
            }
            return sum / count;
        }

        /// <summary>
        /// Largest minus smallest value, both seeded from the first, so "3,9,5" gives 6 and a
        /// single value gives 0.
        /// </summary>
        private double Range(string data)
        {
            string[] dataSplit = data.Split(',');
            double min = Convert.ToDouble(dataSplit[0]);
            double max = Convert.ToDouble(dataSplit[0]);
            foreach (string d in dataSplit)
            {
                if (Convert.ToDouble(d) > max)
                {
                    max = Convert.ToDouble(d);
                }
                if (Convert.ToDouble(d) < min)
                {
                    min = Convert.ToDouble(d);
                }
            }
            return max - min;
        }

        /// <summary>
        /// Null becomes an empty string; any other value is converted with the current culture.
        /// </summary>
        public string CStr(int? data)
        {
            if (!data.HasValue)
            {
                return string.Empty;
            }
            return Convert.ToString(data);
        }

        public string CStr(double? data)
        {
            if (!data.HasValue)
            {
                return string.Empty;
            }
            return Convert.ToString(data);
        }

        public bool IsBlank(string data)
        {
            return string.IsNullOrEmpty(data);
        }

        /// <summary>
        /// Returns 1 for null, an empty string or a single apostrophe, and 0 for anything else.
        /// </summary>
        public int IsAllBlank(string data = null)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (data != "'")
                {
                    return 0;
                }
                return 1;
            }
            return 1;
        }

        public string ZeroIfBlankOrNR(string data)
        {
            // The "NR" match is case-sensitive, so "nr" is returned as is.
            if (!string.IsNullOrEmpty(data) && !data.Equals("NR"))
            {
                return data;
            }
            return "0";
        }

        /// <summary>
        /// Scans from the end for the last entry that is neither empty nor "NR", so "4,5,NR," gives
        /// 5. If that entry is not a number the result is null, not an earlier value. A string with
        /// no usable entry also gives null, and a null string throws at Split.
        /// </summary>
        public double? GetLastValue(string actualData)
        {
            if (actualData == string.Empty)
            {
                return null;
            }
            string[] stringdata = actualData.Split(',');
            double? lastvalue = null;
            for (int i = stringdata.Count() - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(stringdata[i].ToString()) && stringdata[i].ToString() != "NR")
                {
                    try
                    {
                        lastvalue = Convert.ToDouble(stringdata[i]);
                    }
                    catch
                    {
                        return null;
                    }
                    break;
                }
            }
            return lastvalue;

        }

        /// <summary>
        /// Expects "value,decimals" and rounds midpoints to the even digit, so "2.345,2" gives
        /// 2.34. The value is parsed with the invariant culture and the place count with the
        /// current one. Anything other than exactly two parts, or a part that fails to parse,
        /// leaves that number at 0.
        /// </summary>
        public static decimal ASTMROUND(string actualData)
        {
            decimal valueToRound = 0;
            int numberOfDecimalPlaces = 0;

            string[] input = actualData.Split(',');
            string[] stringdata = new string[input.Count()];
            for (int i = 0; i < input.Count(); i++)
            {
                stringdata[i] = input[i];
            }

            if (stringdata.Count() == 2)
            {
                decimal.TryParse(stringdata[0], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out valueToRound);
                int.TryParse(stringdata[1], out numberOfDecimalPlaces);
            }

            // Decimal rounding throws ArgumentOutOfRangeException when the place count is negative
            // or above 28.
            return Math.Round(valueToRound, numberOfDecimalPlaces, MidpointRounding.ToEven);
        }

        /// <summary>
        /// Expects "value,digits" and rounds to that many significant digits, with midpoints away
        /// from zero. For "1234.5,2", log10 is 4 and the divisor 10000, so 0.12345 rounds to 0.12
        /// and the result is 1200.
        /// </summary>
        public static double SIGFIG(string actualData)
        {
            double input = 0;
            int significantDigits = 0;

            string[] inputStringArr = actualData.Split(',');
            string[] stringData = new string[inputStringArr.Count()];
            for (int i = 0; i < inputStringArr.Count(); i++)
            {
                stringData[i] = inputStringArr[i];
            }

            if (stringData.Count() == 2)
            {
                double.TryParse(stringData[0], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out input);
                int.TryParse(stringData[1], out significantDigits);
            }

            // Returned early because Log10 of 0 is negative infinity, which would make the divisor
            // zero.
            if (input == 0)
                return 0;

            // The power of ten just above the magnitude: 4 for 1234.5, and -1 for 0.012345, whose
            // divisor is then 0.1.
            double log10 = Math.Floor(Math.Log10(Math.Abs(input))) + 1;

            double divisor = Math.Pow(10.0, log10);

            double result = divisor * Math.Round((input / divisor), significantDigits, MidpointRounding.AwayFromZero);

            // The final rounding keeps only the decimal places the significant digits reach. For
            // "0.012345,3", the mantissa 0.123 times 0.1 is rounded to 3 - (-1) = 4 places, giving
            // 0.0123. When the integer part alone has enough digits, the result is rounded to a
            // whole number.
            if ((int)log10 >= significantDigits)
                return Math.Round(result, 0, MidpointRounding.AwayFromZero);
            else
                return Math.Round(result, significantDigits - (int)log10, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// True when the first trimmed value equals any later one as a string, so "a, b, a" is true
        /// but "1,1.0" is false. Input without a comma gives false, and null throws at Contains.
        /// </summary>
        public bool? In(string actualData)
        {
            if (actualData == string.Empty || !actualData.Contains(","))
            {
                return false;
            }
            string[] Inputdata = actualData.Split(',');
            string[] data = new string[Inputdata.Count()];
            for (int i = 0; i < Inputdata.Count(); i++)
            {
                data[i] = Inputdata[i].Trim();
            }

            if (data.Count() == 1)
            {
                return false;
            }
            else if (data.Count() > 1)
            {
                string row1value = data[0];
                bool containsData = false;
                for (int i = 1; i < data.Count(); i++)
                {
                    if (data[i] == row1value)
                    {
                        containsData = true;
                        break;
                    }
                }
                if (containsData)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The negation of In for input with a comma. Input without one, including an empty string,
        /// gives true.
        /// </summary>
        public bool? NotIn(string actualData)
        {
            if (actualData == string.Empty || !actualData.Contains(","))
            {
                return true;
            }
            string[] inputData = actualData.Split(',');
            string[] data = new string[inputData.Count()];
            for (int i = 0; i < inputData.Count(); i++)
            {
                data[i] = inputData[i].Trim();
            }

            if (data.Count() == 1)
            {
                return false;
            }
            else if (data.Count() > 1)
            {
                string row1value = data[0];
                bool containsData = false;
                for (int i = 1; i < data.Count(); i++)
                {
                    if (data[i] == row1value)
                    {
                        containsData = true;
                        break;
                    }
                }
                if (containsData)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Rounds "value,multiple" to the nearest multiple and returns it as a string. No comma
        /// gives null. A wrong part count, an unparsable part, or a value and multiple of opposite
        /// signs give an empty string. A multiple of 0 gives "0". Both parts are parsed with the
        /// current culture.
        /// </summary>
        public static object MROUND(string actualData)
        {
            if (actualData == string.Empty || !actualData.Contains(","))
            {
                return null;
            }

            string[] splitValue = actualData.Split(',');
            if (splitValue.Count() != 2)
            {
                return string.Empty;
            }

            double value = 0;
            double roundToNearest = 0;

            if (!double.TryParse(splitValue[0], out value))
            {
                return string.Empty;
            }
            if (!double.TryParse(splitValue[1], out roundToNearest))
            {
                return string.Empty;
            }

            if (roundToNearest == 0)
            {
                return 0.ToString();
            }

            if ((roundToNearest * value) < 0)
            {
                return string.Empty;
            }

            // A positive multiple larger than the value is returned as is, so "1,5" gives "5" even
            // though 0 is nearer.
            if (roundToNearest > 0 && roundToNearest > value)
            {
                return roundToNearest.ToString();
            }

            // Math.Round rounds midpoints to even by default. "7.5,5" gives a quotient of 1.5,
            // which rounds to 2, for 10. "12.5,5" gives 2.5, which also rounds to 2, for 10.
            double intermediateResult = Math.Round(value / roundToNearest, 0) * roundToNearest;

            return intermediateResult.ToString();

        }

        /// <summary>
        /// Takes "value,multiple,decimals". MROUND gives the nearest multiple, which is rounded to
        /// the decimal count with midpoints to even and then padded by FormatValue. A wrong part
        /// count, a null from MROUND or any exception gives null.
        /// </summary>
        public static object MROUNDASTM_OLD(string actualData)
        {
            try
            {
                ///rounding numbers to different precisions 
                ///http://www.astm.org/COMMIT/E29.htm 
                ///1.15, 1.25, and 1.35: round up to 1.2 
                ///1.45, 1.55, and 1.65: round up to 1.6 
                ///1.75, 1.85, and 1.95: round up to 1.8 
                ///Inputs:
                /// x -> The value to be rounded
                /// y -> The multiple-of which we are rounding to (i.e, a multiple of 1, 2, 0.01)
                /// z -> The number of decimal places we are rounding to

                string[] splitValue = actualData.Split(',');
                if (splitValue.Count() != 3)
                {
                    return null;
                }

                if (splitValue.Count() == 3)
                {

                    int numberOfDecimal = Convert.ToInt32(splitValue[2]);
                    object d = MROUND(string.Format("{0},{1}", splitValue[0], splitValue[1]));
                    if (d == null)
                    {
                        return null;
                    }

                    decimal d2 = 0.0M;
                    // An empty-string result from MROUND fails this parse and leaves d2 at 0, so
                    // zero is formatted.
                    decimal.TryParse(d.ToString(), out d2);
                    return FormatValue(Math.Round(d2, numberOfDecimal, MidpointRounding.ToEven), numberOfDecimal);
                }

                return null;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes "value,multiple,decimals", divides the value by the multiple, rounds the quotient
        /// to a whole number through ASTMROUND and multiplies back. ASTMROUND sends midpoints to
        /// the even number, so "12.5,5,0" gives 2.5, then 2, then "10". An unparsable value or
        /// multiple gives an empty string. A wrong part count, or any exception such as a
        /// non-integer decimal count, gives null.
        /// </summary>
        public static object MROUNDASTM(string actualData)
        {
            try
            {
                ///rounding numbers to different precisions 
                ///http://www.astm.org/COMMIT/E29.htm 
                ///1.15, 1.25, and 1.35: round up to 1.2 
                ///1.45, 1.55, and 1.65: round up to 1.6 
                ///1.75, 1.85, and 1.95: round up to 1.8 
                ///Inputs:
                /// x -> The value to be rounded
                /// y -> The multiple-of which we are rounding to (i.e, a multiple of 1, 2, 0.01)
                /// z -> The number of decimal places we are rounding to

                string[] splitValue = actualData.Split(',');
                if (splitValue.Count() != 3)
                {
                    return null;
                }

                if (splitValue.Count() == 3)
                {

                    int numberOfDecimal = Convert.ToInt32(splitValue[2]);

                    double value = 0;
                    double roundToNearest = 0;

                    if (!double.TryParse(splitValue[0], out value))
                    {
                        return string.Empty;
                    }
                    if (!double.TryParse(splitValue[1], out roundToNearest))
                    {
                        return string.Empty;
                    }

                    // The "0" asks ASTMROUND for rounding to a whole number.
                    object d = ASTMROUND(string.Format("{0},{1}", (value / roundToNearest).ToString(), "0")) * decimal.Parse(roundToNearest.ToString());
                    return FormatValue(Convert.ToDecimal(d), numberOfDecimal);
                }

                return null;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes "value,decimals" and rounds the value, parsed with the invariant culture, with
        /// midpoints to even, so "2.5,0" gives 2 as a boxed double. An unparsable value gives an
        /// empty string. A wrong part count, or any exception such as a non-integer or out-of-range
        /// decimal count, gives null.
        /// </summary>
        public static object ROUND(string actualData)
        {
            try
            {
                string[] splitValue = actualData.Split(',');
                if (splitValue.Count() != 2)
                {
                    return null;
                }

                if (splitValue.Count() == 2)
                {
                    int decimals = Convert.ToInt32(splitValue[1]);
                    double value = 0;
                    if (!double.TryParse(splitValue[0], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    {
                        return string.Empty;
                    }

                    return Math.Round(value, decimals, MidpointRounding.ToEven);
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a custom format string with one '0' per digit of the truncated integer part and
        /// precision zeros after a point, then applies it. For -12.3 with precision 2, the integer
        /// part -12 gives "00.00" and the result "-12.30". For 0.5 with precision 1 the format is
        /// "0.0".
        /// </summary>
        private static object FormatValue(decimal result, int precision)
        {
            string zeros = string.Empty;
            int beforeDecimalPlace = (int)result;

            string resultAsString = beforeDecimalPlace.ToString();
            if (string.IsNullOrEmpty(resultAsString))
            {
                zeros = "0";
            }
            else if (resultAsString.Length <= 0)
            {
                zeros = "0";
            }
            else
            {
                // The minus sign is not a digit, so it adds no zero.
                int length = resultAsString.Length;
                if (length > 0 && resultAsString.StartsWith("-"))
                {
                    length = length - 1;
                }
                for (int i = 0; i < length; i++)
                {
                    zeros = zeros + "0";
                }
            }

            if (precision > 0)
            {
                zeros = zeros + ".";
                for (int i = 0; i < precision; i++)
                {
                    zeros = zeros + "0";
                }
            }

            // The decimal separator follows the current culture.
            return result.ToString(zeros);
        }

        /// <summary>
        /// Maps each digit, plus and minus to its superscript form, so "-3" becomes "⁻³". Any other
        /// character, including a point, becomes a superscript n. The lookup table is rebuilt on
        /// every call.
        /// </summary>
        public static string GetSuperScript(string data)
        {
            Dictionary<string, string> SuperScript = new Dictionary<string, string>();
            SuperScript.Add("0", "⁰");
            SuperScript.Add("1", "¹");
            SuperScript.Add("2", "²");
            SuperScript.Add("3", "³");
            SuperScript.Add("4", "⁴");
            SuperScript.Add("5", "⁵");
            SuperScript.Add("6", "⁶");
            SuperScript.Add("7", "⁷");
            SuperScript.Add("8", "⁸");
            SuperScript.Add("9", "⁹");
            SuperScript.Add("+", "⁺");
            SuperScript.Add("-", "⁻");
            SuperScript.Add("n", "ⁿ");
            string scriptValue = "";
            char[] characterArray = data.ToCharArray();
            string value = "";
            foreach (char character in characterArray)
            {
                value = "";
                if (SuperScript.TryGetValue(character.ToString(), out value))
                {
                    scriptValue = scriptValue + value;
                }
                else
                {
                    scriptValue = scriptValue + SuperScript["n"];
                }
            }
            return scriptValue;
        }

        /// <summary>
        /// Works like GetSuperScript with subscript forms and also maps '='. Unmapped characters
        /// become a subscript n.
        /// </summary>
        public static string GetSubScript(string data)
        {
            Dictionary<string, string> SubScript = new Dictionary<string, string>();
            SubScript.Add("0", "₀");
            SubScript.Add("1", "₁");
            SubScript.Add("2", "₂");
            SubScript.Add("3", "₃");
            SubScript.Add("4", "₄");
            SubScript.Add("5", "₅");
            SubScript.Add("6", "₆");
            SubScript.Add("7", "₇");
            SubScript.Add("8", "₈");
            SubScript.Add("9", "₉");
            SubScript.Add("+", "₊");
            SubScript.Add("-", "₋");
            SubScript.Add("=", "₌");
            SubScript.Add("n", "\u2099");

            string scriptValue = "";
            char[] characterArray = data.ToCharArray();
            string value = "";
            foreach (char character in characterArray)
            {
                value = "";
                if (SubScript.TryGetValue(character.ToString(), out value))
                {
                    scriptValue = scriptValue + value;
                }
                else
                {
                    scriptValue = scriptValue + SubScript["n"];
                }
            }
            return scriptValue;
        }

        /// <summary>
        /// Returns the input unchanged when it does not parse as a decimal in the current culture,
        /// or when it is at least 1 with a single integer digit, so "5.2" stays "5.2". Larger
        /// values become a mantissa and a power of ten: "1200" gives "1.2 x 10³" and "123.45" gives
        /// "1.2345 x 10²".
        /// </summary>
        public static string ScientificNotation(string data)
        {
            string scientificvalue = data;
            decimal dataDeciamlValue;
            if (decimal.TryParse(data, out dataDeciamlValue))
            {
                // A negative value is written as its magnitude with the minus sign in front.
                if (dataDeciamlValue < 0)
                {
                    return "-" + ScientificNotation(data.Replace("-", ""));
                }

                if (!data.Contains("."))
                {
                    // A trailing point lets whole numbers use the same point-position logic as
                    // decimals.
                    data = data + ".";
                }

                int decimalplace = data.IndexOf(".");
                int decimalcount = 0;

                if (dataDeciamlValue >= 1)
                {
                    if (decimalplace == 1)
                    {
                        decimalcount = 0;
                    }
                    else
                    {
                        // Trailing integer zeros are dropped only when there is no fraction part,
                        // so "1200" trims to "12", while "1200.5" keeps them and gives "1.2005 x
                        // 10³".
                        bool removezero = true;

                        char[] dataarray = data.Substring(0, decimalplace).ToCharArray();
                        if (data.Length != decimalplace + 1)
                        {
                            removezero = false;
                        }

                        int val;
                        for (int i = 0; i < dataarray.Length; i++)
                        {
                            if (int.TryParse(dataarray[dataarray.Length - (i + 1)].ToString(), out val))
                            {
                                if (removezero && val == 0)
                                {
                                    scientificvalue = scientificvalue.Substring(0, dataarray.Length - (i + 1));
                                }
                                else
                                {
                                    removezero = false;
                                }
                            }
                            // Counts one less than the number of integer digits, which is the
                            // exponent: the four digits of "1200" give 3.
                            if (i != dataarray.Length - 1)
                            {
                                decimalcount = decimalcount + 1;
                            }
                        }

                        scientificvalue = scientificvalue.Replace(".", "");
                        // A single remaining digit takes no point, as with "10", which trims to
                        // "1" and gives "1 x 10¹".
                        if (scientificvalue.Length > 1)
                        {
                            scientificvalue = scientificvalue.Insert(1, ".");
                        }
                        scientificvalue = scientificvalue + " x 10" + XMathStatistic.GetSuperScript(decimalcount.ToString());
                    }
                }
                else
                {
                    // For values below 1, the fraction digits are scanned. Leading zeros and the
                    // first nonzero digit each add to the negative exponent, so "0.005" becomes "5
                    // x 10⁻³". An input of 0 also takes this path.
                    char[] dataarray = data.Substring(decimalplace + 1, data.Length - decimalplace - 1).ToCharArray();
                    decimalcount = 0;
                    scientificvalue = "";
                    int val;
                    bool valuefound = false;
                    for (int i = 0; i < dataarray.Length; i++)
                    {
                        if (int.TryParse(dataarray[i].ToString(), out val))
                        {
                            if (!valuefound && val > 0)
                            {
                                // The point follows the first nonzero digit only when more digits
                                // come after it, so "0.0123" gives "1.23 x 10⁻²".
                                scientificvalue = scientificvalue + dataarray[i].ToString() + (dataarray.Length == i + 1 ? "" : ".");
                                decimalcount = decimalcount + 1;
                                valuefound = true;
                            }
                            else if (valuefound)
                            {
                                scientificvalue = scientificvalue + dataarray[i].ToString();
                            }
                            else
                            {
                                decimalcount = decimalcount + 1;
                            }
                        }
                    }

                    // An input of "0" has no fraction digits, keeps the exponent at 0 and gives "
                    // x 10⁰".
                    if (decimalcount > 0)
                    {
                        decimalcount = decimalcount * -1;
                    }
                    scientificvalue = scientificvalue + " x 10" + XMathStatistic.GetSuperScript(decimalcount.ToString());
                }
            }
            return scientificvalue;
        }

        /// <summary>
        /// Removes the STANDARDDEVIATION or STDDEV name and the parentheses, upper-casing first so
        /// the name matches in any case. Each comma-separated piece is then parsed with the
        /// invariant culture, and pieces that are not numbers are skipped. "stddev(2,4,6)" gives 2,
        /// and fewer than two numbers give null.
        /// </summary>
        public static decimal? STDDEV(string actualData)
        {
            actualData = actualData.ToUpperInvariant().Replace("STANDARDDEVIATION", "");
            actualData = actualData.Replace("STDDEV", "");
            actualData = actualData.Replace("(", "");
            actualData = actualData.Replace(")", "");

            string[] stddevdata = actualData.Split(',');
            List<decimal> vals = new List<decimal>();

            decimal deciamlvalue = 0;
            for (int i = 0; i < stddevdata.Length; i++)
            {
                if (decimal.TryParse(stddevdata[i], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out deciamlvalue))
                {
                    vals.Add(deciamlvalue);
                }
            }

            double result = StandardDeviation(vals.Select(x =>(double)x));
            if (double.IsNaN(result))
            {
                return null;
            }

            return (decimal)result;
        }

        #region Standard Deviation

        /// <summary>
        /// Square root of the sample variance, so fewer than two samples give NaN rather than an
        /// exception.
        /// </summary>
        public static double StandardDeviation(IEnumerable<double> samples)
        {
            return Math.Sqrt(Variance(samples));
        }

        /// <summary>
        /// Computes the sample variance with n-1 in a single pass. sumX here holds the running
        /// sum, not the mean. For example, 2, 4 and 6 give M2 = 8 and a variance of 4.
        /// </summary>
        public static double Variance(IEnumerable<double> samples)
        {
            double M2 = 0, sumX = 0;
            ulong n = 0;

            using (var enumerator = samples.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    n++;
                    sumX = enumerator.Current;
                }
                while (enumerator.MoveNext())
                {
                    n++;
                    var x = enumerator.Current;
                    sumX += x;
                    // t is n times the new value minus the running sum, and t² divided by n(n − 1)
                    // is how much the sum of squared deviations grows. n is a ulong, so n(n − 1)
                    // is computed as an integer before the division.
                    var t = n * x - sumX;
                    M2 += (t * t) / (n * (n - 1));
                }
            }

            // An empty or single-sample input gives NaN rather than zero, and STDDEV turns that
            // into null.
            if (n <= 1)
            {
                return double.NaN;
            }

            return M2 / (n - 1);
        }
        #endregion


        /// <summary>
        /// Takes "value,multiple,digits", rounds to the nearest multiple with MROUND, then to the
        /// given significant digits with SIGFIG. "1234,5,2" gives 1235, then 1200. An unparsable
        /// value or multiple gives an empty string; a wrong part count or any exception gives null.
        /// </summary>
        public static object INCSIGFIG(string actualData)
        {
            try
            {
                string[] splitValue = actualData.Split(',');
                if (splitValue.Count() != 3)
                {
                    return null;
                }

                if (splitValue.Count() == 3)
                {
                    int significantvalue = Convert.ToInt32(splitValue[2]);
                    double value1 = 0;
                    double value2 = 0;
                    if (!double.TryParse(splitValue[0], out value1))
                        return string.Empty;

                    if (!double.TryParse(splitValue[1], out value2))
                        return string.Empty;

                    // The parsed values are written back with the current culture. For opposite
                    // signs, MROUND returns an empty string, which passes the null check, and
                    // SIGFIG then reads an empty value and returns 0.
                    object d = MROUND(string.Join(",", value1, value2));
                    if (d == null)
                        return null;

                    return SIGFIG(string.Join(",", d, significantvalue));
                }

                return null;

            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
