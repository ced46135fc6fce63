/*
 * Keeps per-user values in the Plugin.Settings cross-platform store. Every property reads through
 * GetValueOrDefault and writes through AddOrUpdateValue under a fixed string key, with nothing
 * cached in the class, so each get or set goes straight to the store. A missing key reads back as
 * the property's default: an empty string, false or 0. ClearAllValues wipes the whole store but
 * carries DeviceToken across the wipe.
 */
using System.Collections.Generic;

namespace CareWorker.Utils
{
    public class Settings
    {
        /// <summary>
        /// Returns CrossSettings.Current on each access instead of keeping it in a field, so every
        /// property uses the plugin's current instance.
        /// </summary>
        static Plugin.Settings.Abstractions.ISettings AppSettings
        {
            get
            {
                return Plugin.Settings.CrossSettings.Current;
            }
        }


        /// <summary>
        /// The key string, not the property name, identifies the stored value, so changing a key
        /// makes values saved under the old key read back as the default "".
        /// </summary>
        public static string EmployeUUID
        {
            get
            {
                return AppSettings.GetValueOrDefault("EmployeUUID", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("EmployeUUID", value);
            }
        }


        /// <summary>
        /// The key is the lowercase "mobilePhone", which differs in case from the property name, so
        /// reads and writes depend on this exact spelling.
        /// </summary>
        public static string MobilePhone
        {
            get
            {
                return AppSettings.GetValueOrDefault("mobilePhone", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("mobilePhone", value);
            }
        }

        /// <summary>
        /// An empty string is both the default for a missing key and a storable value, so a caller
        /// cannot tell an unset value from one set to "".
        /// </summary>
        public static string LockPassword
        {
            get
            {
                return AppSettings.GetValueOrDefault("LockPassword", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("LockPassword", value);
            }
        }

        public static string DeviceToken
        {
            get
            {
                return AppSettings.GetValueOrDefault("DeviceToken", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("DeviceToken", value);
            }
        }

        public static string ProfileImage
        {
            get
            {
                return AppSettings.GetValueOrDefault("ProfileImage", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("ProfileImage", value);
            }
        }

        public static string Name
        {
            get
            {
                return AppSettings.GetValueOrDefault("Name", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Name", value);
            }
        }

        public static string SessionId
        {
            get
            {
                return AppSettings.GetValueOrDefault("SessionId", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("SessionId", value);
            }
        }

        /// <summary>
        /// The bool properties read false when their key is absent, so after a first launch or
        /// after ClearAllValues they all report false until they are set.
        /// </summary>
        public static bool hasEnteredAgency
        {
            get
            {
                return AppSettings.GetValueOrDefault("hasEnteredAgency", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("hasEnteredAgency", value);
            }
        }

        public static bool isAgencyConnected
        {
            get
            {
                return AppSettings.GetValueOrDefault("isAgencyConnected", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("isAgencyConnected", value);
            }
        }

        public static string Email
        {
            get
            {
                return AppSettings.GetValueOrDefault("Email", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Email", value);
            }
        }

        public static bool isEmailVerified
        {
            get
            {
                return AppSettings.GetValueOrDefault("isEmailVerified", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("isEmailVerified", value);
            }
        }

        /// <summary>
        /// The int counters default to 0 and the setter stores the given value as it is, so any
        /// increment or reset is done by the caller reading, changing and writing back.
        /// </summary>
        public static int messageBadge
        {
            get
            {
                return AppSettings.GetValueOrDefault("messageBadge", 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue("messageBadge", value);
            }
        }

        public static int badgeCount
        {
            get
            {
                return AppSettings.GetValueOrDefault("badgeCount", 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue("badgeCount", value);
            }
        }

        /// <summary>
        /// Coordinates are held as strings, so callers convert them to and from numbers themselves,
        /// and a missing value reads as "".
        /// </summary>
        public static string Latitute
        {
            get
            {
                return AppSettings.GetValueOrDefault("Latitute", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Latitute", value);
            }
        }

        public static string Longitute
        {
            get
            {
                return AppSettings.GetValueOrDefault("Longitute", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Longitute", value);
            }
        }

        /// <summary>
        /// The signature values and their id properties below are independent string keys, so
        /// setting one leaves the others unchanged.
        /// </summary>
        public static string ClientSign
        {
            get
            {
                return AppSettings.GetValueOrDefault("ClientSign", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("ClientSign", value);
            }
        }

        public static string Cl_Sign_Id
        {
            get
            {
                return AppSettings.GetValueOrDefault("Cl_Sign_Id", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Cl_Sign_Id", value);
            }
        }

        public static string Cl_Voice_Id
        {
            get
            {
                return AppSettings.GetValueOrDefault("Cl_Voice_Id", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Cl_Voice_Id", value);
            }
        }

        public static string CaregiverSign
        {
            get
            {
                return AppSettings.GetValueOrDefault("CaregiverSign", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("CaregiverSign", value);
            }
        }

        public static string Cg_Sign_Id
        {
            get
            {
                return AppSettings.GetValueOrDefault("Cg_Sign_Id", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Cg_Sign_Id", value);
            }
        }

        /// <summary>
        /// Reads 0 until a value is stored, and again after ClearAllValues.
        /// </summary>
        public static int notificationId
        {
            get
            {
                return AppSettings.GetValueOrDefault("notificationId", 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue("notificationId", value);
            }
        }

        public static string VoiceRecordURL
        {
            get
            {
                return AppSettings.GetValueOrDefault("VoiceRecordURL", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("VoiceRecordURL", value);
            }
        }

        /// <summary>
        /// Resets every stored value except DeviceToken. For example, with DeviceToken "abc" and
        /// SessionId "s1" before the call, DeviceToken still reads "abc" afterwards while SessionId
        /// reads "".
        /// </summary>
        public static void ClearAllValues()
        {
            // The token must be read before Clear, because Clear removes every key, including
            // DeviceToken.
            var device_token = DeviceToken;
            AppSettings.Clear();
            // Writing the saved token back restores it under its original key. Without this step
            // it would read as "" until it is set again.
            DeviceToken = device_token;
        }
    }
}
