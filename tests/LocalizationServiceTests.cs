using Carbon.Localization.Core;
using Xunit;

namespace Carbon.Localization.Tests {
    public class LocalizationServiceTests : FolderTest {
        [Fact]
        public void LocalizeFindsTextAndFallsBackToTheID() {
            WriteLanguage("EN", "5,\"Hi, there\"\n");
            LocalizationService service = new LocalizationService(mRoot);

            Assert.Equal("Hi, there", service.Localize("5"));
            Assert.Equal("6", service.Localize("6"));
            Assert.False(service.TryLocalize("6", out string missing));
            Assert.Equal("", missing);
            service.MarkUnlocalizedStrings = true;
            Assert.Equal("*6*", service.Localize("6"));
            Assert.True(service.TryLocalize("5", out string found));
            Assert.Equal("Hi, there", found);
        }
    }
}
