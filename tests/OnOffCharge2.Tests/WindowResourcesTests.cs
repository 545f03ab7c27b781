/*
 * Checks that every picture, icon and skin name the window builds for each colour is stored in the
 * assembly's compiled resources, and that each supported language file loads as XML whose root
 * element is OnOffCharge. The current directory belongs to the whole process, so this test changes
 * it only inside try/finally, and parallel test runs are turned off for the assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Xml;
using OnOffCharge2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OnOffCharge2.Tests
{
    /// <summary>
    /// What the window loads while it is built: images, icons and skin dictionaries from the
    /// assembly's resources, and the language files from the folder beside the program.
    /// </summary>
    public class WindowResourcesTests
    {
        private static readonly string[] Colours = { "Blue", "Orange", "Green", "Red" };

        [Fact]
        public void TheWindowFindsEverythingItLoads()
        {
            List<string> names = new List<string> { "Resources/02-All.png", "Resources/04-All.png",
                                                    "Resources/close_normal.png", "Resources/close_hover.png" };
            foreach (string colour in Colours)
            {
                foreach (string picture in new[] { "03-", "05-", "06-", "07-" })
                {
                    names.Add("Resources/" + picture + colour + ".png");
                }
                // Only the first letter of the colour is used here, so "Blue" gives
                // "Resources/Rescan B1.png".
                names.Add("Resources/Rescan " + colour[0] + "1.png");
                names.Add("Resources/12 ON-OFF Charge 2 " + colour[0] + "-01.png");
                names.Add("Resources/WindowIcon_" + colour + ".ico");
                names.Add("Themes/" + colour + "Skin.baml");
            }

            HashSet<string> keys = new HashSet<string>();
            // The compiled resource table stores its keys escaped and in lower case, so all keys
            // are collected once into a set for lookup.
            using (Stream stream = typeof(GuiSkinInfo).Assembly.GetManifestResourceStream("OnOffCharge2.g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    keys.Add((string)entry.Key);
                }
            }
            foreach (string name in names)
            {
                // Each name is changed into that stored form: "Resources/Rescan B1.png" becomes
                // "resources/rescan%20b1.png".
                Assert.Contains(Uri.EscapeUriString(name).ToLowerInvariant(), keys);
            }

            // The window makes the program's folder the current directory before it loads a language
            // (CodeBase, since the test host runs a shadow copy of the program).
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Path.GetDirectoryName(new Uri(typeof(GuiSkinInfo).Assembly.CodeBase).LocalPath));
            try
            {
                List<string> languages = new List<string>();
                MultiLanguagePath path = new MultiLanguagePath();
                path.GetSupportLanguages(ref languages);
                foreach (string language in languages)
                {
                    string uriPath;
                    path.GetUriPath(language, out uriPath);
                    XmlDocument document = new XmlDocument();
                    document.Load(uriPath);
                    // The root element must be OnOffCharge; a file that fails to parse throws from
                    // Load and fails the test.
                    Assert.Equal("OnOffCharge", document.DocumentElement.Name);
                }
            }
            finally
            {
                // Restoring the saved directory keeps later tests from resolving relative paths
                // against the program's folder.
                Directory.SetCurrentDirectory(previous);
            }
        }
    }
}
