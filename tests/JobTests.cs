/*
 * Runs each command through Program.Main inside the test's temporary folder and compares the
 * written bytes with FullBlock or a changed copy of it. Run fails on a nonzero exit code or on any
 * message box, and Bin runs "bin" into settings.bin and reads that file back.
 */
namespace LantaLor {
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    /// Each of the program's three commands, run through Program.Main as a user runs it.
    /// </summary>
    public class JobTests : TestFiles {
        static void Run(params string[] args) {
            Assert.Equal(0, Notices(() => Assert.Equal(0, Program.Main(args))));
        }

        byte[] Bin(string xml, params string[] display) {
            Run(new[] { "bin", xml, PathOf("settings.bin") }.Concat(display).ToArray());
            return File.ReadAllBytes(PathOf("settings.bin"));
        }

        [Fact]
        public void BinWritesTheFullBlockOrItsDisplayPart() {
            string xml = Write(Settings(), "in.xml");
            Assert.Equal(FullBlock, Bin(xml));
            // The "display" argument is expected to cut the output to the first 32 bytes.
            Assert.Equal(FullBlock.Take(32), Bin(xml, "display"));
        }

        [Fact]
        public void SaveWritesTheLoadedSettingsOrTheDefaults() {
            string input = Write(Settings(), "in.xml");
            Run("save", PathOf("out.xml"), input);
            Assert.Equal(FullBlock, Bin(PathOf("out.xml")));
            Assert.Equal("test panel", CommentOf(PathOf("out.xml")));

            Run("save", PathOf("new.xml"));
            // Without an input file the saved defaults give 44 zero bytes except "DH" at bytes 2-3
            // and 0x0380 at bytes 8-9, low byte first.
            byte[] defaults = new byte[44];
            defaults[2] = (byte)'D';
            defaults[3] = (byte)'H';
            defaults[8] = 0x80;
            defaults[9] = 0x03;
            Assert.Equal(defaults, Bin(PathOf("new.xml")));
            Assert.Equal("", CommentOf(PathOf("new.xml")));
        }

        static string CommentOf(string xml) {
            return XDocument.Load(xml).Root.Element("Comment").Value;
        }

        [Fact]
        public void EepromWritesOneDisplayBlockPerFile() {
            XDocument second = Settings();
            second.Descendants("DisplayID").Single().Value = "9";
            second.Descendants("IVS").Single().Value = "True";
            string a = Write(Settings(), "a.xml"), b = Write(second, "b.xml"), image = PathOf("image.bin");

            // The empty argument between the files adds neither a block nor a notice, so the image
            // holds just two 32-byte blocks.
            Run("eeprom", image, a, "", b);

            byte[] secondBlock = FullBlock.Take(32).ToArray();
            secondBlock[1] = 9;
            // IVS is LCD flag bit 0, the low bit of byte 8.
            secondBlock[8] |= 1;
            Assert.Equal(FullBlock.Take(32).Concat(secondBlock), File.ReadAllBytes(image));
        }
    }
}
