/*
 * Checks LocalizationService lookups over CSV files seeded with WriteLanguage: the fallback for
 * missing IDs, the marking of unlocalized strings, and switching the active language along with
 * its LanguageChanged event.
 */
using System.Collections.Generic;
using Carbon.Localization.Core;
using Xunit;

namespace Carbon.Localization.Tests {
    public class LocalizationServiceTests : FolderTest {
        [Fact]
        public void LocalizeFindsTextAndFallsBackToTheID() {
            WriteLanguage("EN", "5,\"Hi, there\"\n");
            LocalizationService service = new LocalizationService(mRoot);

            // The quoted cell keeps its comma. ID 6 has no row, so Localize returns the ID itself,
            // and TryLocalize gives false with an empty string.
            Assert.Equal("Hi, there", service.Localize("5"));
            Assert.Equal("6", service.Localize("6"));
            Assert.False(service.TryLocalize("6", out string missing));
            Assert.Equal("", missing);
            service.MarkUnlocalizedStrings = true;
            // With MarkUnlocalizedStrings set, the fallback ID is wrapped in asterisks.
            Assert.Equal("*6*", service.Localize("6"));
            Assert.True(service.TryLocalize("5", out string found));
            Assert.Equal("Hi, there", found);
        }

        [Fact]
        public void TryChangeLanguageSwitchesLookups() {
            WriteLanguage("EN", "5,\"Hello\"\n");
            WriteLanguage("FR", "5,\"Bonjour\"\n");
            LocalizationService service = new LocalizationService(mRoot);
            List<string> changes = new List<string>();
            service.LanguageChanged += changes.Add;

            Assert.True(service.TryChangeLanguage("EN"));
            // Passing a language code reads that language without changing the active one.
            Assert.Equal("Bonjour", service.Localize("5", "FR"));
            Assert.Equal("Hello", service.Localize("5"));
            Assert.False(service.TryChangeLanguage("DE"));
            Assert.Equal("EN", service.GetActiveLanguage());
            Assert.True(service.TryChangeLanguage("FR"));
            Assert.Equal("Bonjour", service.Localize("5"));
            Assert.Equal("FR", service.GetActiveLanguage());
            // The event fired only for the two successful changes. The failed switch to DE, which
            // has no file, raised none and left EN active.
            Assert.Equal(new[] { "EN", "FR" }, changes);
        }
    }
}
