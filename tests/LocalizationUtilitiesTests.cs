/*
 * Pins down the "LocID:" field format: values convert both ways, the result is null when the
 * prefix or the number is missing, and IsLocID checks the prefix alone.
 */
using Carbon.Localization.Core;
using Xunit;

namespace Carbon.Localization.Tests {
    public class LocalizationUtilitiesTests {
        [Fact]
        public void LocIDFieldValuesRoundTrip() {
            Assert.Equal("LocID:42", LocalizationUtilities.LocIDToFieldValue(42));
            Assert.Equal(42uL, LocalizationUtilities.FieldValueToLocID("LocID:42"));
            Assert.Null(LocalizationUtilities.FieldValueToLocID("LocID:"));
            Assert.Null(LocalizationUtilities.FieldValueToLocID("42"));
            Assert.True(LocalizationUtilities.IsLocID("LocID:"));
        }
    }
}
