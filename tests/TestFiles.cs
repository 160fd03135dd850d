[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LantaLor {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;

    /// <summary>
    /// A temporary folder for one test, the settings file that the tests change, and the notices
    /// the handler shows meanwhile.
    /// </summary>
    public abstract class TestFiles : IDisposable {
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        /// <summary>
        /// The full block that Settings() gives; its first 32 bytes are the display block.
        /// </summary>
        protected static readonly byte[] FullBlock = {
            0, 7, (byte)'D', (byte)'H', 0xE0, 0x01, 0x20, 0x03, 0xD2, 0x09, 0xE8, 0x80,
            3, 0, 48, 0, 88, 0, 40, 0, 32, 0, 13, 0, 6, 5, 24, 0, 0, 0, 0, 0,
            0x05, 0x05, 0x40, 0x00, 0x82, 0x02, 0x20, 0x00, 0x11, 0x01, 0, 0 };

        protected TestFiles() {
            Directory.CreateDirectory(folder);
        }

        public void Dispose() {
            Directory.Delete(folder, true);
        }

        protected string PathOf(string name) {
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// Every element that LoadDataFromXml reads, none at its default value.
        /// </summary>
        protected static XDocument Settings() {
            return new XDocument(new XElement("SettingsBin",
                new XElement("DisplaySettings",
                    new XElement("DisplayID", 7), new XElement("X_Res", 800), new XElement("Y_Res", 480), new XElement("PixelClock", 33000),
                    new XElement("LcdConfigFlags", Flags("", "IVS IHS IPC IOE IDATA ActPas PwmPol IBL", "IHS IDATA PwmPol IBL"), new XElement("BacklightEnableGPIO", "C")),
                    new XElement("HorSyncWidth", 48), new XElement("VerSyncWidth", 3), new XElement("HorFrontPorch", 40), new XElement("HorBackPorch", 88),
                    new XElement("VerFrontPorch", 13), new XElement("VerBackPorch", 32), new XElement("Datalines", 24), new XElement("ACB", 5), new XElement("ACBI", 6)),
                new XElement("HardwareSettings",
                    new XElement("GPIO_Direction", Flags("DIR_GPIO_", "A B C D E F G H I", "A C I")),
                    new XElement("Additional_GPIO_Direction_CAM", Flags("DIR_GPIO_", "J K L M N O P Q R S T U V W", "K W")),
                    new XElement("GPIO_State", Flags("STATE_GPIO_", "A B C D E F G H I", "B H")),
                    new XElement("Additional_GPIO_State_CAM", Flags("STATE_GPIO_", "J K L M N O P Q R S T U V W", "J V")),
                    new XElement("HardwareConfigFlags", Flags("", "SilentMode UpdateMicroSD UpdateSDMMC UpdateUSBHost1 UpdateUSBOTG UpdateUSBHost2 UpdateEthernet LcdConsoleMode LockConsole UseDisplayAdapterSettings", "SilentMode UpdateUSBOTG LockConsole"))),
                new XElement("Comment", "test panel")));
        }

        static IEnumerable<XElement> Flags(string prefix, string names, string setNames) {
            return names.Split(' ').Select(name => new XElement(prefix + name, setNames.Split(' ').Contains(name)));
        }

        protected string Write(XDocument settings, string name) {
            settings.Save(PathOf(name));
            return PathOf(name);
        }

        /// <summary>
        /// Runs the action, closes each message box it shows and returns how many it showed. Under
        /// Mono every open message box is in Application.OpenForms, and a timer of this thread
        /// ticks while the box waits.
        /// </summary>
        protected static int Notices(Action action) {
            HashSet<Form> shown = new HashSet<Form>();
            using (Timer timer = new Timer { Interval = 20 }) {
                timer.Tick += (sender, e) => {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
                        if (shown.Add(form)) {
                            form.Close();
                        }
                    }
                };
                timer.Start();
                action();
            }
            return shown.Count;
        }
    }
}
