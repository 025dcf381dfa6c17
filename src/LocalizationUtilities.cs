/*
 * Converts between ulong IDs and field strings made of the LocID: prefix followed by the number,
 * in both directions.
 */
using System;
using Carbon.Localization;
namespace Carbon.Localization.Core {
    public static class LocalizationUtilities {
        public const string kLocValuePrepend = "LocID:";

        public static ulong? FieldValueToLocID(string field) {
            if (TryParseLocId(field, out ulong locId))
                return locId;
            return null;
        }

        public static bool TryParseLocId(string field, out ulong locId) {
            // Example: LocID:42 gives 42, while LocID:abc, LocID:-1 or a string without the prefix
            // gives false and 0.
            if (IsLocID(field) && ulong.TryParse(field.Substring(kLocValuePrepend.Length), out locId))
                return true;

            locId = 0uL;
            return false;
        }

        public static string LocIDToFieldValue(ulong id) {
            return kLocValuePrepend + id;
        }

        /// <summary>
        /// fieldValue must not be null, since StartsWith is called on it.
        /// </summary>
        public static bool IsLocID(string fieldValue) {
            return fieldValue.StartsWith(kLocValuePrepend);
        }
    }
}
