/*
 * Picks one of three jobs from the first argument, runs it on a new SettingsDataHandler and
 * returns 0, or prints the usage lines and returns 1 when the arguments fit none. "save" can load
 * the file named third before saving, "bin" always loads before generating, and "eeprom" gets the
 * output path and every path after it.
 */
namespace LantaLor {
    using System;
    using System.Linq;

    /// <summary>
    /// Starts the tool: one SettingsDataHandler a run, and one of its jobs chosen by the first argument.
    /// </summary>
    static class Program {
        [STAThread]
        internal static int Main(string[] args) {
            SettingsDataHandler handler = new SettingsDataHandler();
            if (args.Length >= 2 && args.Length <= 3 && args[0] == "save") {
                if (args.Length == 3) {
                    handler.LoadDataFromXml(args[2]);
                }
                handler.SaveDataToXml(args[1]);
            } else if (args.Length >= 3 && args.Length <= 4 && args[0] == "bin" && (args.Length == 3 || args[3] == "display")) {
                handler.LoadDataFromXml(args[1]);
                // The condition above admits a fourth argument only when it is "display", so "bin
                // in.xml out.bin display" passes true.
                handler.GenerateSettingsBin(args.Length == 4, args[2]);
            } else if (args.Length >= 3 && args[0] == "eeprom") {
                handler.GenerateSettingsEeprom(args[1], args.Skip(2).ToArray());
            } else {
                Console.Error.WriteLine("usage: SettingsBinGenerator save <out.xml> [<in.xml>]");
                Console.Error.WriteLine("       SettingsBinGenerator bin <in.xml> <out.bin> [display]");
                Console.Error.WriteLine("       SettingsBinGenerator eeprom <out.bin> <a.xml> [<b.xml> ...]");
                return 1;
            }
            return 0;
        }
    }
}
