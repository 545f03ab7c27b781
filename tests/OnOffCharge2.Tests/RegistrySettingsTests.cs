/*
 * Checks how GuiSkinInfo and MultiLanguagePath read the skin colour and the language from the
 * registry and turn them into file names, paths and URIs. ColorFor and LanguageFor write a value
 * only when they are given one, then read it back through a new reader, so a null argument tests a
 * missing value. The constructor and Dispose both delete the whole key, and xUnit runs them around
 * each test on a fresh instance, so no test sees another test's values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using OnOffCharge2;
using Xunit;

namespace OnOffCharge2.Tests
{
    /// <summary>
    /// The skin colour and interface language that the suite keeps under
    /// HKLM\SOFTWARE\NORRANO\AppCenter. Each test writes the values it needs and deletes the key
    /// after, so the tests of this class run one at a time.
    /// </summary>
    public class RegistrySettingsTests : IDisposable
    {
        private const string AppCenterKey = @"SOFTWARE\NORRANO\AppCenter";

        private static RegistryKey LocalMachine()
        {
            // Registry32 puts the key in the 32-bit view, which on 64-bit Windows is a separate
            // place from the 64-bit view.
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        }

        private static void SetValue(string name, string value)
        {
            using (RegistryKey key = LocalMachine().CreateSubKey(AppCenterKey))
            {
                key.SetValue(name, value);
            }
        }

        public RegistrySettingsTests()
        {
            // The false argument makes a missing key no error, so this passes on a first run and
            // after a test that wrote nothing.
            LocalMachine().DeleteSubKeyTree(AppCenterKey, false);
        }

        public void Dispose()
        {
            LocalMachine().DeleteSubKeyTree(AppCenterKey, false);
        }

        private static GuiSkinColor ColorFor(string value)
        {
            GuiSkinColor color;
            if (value != null)
            {
                SetValue("Color", value);
            }
            new GuiSkinInfo().GetColor(out color);
            return color;
        }

        private static string LanguageFor(string value)
        {
            string language;
            if (value != null)
            {
                SetValue("Lang", value);
            }
            new MultiLanguagePath().GetLanguage(out language);
            return language;
        }

        [Fact]
        public void SkinColourComesFromTheColorValue()
        {
            string fileName;

            GuiSkinColor color = ColorFor("2");
            new GuiSkinInfo().GetFileName(color, out fileName);

            Assert.Equal(GuiSkinColor.Orange, color);
            Assert.Equal("OrangeSkin.xaml", fileName);
            Assert.Equal(GuiSkinColor.Red, ColorFor("0"));
            Assert.Equal(GuiSkinColor.Green, ColorFor("3"));
        }

        [Fact]
        public void ColourOutOfRangeEmptyOrMissingGivesBlue()
        {
            Assert.Equal(GuiSkinColor.Blue, ColorFor(null));
            // Writing Lang creates the key without Color, so this call checks a missing value in
            // an existing key, not only a missing key.
            SetValue("Lang", "ENG");
            Assert.Equal(GuiSkinColor.Blue, ColorFor(null));
            Assert.Equal(GuiSkinColor.Blue, ColorFor(""));
            // 4 is one past Green, the highest stored number.
            Assert.Equal(GuiSkinColor.Blue, ColorFor("4"));
        }

        [Fact]
        public void InterfaceLanguageComesFromTheLangValue()
        {
            string uriPath;
            MultiLanguagePath path = new MultiLanguagePath();

            string language = LanguageFor("GER");
            path.GetUriPath(language, out uriPath);

            Assert.Equal("GER", language);
            Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "Language", "GER", "data.xml"), uriPath);
            Assert.Equal(new Uri(@"\Language\GER\data.xml", UriKind.Relative), path.CreateUriClass(language));
        }

        [Fact]
        public void UnsupportedTooLongOrMissingLanguageGivesEnglish()
        {
            Assert.Equal("ENG", LanguageFor(null));
            Assert.Equal("ENG", LanguageFor("FRA"));
            Assert.Equal("ENG", LanguageFor("GERM"));
            // GERM is refused for its length and FRA as unknown, yet lower-case kor comes back as
            // written, so the language check ignores case but keeps the stored text.
            Assert.Equal("kor", LanguageFor("kor"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("GERM")]
        [InlineData("FRA")]
        public void PathsRefuseAnEmptyOverLongOrUnsupportedCode(string language)
        {
            string uriPath;
            MultiLanguagePath path = new MultiLanguagePath();

            // Unlike GetLanguage, which falls back to ENG, both path builders throw on these
            // codes.
            Assert.Throws<ArgumentException>(() => path.GetUriPath(language, out uriPath));
            Assert.Throws<ArgumentException>(() => path.CreateUriClass(language));
        }

        [Fact]
        public void SupportLanguagesReplaceTheListWithTheSevenCodesSorted()
        {
            // The list starts with an entry that is not a language, so the check shows that the
            // list is replaced rather than added to.
            List<string> languages = new List<string> { "XYZ" };

            new MultiLanguagePath().GetSupportLanguages(ref languages);

            Assert.Equal(new[] { "CHS", "CHT", "ENG", "GER", "JAP", "KOR", "RUS" }, languages);
        }
    }
}
