/*
 * Reads string, integer and boolean settings from the application's appSettings, either with a
 * caller default or as mandatory keys. Every public getter goes through getSettingInternal, which
 * takes the first value for the key. When the key is absent it substitutes the default, or throws
 * BVException for mandatory keys, and it can log each assignment through BVLogger. Integer and
 * boolean defaults are turned into text first and parsed back after the lookup.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;


namespace BraveNor.Utilities
{
    public class BVConfigReader
    {
        /// <summary>
        /// When true, every lookup writes an Information event at loggingLevel, saying whether the
        /// key was configured or defaulted.
        /// </summary>
        public static bool logAssignments = false;
        public static BVLogger.LogBVLevel loggingLevel = BVLogger.LogBVLevel.DebugHeavy;

        public static NameValueCollection configTree = ConfigurationManager.AppSettings;
        public BVConfigReader()
        {
        }

        private static Boolean parseBool(string valu, string key)
        {
            // Uppercasing makes the match case-insensitive. bool.ToString gives "True" or "False",
            // so a boolean default becomes "TRUE" or "FALSE" and always parses.
            valu = valu.ToUpper();
            if (valu == "1" || valu == "Y" || valu == "YES"
            || valu == "T" || valu == "TRUE")
            {
                return true;
            }
            if (valu == "0" || valu == "N" || valu == "NO"
            || valu == "F" || valu == "FALSE")
            {
                return false;
            }
            // Any other text, such as "ON" or "2", throws FormatException naming the key.
            throw new System.FormatException(string.Format(
            "Configuration value '{0}' for key '{1}' could not be parsed.", valu, key));
        }

        public static string getAppConfigSetting(string key, string defaultValue)
        {
            return getSettingInternal(key, defaultValue, false);
        }
        // overloaded version with no default...MUST BE IN CONFIG OR ERROR

        public static string getAppConfigSetting(string key)
        {

            return getSettingInternal(key, null, true);



        }

        public static int getSettingInt(string key, int defaultValue)
        {
            // A default of 30 travels as "30" and is parsed back; a configured non-numeric value
            // makes int.Parse throw.
            return int.Parse(getSettingInternal(key, defaultValue.ToString(), false));
        }
        // overloaded version with no default...MUST BE IN CONFIG OR ERROR

        public static int getSettingInt(string key)
        {

            return int.Parse(getSettingInternal(key, null, true));



        }

        public static bool getSettingbool(string key, bool defaultValue)
        {
            return parseBool(getSettingInternal(key, defaultValue.ToString(), false), key);
        }
        // overloaded version with no default...MUST BE IN CONFIG OR ERROR

        public static bool getSettingbool(string key)
        {

            return parseBool(getSettingInternal(key, null, true), key);



        }

        static string getSettingInternal(string key, string defaultValue, bool mandatory)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (key.Length == 0)
                throw new ArgumentOutOfRangeException(nameof(key), key, $"Parameter '{nameof(key)}' cannot be an empty string.");

            bool usedDefault = false;
            string keyValue = null;

            try
            {
                // GetValues returns null for an absent key, so indexing throws into the catch
                // below. If the key holds several values, only the first is used.
                keyValue = configTree.GetValues(key)[0];
            }
            catch
            {
                // Mandatory callers pass a null default, so a missing key must fail here with
                // EBVE990 instead of returning null.
                if (mandatory == true)
                {
                    throw new BVException("EBVE990", " mandatory key (" + key + ") not found in Application Settings.");
                }
                else
                {
                    usedDefault = true;
                    keyValue = defaultValue;
                }
            }



            if (logAssignments == true)
            {
                if (usedDefault == true)
                {
                    BVLogger.Write(EventLogEntryType.Information, BVConfigReader.loggingLevel, 50, key + " defaulted to", keyValue);
                }
                else
                {
                    BVLogger.Write(EventLogEntryType.Information, BVConfigReader.loggingLevel, 50, key + " configured to", keyValue);
                }

            }

            return keyValue;
        }
    }
}
