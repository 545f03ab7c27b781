/*
 * Reads the GUI color setting from the REG_APP_CENTER_KEY key in the 32-bit view of
 * HKEY_LOCAL_MACHINE and turns it into a GuiSkinColor, with Blue as the fallback. It also maps a
 * color to its skin XAML file name and supplies the WMI query that MainWindow uses to watch the
 * same registry value. The key path, value name and query therefore have to stay in step.
 */
using Microsoft.Win32;

namespace OnOffCharge2
{
    public class GuiSkinInfo
    {
        private const string REG_APP_CENTER_KEY = @"SOFTWARE\NORRANO\AppCenter";
        private const string REG_COLOR_NAME = "Color";
        private const int MAX_COLOR_OPTION = 3;

        private const string STR_FILE_NAME_BLUE_SKIN = "BlueSkin.xaml";
        private const string STR_FILE_NAME_ORANGE_SKIN = "OrangeSkin.xaml";
        private const string STR_FILE_NAME_GREEN_SKIN = "GreenSkin.xaml";
        private const string STR_FILE_NAME_RED_SKIN = "RedSkin.xaml";

        public void GetWqlSyntaxForRegisterKeyPath(out string pWqlSyntax)
        {
            // The doubled backslashes are WQL string escapes. The query matches only changes to
            // the Color value under this key, the value GetColor reads.
            pWqlSyntax = @"SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_LOCAL_MACHINE' AND KeyPath='Software\\Norrano\\AppCenter' AND ValueName='Color'";
        }

        public void GetColor(out GuiSkinColor pSkinColor)
        {
            string inputColor = string.Empty;
            int colorNumber = (int)GuiSkinColor.Blue;

            pSkinColor = GuiSkinColor.Blue;

            using (RegistryKey localkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey appCenterKey = localkey.OpenSubKey(REG_APP_CENTER_KEY))
            {
                // A missing key leaves colorNumber at Blue, which passes the range check below and
                // yields Blue.
                if (appCenterKey != null)
                {
                    inputColor = appCenterKey.GetValue(REG_COLOR_NAME, string.Empty).ToString();

                    // Only a missing or empty value falls back to Blue here; any other text goes
                    // straight to int.Parse.
                    if (inputColor.Length == 0)
                    {
                        return;
                    }

                    colorNumber = int.Parse(inputColor);
                }
            }

            // Values above MAX_COLOR_OPTION keep Blue: a stored "7" returns Blue, while "2" passes
            // (2 ≤ 3) and is cast to the GuiSkinColor member whose value is 2.
            if (colorNumber > MAX_COLOR_OPTION)
            {
                return;
            }

            pSkinColor = (GuiSkinColor)colorNumber;
        }

        public void GetFileName(GuiSkinColor skinColor, out string pXmlFileName)
        {
            pXmlFileName = STR_FILE_NAME_BLUE_SKIN;                 // default

            switch (skinColor)
            {
            case GuiSkinColor.Blue:
                pXmlFileName = STR_FILE_NAME_BLUE_SKIN;
                break;

            case GuiSkinColor.Orange:
                pXmlFileName = STR_FILE_NAME_ORANGE_SKIN;
                break;

            case GuiSkinColor.Green:
                pXmlFileName = STR_FILE_NAME_GREEN_SKIN;
                break;

            case GuiSkinColor.Red:
                pXmlFileName = STR_FILE_NAME_RED_SKIN;
                break;

            // Any color not listed keeps the Blue file name assigned above.
            default:
                break;
            }

        }



    }
}
