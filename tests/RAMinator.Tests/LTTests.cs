using RAMinator;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RAMinator.Tests
{
    public class LTTests
    {
        [Fact]
        public void GivesTheTextOfTheChosenLanguage()
        {
            // The first lookup reads the texts and may take the language from the culture, so it
            // comes before SetLanguage.
            LT.LTVAR("IDS_TITEL");
            string before = LT.GetLanguage();
            try
            {
                LT.SetLanguage("de");
                Assert.Equal("Scan starten", LT.IDS_BUTTON_START);
                LT.SetLanguage("en");
                Assert.Equal("Start scan", LT.IDS_BUTTON_START);
                LT.SetLanguage("it");
                Assert.Equal("Avvia scansione", LT.IDS_BUTTON_START);
                Assert.Equal("{IT_IDS_NO_SUCH_KEY}", LT.LTVAR("IDS_NO_SUCH_KEY"));
            }
            finally
            {
                LT.SetLanguage(before);
            }
        }
    }
}
