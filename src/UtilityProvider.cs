/*
 * Static helpers for instrument code: busy-wait delays, cleanup of instrument replies, building
 * SCPI channel lists and slot numbers, and decimal-precision arithmetic.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace AteTest
{
    public class UtilityProvider
    {
        public const int SMALL_DELAY_MILISECONDS = 1000;
        public const int EXTRA_SMALL_DELAY_MILISECONDS = 500;
        public const int MID_DELAY_MILISECONDS = 2000;
        public const int LARGE_DELAY_MILISECONDS = 5000;
        public const int MID_DELAY_1_MILISECONDS = 3000;
        public const int EXTLARGE_DELAY_MILISECONDS = 8000;
        public const int DELAY_1SECOND = 1000;
        public const int DELAY_2SECOND = 2000;
        public const int DELAY_3SECOND = 3000;
        public const int DELAY_4SECOND = 4000;
        public const int DELAY_P1SECOND = 100;
        public const int DELAY_P3SECOND = 300;

        /// <summary>
        /// Spins on a Stopwatch instead of sleeping, which keeps a thread busy. Integer division
        /// means that for seconds = 2 it exits once 2000 ms have elapsed.
        /// </summary>
        private static void DelayInSecond(int seconds)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            do
            {
            } while (sw.ElapsedMilliseconds / 1000 < seconds);

            sw.Stop();
        }

        /// <summary>
        /// Busy-waits like DelayInSecond; zero or a negative value returns after one check.
        /// </summary>
        public static void DelayInMiliSecond(int miliseconds)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            do
            {

            } while (sw.ElapsedMilliseconds < miliseconds);

            sw.Stop();
        }

        public static string TrimResponse(string deviceResponse)
        {
            // Removes real CR/LF, the text sequences backslash-n and backslash-r, then any other
            // backslash and double quotes. The text sequences go first so that their letters are
            // not left behind.
            deviceResponse = deviceResponse.Replace("\n", string.Empty).Replace("\\n", string.Empty).Replace("\\r", string.Empty).Replace("\r", string.Empty).Replace("\\", string.Empty).Replace("\"", string.Empty);
            return deviceResponse;
        }

        public static string ParseChannelsToSCPICommand(string channels)
        {
            string channelsToread = string.Empty;
            if (channels.Contains(","))
            {
                string[] channelList = channels.Split(',');
                if (channelList.Count() > 0)
                {
                    channelList.ToList().ForEach(x =>
                    {
                        channelsToread = channelsToread + "(@" + x.Trim() + "),";
                    });
                }

                channelsToread = channelsToread.Trim(',');

            }
            else
            {
                channelsToread = "(@" + channels + ")";
            }
            return channelsToread;
        }

        /// <summary>
        /// Channels up to 32 get slotNo*1000 added, and larger numbers are kept as they are. "1,40"
        /// with slot 2 gives "2001,40". Entries that are not numbers throw FormatException from
        /// int.Parse.
        /// </summary>
        public static string AppendSlotNoToChannels(string channels, int slotNo)
        {
            string parsedChannels = string.Empty;
            if (channels.Contains(","))
            {
                string[] channelList = channels.Split(',');
                if (channelList.Count() > 0)
                {
                    channelList.ToList().ForEach(c =>
                    {

                        int channelNo;
                        int.TryParse(c.Trim(), out channelNo);
                        if (channelNo > 32)
                        {
                            parsedChannels += int.Parse(c.Trim(), CultureInfo.InvariantCulture).ToString();
                        }
                        else
                        {
                            parsedChannels += (int.Parse(c.Trim(), CultureInfo.InvariantCulture) + (slotNo * 1000)).ToString();
                        }
                        parsedChannels += ",";

                    });
                }
                // Removes the comma added after the last entry.
                parsedChannels = parsedChannels.TrimEnd(',').TrimStart(',');

            }
            else
            {
                int channelNo;
                int.TryParse(channels.Trim(), out channelNo);
                if (channelNo > 32)
                {
                    parsedChannels = channelNo.ToString();

                }
                else
                {
                    parsedChannels += (int.Parse(channels.Trim(), CultureInfo.InvariantCulture) + (slotNo * 1000)).ToString();
                }
            }
            return parsedChannels;
        }

        /// <summary>
        /// Counts digits after the first '.' or ',': "1.250" gives 3 and "3" gives 0. For "1.2.3"
        /// only "2" is counted, giving 1.
        /// </summary>
        public static int GetDecimalLength(string decimalValue)
        {
            int precisionLength = 0;
            if (decimalValue.Contains('.') || decimalValue.Contains(','))
            {
                char[] delimiter = { '.', ',' };
                precisionLength = decimalValue.Split(delimiter)[1].Length;
            }
            return precisionLength;
        }

        public static double TruncateDecimal(double value, int precision)
        {

            // TruncateDecimal(3.14159, 2) gives step 100, then 314.159 truncates to 314 and
            // divides back to 3.14. Negative values truncate toward zero.
            double step = Math.Pow(10, precision);

            return Math.Truncate(step * value) / step;

        }
    }
}
