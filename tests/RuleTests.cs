/*
 * Loads changed copies of Settings() into one handler and checks the packed words, the defaults
 * and how many message boxes each step shows, which Load returns. The handler keeps its values
 * between loads within a test, so several tests load the full Settings() first to make a kept
 * value differ from a default.
 */
namespace LantaLor {
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    /// The rules and error paths of SettingsDataHandler that the three commands rest on.
    /// </summary>
    public class RuleTests : TestFiles {
        readonly SettingsDataHandler handler = new SettingsDataHandler();

        int Load(XDocument settings) {
            string path = Write(settings, "load.xml");
            return Notices(() => handler.LoadDataFromXml(path));
        }

        /// <summary>
        /// Settings() with only the named flags true, every other flag false, and no backlight letter.
        /// </summary>
        static XDocument Only(params string[] setFlags) {
            XDocument settings = Settings();
            // Flags() stores bools as "true" or "false", which picks out every flag element.
            foreach (XElement flag in settings.Descendants().Where(e => e.Value == "true" || e.Value == "false")) {
                flag.Value = setFlags.Contains(flag.Name.LocalName).ToString();
            }
            settings.Descendants("BacklightEnableGPIO").Single().Value = "";
            return settings;
        }

        [Fact]
        public void EachFlagPacksIntoItsOwnBit() {
            string[] lcdFlags = { "IVS", "IHS", "IPC", "IOE", "IDATA", "ActPas", "PwmPol" };
            for (int bit = 0; bit < lcdFlags.Length; bit++) {
                Assert.Equal(0, Load(Only(lcdFlags[bit])));
                // The list order is the bit order, so IVS gives 1 and PwmPol gives 64.
                Assert.Equal(1 << bit, handler.GetUShortLCDflags());
            }
            Load(Only("IBL"));
            Assert.Equal(2048, handler.GetUShortLCDflags());

            string[] hardwareFlags = { "SilentMode", "UpdateMicroSD", "UpdateSDMMC", "UpdateUSBHost1", "UpdateUSBOTG", "UpdateUSBHost2", "UpdateEthernet", "LcdConsoleMode", "LockConsole", "UseDisplayAdapterSettings" };
            for (int bit = 0; bit < hardwareFlags.Length; bit++) {
                Load(Only(hardwareFlags[bit]));
                Assert.Equal(1 << bit, handler.GetUShortHwConfigFlags());
                Assert.Equal(0, handler.GetUShortLCDflags());
            }

            // The state GPIO runs from W back to A, so a direction read as a state shows.
            for (int bit = 0; bit <= 22; bit++) {
                // With bit 2 this sets DIR_GPIO_C and STATE_GPIO_U, expecting a direction of 4 and
                // a state of 1 << 20.
                Load(Only("DIR_GPIO_" + (char)('A' + bit), "STATE_GPIO_" + (char)('W' - bit)));
                Assert.Equal(1u << bit, handler.GetUIntGpioDirection());
                Assert.Equal(1u << (22 - bit), handler.GetUIntGpioState());
                Assert.Equal(0, handler.GetUShortHwConfigFlags());
            }
        }

        [Theory]
        [InlineData("A", 0x80, 0)]
        [InlineData("G", 0x380, 0)]
        [InlineData("O", 0x780, 0)]
        [InlineData("P", 0, 1)]
        [InlineData("", 0, 0)]
        public void TheBacklightLetterFillsBits7To10(string letter, int flags, int notices) {
            // The letter's place in the alphabet goes into bits 7-10: A is 1 (0x80), G is 7
            // (0x380) and O is 15 (0x780); P would be 16, which does not fit, so the word stays 0
            // and one notice is expected.
            XDocument settings = Only();
            settings.Descendants("BacklightEnableGPIO").Single().Value = letter;
            Load(settings);
            ushort lcdFlags = 0;
            Assert.Equal(notices, Notices(() => lcdFlags = handler.GetUShortLCDflags()));
            Assert.Equal(flags, lcdFlags);
        }

        [Fact]
        public void AnOlderFileGetsCamGpiosAsInputsInLowState() {
            Load(Settings());
            XDocument older = Settings();
            older.Descendants().Where(e => e.Name.LocalName.StartsWith("Additional_")).Remove();

            // One notice is expected for each of the two missing CAM elements.
            Assert.Equal(2, Load(older));

            handler.GenerateSettingsBin(false, PathOf("settings.bin"));
            byte[] gpioWords = File.ReadAllBytes(PathOf("settings.bin")).Skip(32).Take(8).ToArray();
            Assert.Equal(new byte[] { 0x05, 0xFF, 0x7F, 0x00, 0x82, 0x00, 0x00, 0x00 }, gpioWords);
        }

        [Theory]
        [InlineData("PixelClock", "0")]
        [InlineData("ACB", "0")]
        [InlineData("IHS", "False")]
        [InlineData("BacklightEnableGPIO", "")]
        public void AMissingElementGetsItsDefault(string element, string value) {
            Load(Settings());
            XDocument settings = Settings();
            settings.Descendants(element).Remove();

            // One notice is expected, and the saved file should hold the default rather than the
            // value loaded before.
            Assert.Equal(1, Load(settings));

            handler.SaveDataToXml(PathOf("saved.xml"));
            Assert.Equal(value, XDocument.Load(PathOf("saved.xml")).Descendants(element).Single().Value);
        }

        [Theory]
        [InlineData("DisplaySettings")]
        [InlineData("LcdConfigFlags")]
        [InlineData("HardwareSettings")]
        [InlineData("GPIO_Direction")]
        [InlineData("GPIO_State")]
        [InlineData("HardwareConfigFlags")]
        [InlineData("SettingsBin")]
        [InlineData("file")]
        public void WhatAFileLacksKeepsTheValuesLoadedBefore(string missing) {
            Load(Settings());
            handler.SaveDataToXml(PathOf("before.xml"));
            XDocument settings = Settings();
            if (missing == "SettingsBin") {
                // Descendants skips the root itself, so the root is renamed to leave no
                // SettingsBin element.
                settings.Root.Name = "Settings";
            }
            settings.Descendants(missing).Remove();
            // For "file" nothing is removed and the path names a file that is never written.
            string path = missing == "file" ? PathOf("none.xml") : Write(settings, "part.xml");

            Assert.Equal(1, Notices(() => handler.LoadDataFromXml(path)));

            handler.SaveDataToXml(PathOf("after.xml"));
            // Equal saved text shows that the failed load changed no value.
            Assert.Equal(File.ReadAllText(PathOf("before.xml")), File.ReadAllText(PathOf("after.xml")));
        }

        [Fact]
        public void AMissingEepromSourceStopsTheImageAfterTheBlocksBefore() {
            string a = Write(Settings(), "a.xml"), image = PathOf("image.bin");

            Assert.Equal(1, Notices(() => Program.Main(new[] { "eeprom", image, a, PathOf("none.xml"), a })));

            // Only the first file's block is written; the third path, a valid file, adds nothing
            // after the missing one.
            Assert.Equal(FullBlock.Take(32), File.ReadAllBytes(image));
        }
    }
}
