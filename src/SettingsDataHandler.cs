/*
 * Keeps one display-and-hardware settings record in settingsData and converts it between XML files
 * and packed little-endian binary blocks. LoadDataFromXml fills the record through the readXMLNode
 * overloads, and SaveDataToXml writes the same element names back out. WriteSettingsBinBlock
 * serializes the record and calls the four Get methods to pack its booleans into bit fields.
 * GenerateSettingsBin writes a single block, while GenerateSettingsEeprom reloads the one shared
 * record for each source file in turn, so each load starts from whatever the previous one left.
 * Input problems are reported in message boxes and execution continues; parse and I/O exceptions
 * propagate to the caller.
 */
namespace LantaLor {
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Xml;
    using System.Windows.Forms;

    /// <summary>
    /// Owns a single settingsData value that every load, save and binary write reads or changes, so
    /// an instance carries state from one call to the next. Nothing here synchronizes access to
    /// that record.
    /// </summary>
    class SettingsDataHandler {
        /// <summary>
        /// This text is appended to the notices shown when the XML lacks an element. It is only
        /// display text and is never read back by this class.
        /// </summary>
        const string stringWikiUrl = "www.vendor-wiki.example/wiki";

        /// <summary>
        /// Every method here shares this record: loading writes into it, and the XML and binary
        /// writers read from it.
        /// </summary>
        public settingsDataStruct settingsData;
        /// <summary>
        /// Sets the starting record. GenerateSettingsBin or SaveDataToXml use it if no XML is
        /// loaded, and it is also what remains for any section LoadDataFromXml finds missing.
        /// </summary>
        public SettingsDataHandler() {
            // The two validation values are written right after DisplayID in every binary block.
            // Nothing in this class loads them from XML, so unless a caller changes them, these
            // constructor values are the ones written.
            settingsData.ValidationIDlow = 'D';
            settingsData.ValidationIDhigh = 'H';
            settingsData.DisplayID = 0;
            // Length is written first in each block but is neither computed nor loaded here. The
            // block therefore carries whatever value the record holds at write time.
            settingsData.Length = 0;
            settingsData.xResolution = 0;
            settingsData.yResolution = 0;
            settingsData.PixelClock = 0;
            // Each of these flags becomes one bit in GetUShortLCDflags. ActivePassiveMatrix is not
            // assigned here and keeps the default value false.
            settingsData.LcdConfigFlags.InvertVerticalSync = false;
            settingsData.LcdConfigFlags.InvertHorizontalSync = false;
            settingsData.LcdConfigFlags.InvertPixelClock = false;
            settingsData.LcdConfigFlags.InvertOutputEnable = false;
            settingsData.LcdConfigFlags.InvertData = false;
            settingsData.LcdConfigFlags.PWMPolatity = false;
            // This is a single letter naming the backlight enable GPIO. GetUShortLCDflags turns
            // "G" into index 7, and 7 × 128 = 896 (0x380) in bits 7 to 10 of the LCD flags.
            settingsData.LcdConfigFlags.BacklightEnableGPIO = "G";
            settingsData.LcdConfigFlags.InvertBacklightEnable = false;
            settingsData.HorizontalSyncWidth = 0;
            settingsData.VerticalSyncWidth = 0;
            settingsData.HorizontalFrontPorch = 0;
            settingsData.HorizontalBackPorch = 0;
            settingsData.VerticalFrontPorch = 0;
            settingsData.VerticalBackPorch = 0;
            settingsData.Datalines = 0;
            settingsData.acb = 0;
            settingsData.acbi = 0;
            // All 23 direction flags, A to W, start false, so a fresh record packs to 0 in
            // GetUIntGpioDirection. When the CAM direction section is missing, LoadDataFromXml
            // sets J to W to true instead.
            settingsData.gpioDirection.gpioA = false;
            settingsData.gpioDirection.gpioB = false;
            settingsData.gpioDirection.gpioC = false;
            settingsData.gpioDirection.gpioD = false;
            settingsData.gpioDirection.gpioE = false;
            settingsData.gpioDirection.gpioF = false;
            settingsData.gpioDirection.gpioG = false;
            settingsData.gpioDirection.gpioH = false;
            settingsData.gpioDirection.gpioI = false;
            settingsData.gpioDirection.gpioJ = false;
            settingsData.gpioDirection.gpioK = false;
            settingsData.gpioDirection.gpioL = false;
            settingsData.gpioDirection.gpioM = false;
            settingsData.gpioDirection.gpioN = false;
            settingsData.gpioDirection.gpioO = false;
            settingsData.gpioDirection.gpioP = false;
            settingsData.gpioDirection.gpioQ = false;
            settingsData.gpioDirection.gpioR = false;
            settingsData.gpioDirection.gpioS = false;
            settingsData.gpioDirection.gpioT = false;
            settingsData.gpioDirection.gpioU = false;
            settingsData.gpioDirection.gpioV = false;
            settingsData.gpioDirection.gpioW = false;
            // State flags A to W also start false, so a fresh record packs to 0 in
            // GetUIntGpioState.
            settingsData.gpioState.gpioA = false;
            settingsData.gpioState.gpioB = false;
            settingsData.gpioState.gpioC = false;
            settingsData.gpioState.gpioD = false;
            settingsData.gpioState.gpioE = false;
            settingsData.gpioState.gpioF = false;
            settingsData.gpioState.gpioG = false;
            settingsData.gpioState.gpioH = false;
            settingsData.gpioState.gpioI = false;
            settingsData.gpioState.gpioJ = false;
            settingsData.gpioState.gpioK = false;
            settingsData.gpioState.gpioL = false;
            settingsData.gpioState.gpioM = false;
            settingsData.gpioState.gpioN = false;
            settingsData.gpioState.gpioO = false;
            settingsData.gpioState.gpioP = false;
            settingsData.gpioState.gpioQ = false;
            settingsData.gpioState.gpioR = false;
            settingsData.gpioState.gpioS = false;
            settingsData.gpioState.gpioT = false;
            settingsData.gpioState.gpioU = false;
            settingsData.gpioState.gpioV = false;
            settingsData.gpioState.gpioW = false;
            // The ten hardware flags map to bits 0 to 9 of GetUShortHwConfigFlags, so this default
            // packs to 0.
            settingsData.hardwareConfigFlags.SilentMode = false;
            settingsData.hardwareConfigFlags.UpdateViaMicroSD = false;
            settingsData.hardwareConfigFlags.UpdateViaSDMMC = false;
            settingsData.hardwareConfigFlags.UpdateViaUSBHost1 = false;
            settingsData.hardwareConfigFlags.UpdateViaUSBOTG = false;
            settingsData.hardwareConfigFlags.UpdateViaUSBHost2 = false;
            settingsData.hardwareConfigFlags.UpdateViaEthernet = false;
            settingsData.hardwareConfigFlags.LcdMode = false;
            settingsData.hardwareConfigFlags.LockConsole = false;
            settingsData.hardwareConfigFlags.UseDisplayAdapterSettings = false;
            // The comment text only goes into the XML file; it never appears in the binary block.
            settingsData.commentText = string.Empty;
        }


        /// <summary>
        /// Writes exactly one block to a file. FileMode.Create truncates any existing file, and the
        /// using block disposes the writer and its stream even if a write throws. When
        /// bOnlyDisplaySettings is true, the trailing GPIO and hardware fields are left out.
        /// </summary>
        public void GenerateSettingsBin(bool bOnlyDisplaySettings, string binFilename) {
            using (BinaryWriter binWriter = new BinaryWriter(File.Open(binFilename, FileMode.Create))) {
                WriteSettingsBinBlock(bOnlyDisplaySettings, binWriter);
            }
        }

        /// <summary>
        /// Builds one file that holds a display-only block for each listed XML file, in array
        /// order. Empty strings are skipped without a message. The first path that does not exist
        /// shows a message and stops the loop, but blocks already written stay in the file because
        /// the using block still closes it.
        /// </summary>
        public void GenerateSettingsEeprom(string binFilename, string[] xmlDataSourcesFiles) {
            using (BinaryWriter binWriter = new BinaryWriter(File.Open(binFilename, FileMode.Create))) {
                // Each pass reloads the shared settingsData before writing. Any whole section
                // missing from this file therefore keeps the values left by the previous file, or
                // the constructor values for the first file.
                for (int i = 0; i < xmlDataSourcesFiles.Length; i++) {
                    // A null entry passes this test. File.Exists returns false for null, so that
                    // entry ends generation through the message below, which then shows an empty
                    // file name.
                    if (xmlDataSourcesFiles[i] != string.Empty) {
                        if (File.Exists(xmlDataSourcesFiles[i])) {
                            // LoadDataFromXml reports its own problems in message boxes and
                            // returns normally. A file with a root other than SettingsBin still
                            // produces a block, built from the previous record.
                            LoadDataFromXml(xmlDataSourcesFiles[i]);
                            // Passing true drops the GPIO masks, the hardware flags and the second
                            // reserved field, so every block this method writes has the same
                            // display-only layout.
                            WriteSettingsBinBlock(true, binWriter);
                        } else {
                            MessageBox.Show("The File " + xmlDataSourcesFiles[i] + " does not exist! \nGenerating stopped!");
                            // Returning from inside the using block still disposes the writer,
                            // which flushes the blocks written so far.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializes settingsData in the fixed order below. BinaryWriter writes each number
        /// little-endian at the field's declared width. The order differs from the XML order: for
        /// example, yResolution comes before xResolution and acbi before acb. A reader of the block
        /// must rely on this sequence, not on the field names.
        /// </summary>
        void WriteSettingsBinBlock(bool bOnlyDisplaySettings, BinaryWriter binWriter) {            
            // Length is written as stored in the record; this method does not derive it from the
            // bytes that follow.
            binWriter.Write(settingsData.Length);
            binWriter.Write(settingsData.DisplayID);
            binWriter.Write(settingsData.ValidationIDlow);
            binWriter.Write(settingsData.ValidationIDhigh);
            binWriter.Write(settingsData.yResolution);
            binWriter.Write(settingsData.xResolution);
            // This single 16-bit value carries the seven LCD booleans, the backlight GPIO letter
            // and the backlight invert flag.
            binWriter.Write(GetUShortLCDflags());
            binWriter.Write(settingsData.PixelClock);
            // Vertical sync width is written before horizontal. The porches then follow in the
            // order horizontal back, horizontal front, vertical back, vertical front.
            binWriter.Write(settingsData.VerticalSyncWidth);
            binWriter.Write(settingsData.HorizontalSyncWidth);
            binWriter.Write(settingsData.HorizontalBackPorch);
            binWriter.Write(settingsData.HorizontalFrontPorch);
            binWriter.Write(settingsData.VerticalBackPorch);
            binWriter.Write(settingsData.VerticalFrontPorch);
            binWriter.Write(settingsData.acbi);
            binWriter.Write(settingsData.acb);
            binWriter.Write(settingsData.Datalines);
            // reserved
            uint reserved0 = 0;
            // A 32-bit zero closes the display section, so a display-only block ends with these
            // four bytes.
            binWriter.Write(reserved0);

            // The hardware part adds 12 bytes: two 32-bit GPIO masks (4 + 4), the 16-bit hardware
            // flags (2) and a 16-bit zero (2).
            if (bOnlyDisplaySettings == false) {
                // Direction is written before state. Both masks use the same letter-to-bit
                // mapping, so bit n refers to the same GPIO in each.
                binWriter.Write(GetUIntGpioDirection()); /// GPIO Direction (actually only 23 GPIO's are possible as GPIO pins)
                binWriter.Write(GetUIntGpioState());   /// GPIO State (actually only 23 GPIO's are possible as GPIO pins)
                // The hardware flags occupy bits 0 to 9 of this value; bits 10 to 15 stay zero.
                binWriter.Write(GetUShortHwConfigFlags()); /// (2 bytes) hardware Configuration
                ushort reserved1 = 0;
                binWriter.Write(reserved1); /// reserved bytes  
            }
        }

        /// <summary>
        /// Builds the 16-bit LCD flag word. Bits 0 to 6 hold the invert and mode booleans, bits 7
        /// to 10 the backlight GPIO index, and bit 11 the backlight invert flag. Each boolean adds
        /// a distinct power of two at most once, so adding gives the same result as OR. Example:
        /// IVS, IPC and IBL set with BacklightEnableGPIO "C" give 1 + 4 + 384 + 2048 = 2437
        /// (0x985).
        /// </summary>
        public ushort GetUShortLCDflags() {
            ushort lcdFlags = 0;

            if (settingsData.LcdConfigFlags.InvertVerticalSync == true) {
                lcdFlags += 1;
            }
            if (settingsData.LcdConfigFlags.InvertHorizontalSync == true) {
                lcdFlags += 2;
            }
            if (settingsData.LcdConfigFlags.InvertPixelClock == true) {
                lcdFlags += 4;
            }
            if (settingsData.LcdConfigFlags.InvertOutputEnable == true) {
                lcdFlags += 8;
            }
            if (settingsData.LcdConfigFlags.InvertData == true) {
                lcdFlags += 16;
            }
            if (settingsData.LcdConfigFlags.ActivePassiveMatrix == true) {
                lcdFlags += 32;
            }
            // Bit 6 is the last boolean before the GPIO index field, which starts at bit 7.
            if (settingsData.LcdConfigFlags.PWMPolatity == true) {
                lcdFlags += 64;
            }

            ushort valFromEnableGPIO;
            // A null string passes this test and reaches Char.Parse, which throws. An empty string
            // skips straight to index 0.
            if (settingsData.LcdConfigFlags.BacklightEnableGPIO != string.Empty) {
                // Char.Parse accepts only a one-character string and throws FormatException
                // otherwise, so a value such as "AB" stops packing here.
                valFromEnableGPIO = Convert.ToUInt16(Char.Parse(settingsData.LcdConfigFlags.BacklightEnableGPIO));
                // Subtracting 'A' makes the letter zero-based, so 'A' becomes 0 and 'O' becomes
                // 14. In the default unchecked context, a character below 'A' wraps to a large
                // ushort, and lowercase 'a' gives 32. Both cases therefore fall into the over-15
                // branch below.
                valFromEnableGPIO -= Convert.ToUInt16('A');
                // Adding one reserves 0 to mean no GPIO, so "A" becomes 1 and "O" becomes 15.
                valFromEnableGPIO++;
                // The field holds only indices 1 to 15, so letters "A" to "O" fit. A later letter
                // would wrap onto another GPIO, so it gives 0, the same value as an empty string.
                if (valFromEnableGPIO > 15) {
                    // The message does not stop packing; the remaining flags are still returned,
                    // with the GPIO index set to 0.
                    MessageBox.Show("Backlight Enable GPIO " + settingsData.LcdConfigFlags.BacklightEnableGPIO + " does not fit into the LCD-Config-Flags! \nOnly GPIO A to O can be set, no GPIO was set!");
                    valFromEnableGPIO = 0;
                }
                // Multiplying by 128 shifts the index to bit 7. "O" gives 15 × 128 = 1920 (0x780),
                // the largest value the field holds.
                valFromEnableGPIO *= 128;
                // Because of the mask, no letter can carry into bit 11.
                valFromEnableGPIO &= 0x00000780;
            } else {
                valFromEnableGPIO = 0;
            }
            // OR merges the index into bits 7 to 10, which none of the booleans above ever set.
            lcdFlags |= valFromEnableGPIO;

            // Before this step the value is at most 127 + 1920 = 2047, so adding 2048 stays below
            // 4096.
            if (settingsData.LcdConfigFlags.InvertBacklightEnable == true) {
                lcdFlags += 2048;
            }
            // Only bits 0 to 11 can be set in the result; bits 12 to 15 are always zero.
            return lcdFlags;
        }

        /// <summary>
        /// Packs the 23 direction flags into a mask with A at bit 0 through W at bit 22; bits 23 to
        /// 31 stay zero. Example: A, C and W set give 0x1 + 0x4 + 0x400000 = 0x400005.
        /// </summary>
        public uint GetUIntGpioDirection() {
            uint gpioDir = 0;
            if (settingsData.gpioDirection.gpioA == true) {
                gpioDir += 0x1;
            }
            if (settingsData.gpioDirection.gpioB == true) {
                gpioDir += 0x2;
            }
            if (settingsData.gpioDirection.gpioC == true) {
                gpioDir += 0x4;
            }
            if (settingsData.gpioDirection.gpioD == true) {
                gpioDir += 0x8;
            }
            if (settingsData.gpioDirection.gpioE == true) {
                gpioDir += 0x10;
            }
            if (settingsData.gpioDirection.gpioF == true) {
                gpioDir += 0x20;
            }
            if (settingsData.gpioDirection.gpioG == true) {
                gpioDir += 0x40;
            }
            if (settingsData.gpioDirection.gpioH == true) {
                gpioDir += 0x80;
            }
            if (settingsData.gpioDirection.gpioI == true) {
                gpioDir += 0x100;
            }
            if (settingsData.gpioDirection.gpioJ == true) {
                gpioDir += 0x200;
            }
            if (settingsData.gpioDirection.gpioK == true) {
                gpioDir += 0x400;
            }
            if (settingsData.gpioDirection.gpioL == true) {
                gpioDir += 0x800;
            }
            if (settingsData.gpioDirection.gpioM == true) {
                gpioDir += 0x1000;
            }
            if (settingsData.gpioDirection.gpioN == true) {
                gpioDir += 0x2000;
            }
            if (settingsData.gpioDirection.gpioO == true) {
                gpioDir += 0x4000;
            }
            if (settingsData.gpioDirection.gpioP == true) {
                gpioDir += 0x8000;
            }
            if (settingsData.gpioDirection.gpioQ == true) {
                // Q lands on bit 16 and the later letters above it, so the mask needs the 32-bit
                // return type rather than 16 bits.
                gpioDir += 0x10000;
            }
            if (settingsData.gpioDirection.gpioR == true) {
                gpioDir += 0x20000;
            }
            if (settingsData.gpioDirection.gpioS == true) {
                gpioDir += 0x40000;
            }
            if (settingsData.gpioDirection.gpioT == true) {
                gpioDir += 0x80000;
            }
            if (settingsData.gpioDirection.gpioU == true) {
                gpioDir += 0x100000;
            }
            if (settingsData.gpioDirection.gpioV == true) {
                gpioDir += 0x200000;
            }
            if (settingsData.gpioDirection.gpioW == true) {
                gpioDir += 0x400000;
            }

            // With all 23 flags set, the mask is 0x7FFFFF.
            return gpioDir;
        }

        /// <summary>
        /// Uses the same letter-to-bit mapping as GetUIntGpioDirection, so direction and state line
        /// up bit for bit. Example: only B and J set give 0x2 + 0x200 = 0x202.
        /// </summary>
        public uint GetUIntGpioState() {
            uint gpioState = 0;
            if (settingsData.gpioState.gpioA == true) {
                gpioState += 0x1;
            }
            if (settingsData.gpioState.gpioB == true) {
                gpioState += 0x2;
            }
            if (settingsData.gpioState.gpioC == true) {
                gpioState += 0x4;
            }
            if (settingsData.gpioState.gpioD == true) {
                gpioState += 0x8;
            }
            if (settingsData.gpioState.gpioE == true) {
                gpioState += 0x10;
            }
            if (settingsData.gpioState.gpioF == true) {
                gpioState += 0x20;
            }
            if (settingsData.gpioState.gpioG == true) {
                gpioState += 0x40;
            }
            if (settingsData.gpioState.gpioH == true) {
                gpioState += 0x80;
            }
            if (settingsData.gpioState.gpioI == true) {
                gpioState += 0x100;
            }
            if (settingsData.gpioState.gpioJ == true) {
                gpioState += 0x200;
            }
            if (settingsData.gpioState.gpioK == true) {
                gpioState += 0x400;
            }
            if (settingsData.gpioState.gpioL == true) {
                gpioState += 0x800;
            }
            if (settingsData.gpioState.gpioM == true) {
                gpioState += 0x1000;
            }
            if (settingsData.gpioState.gpioN == true) {
                gpioState += 0x2000;
            }
            if (settingsData.gpioState.gpioO == true) {
                gpioState += 0x4000;
            }
            if (settingsData.gpioState.gpioP == true) {
                gpioState += 0x8000;
            }
            if (settingsData.gpioState.gpioQ == true) {
                gpioState += 0x10000;
            }
            if (settingsData.gpioState.gpioR == true) {
                gpioState += 0x20000;
            }
            if (settingsData.gpioState.gpioS == true) {
                gpioState += 0x40000;
            }
            if (settingsData.gpioState.gpioT == true) {
                gpioState += 0x80000;
            }
            if (settingsData.gpioState.gpioU == true) {
                gpioState += 0x100000;
            }
            if (settingsData.gpioState.gpioV == true) {
                gpioState += 0x200000;
            }
            if (settingsData.gpioState.gpioW == true) {
                gpioState += 0x400000;
            }
            return gpioState;
        }

        /// <summary>
        /// Packs the ten hardware flags into bits 0 to 9, each flag adding its own power of two
        /// once. Example: SilentMode, LcdMode and LockConsole set give 0x1 + 0x80 + 0x100 = 0x181.
        /// </summary>
        public ushort GetUShortHwConfigFlags() {
            ushort hardwareConfigFlags = 0;
            if (settingsData.hardwareConfigFlags.SilentMode == true) {
                hardwareConfigFlags += 0x1;
            }
            if (settingsData.hardwareConfigFlags.UpdateViaMicroSD == true) {
                hardwareConfigFlags += 0x2;
            }
            if (settingsData.hardwareConfigFlags.UpdateViaSDMMC == true) {
                hardwareConfigFlags += 0x4;
            }
            if (settingsData.hardwareConfigFlags.UpdateViaUSBHost1 == true) {
                hardwareConfigFlags += 0x8;
            }
            if (settingsData.hardwareConfigFlags.UpdateViaUSBOTG == true) {
                hardwareConfigFlags += 0x10;
            }
            if (settingsData.hardwareConfigFlags.UpdateViaUSBHost2 == true) {
                hardwareConfigFlags += 0x20;
            }
            if (settingsData.hardwareConfigFlags.UpdateViaEthernet == true) {
                hardwareConfigFlags += 0x40;
            }
            if (settingsData.hardwareConfigFlags.LcdMode == true) {
                hardwareConfigFlags += 0x80;
            }
            if (settingsData.hardwareConfigFlags.LockConsole == true) {
                hardwareConfigFlags += 0x100;
            }
            // UseDisplayAdapterSettings sets bit 9, the highest bit used, so the largest possible
            // result is 0x3FF.
            if (settingsData.hardwareConfigFlags.UseDisplayAdapterSettings == true) {
                hardwareConfigFlags += 0x200;
            }
            return hardwareConfigFlags;
        }

        /// <summary>
        /// Reads one child element of parentElement into a ushort field by ref. A missing child
        /// shows a notice and stores 0, so that field never keeps an earlier value. A present child
        /// is parsed with ushort.Parse, which throws FormatException on text such as "abc" and
        /// OverflowException on values above 65535 such as "70000".
        /// </summary>
        public void readXMLNode(XmlElement parentElement, string subnodeName, ref ushort ushortValueToSet) {
            /// This is a workaround to prevent errors with xml files saved/created with older 
            /// versions of the TELVARA Settings.bin Generator.
            /// In such version the xml structure does not have  meanwhile supported elements.
            XmlNode nodeToBeLoaded = parentElement.SelectSingleNode(subnodeName);
            // The name is an XPath step relative to parentElement, so only a direct child matches.
            // If there are duplicate children, only the first in document order is read.
            if (nodeToBeLoaded == null) {
                MessageBox.Show("This xml file does not contain a node called \"" + subnodeName + "\" \n \n" +
                                "A standard value was set to ensure the behavior of the system!\n\n" +
                                "Hint: \n" +
                                "To update a xml-file save the file after opening it with \n" +
                                "a current version of the TELVARA Settings.bin Generator!\n\n" +
                                "This message occurs to inform you about a new \n" +
                                "feature of the TELVARA Settings.bin block.\n\n" +
                                "Please check if there is a new bootloader available at " + stringWikiUrl, "please notice ...");
                // Zero is the fallback for every missing numeric leaf, replacing whatever the
                // constructor or a previous load stored there.
                ushortValueToSet = 0;
            } else {
                // ushort.Parse accepts whitespace around the digits, but an empty element gives
                // empty InnerText and throws FormatException.
                ushortValueToSet = ushort.Parse(nodeToBeLoaded.InnerText);
            }
        }

        /// <summary>
        /// Uses the same lookup and notice as the ushort overload but parses with byte.Parse. A
        /// value above 255, such as "300", throws OverflowException, and a missing child stores 0.
        /// </summary>
        public void readXMLNode(XmlElement parentElement, string subnodeName, ref byte byteValueToSet) {
            /// This is a workaround to prevent errors with xml files saved/created with older 
            /// versions of the TELVARA Settings.bin Generator.
            /// In such version the xml structure does not have  meanwhile supported elements.
            XmlNode nodeToBeLoaded = parentElement.SelectSingleNode(subnodeName);
            if(nodeToBeLoaded == null) {
                MessageBox.Show("This xml file does not contain a node called \"" + subnodeName + "\" \n \n" +
                                "A standard value was set to ensure the behavior of the system!\n\n" +
                                "Hint: \n" +
                                "To update a xml-file save the file after opening it with \n" +
                                "a current version of the TELVARA Settings.bin Generator!\n\n" +
                                "This message occurs to inform you about a new \n" +
                                "feature of the TELVARA Settings.bin block.\n\n" +
                                "Please check if there is a new bootloader available at " + stringWikiUrl, "please notice ...");
                byteValueToSet = 0;
            } else {            
                byteValueToSet = byte.Parse(nodeToBeLoaded.InnerText);
            }
        }

        /// <summary>
        /// String variant: the text is taken as is, with no parsing, and a missing child stores an
        /// empty string. This overload fills BacklightEnableGPIO and the comment text.
        /// </summary>
        public void readXMLNode(XmlElement parentElement, string subnodeName, ref string stringValueToSet) {
            /// This is a workaround to prevent errors with xml files saved/created with older 
            /// versions of the TELVARA Settings.bin Generator.
            /// In such version the xml structure does not have  meanwhile supported elements.
            XmlNode nodeToBeLoaded = parentElement.SelectSingleNode(subnodeName);
            if (nodeToBeLoaded == null) {
                MessageBox.Show("This xml file does not contain a node called \"" + subnodeName + "\" \n \n" +
                                "A standard value was set to ensure the behavior of the system!\n\n" +
                                "Hint: \n" +
                                "To update a xml-file save the file after opening it with \n" +
                                "a current version of the TELVARA Settings.bin Generator!\n\n" +
                                "This message occurs to inform you about a new \n" +
                                "feature of the TELVARA Settings.bin block.\n\n" +
                                "Please check if there is a new bootloader available at " + stringWikiUrl, "please notice ...");
                stringValueToSet = String.Empty;
            } else {            
                // An empty element yields an empty string here. For BacklightEnableGPIO,
                // GetUShortLCDflags treats that as no backlight GPIO.
                stringValueToSet = nodeToBeLoaded.InnerText;
            }
        }

        /// <summary>
        /// Boolean variant, used for every flag. bool.Parse accepts "True" or "False" in any letter
        /// case with surrounding whitespace, which matches the text bool.ToString writes in
        /// SaveDataToXml. It throws FormatException on anything else, including "1" or "yes".
        /// </summary>
        public void readXMLNode(XmlElement parentElement, string subnodeName, ref bool boolValueToSet) {
            /// This is a workaround to prevent errors with xml files saved/created with older 
            /// versions of the TELVARA Settings.bin Generator.
            /// In such version the xml structure does not have  meanwhile supported elements.
            XmlNode nodeToBeLoaded = parentElement.SelectSingleNode(subnodeName);
            if (nodeToBeLoaded == null) {
                MessageBox.Show("This xml file does not contain a node called \"" + subnodeName + "\" \n \n" +
                                "A standard value was set to ensure the behavior of the system!\n\n" +
                                "Hint: \n" +
                                "To update a xml-file save the file after opening it with \n" +
                                "a current version of the TELVARA Settings.bin Generator!\n\n" +
                                "This message occurs to inform you about a new \n" +
                                "feature of the TELVARA Settings.bin block.\n\n" +
                                "Please check if there is a new bootloader available at " + stringWikiUrl, "please notice ...");
                // A missing flag reads as false, the same value as the constructor default.
                boolValueToSet = false;
            } else {                
                boolValueToSet = bool.Parse(nodeToBeLoaded.InnerText);
            }
        }

        /// <summary>
        /// Fills settingsData from an XML file whose root is SettingsBin, reading DisplaySettings,
        /// then HardwareSettings, then the root-level Comment. A missing section shows a message
        /// and leaves its fields untouched, while a missing leaf inside a present section is reset
        /// by readXMLNode. When sections are absent, the record therefore mixes new values with
        /// earlier ones. Malformed XML and parse errors throw out of this method.
        /// </summary>
        public void LoadDataFromXml(string xmlPath) {
            // A missing file returns after a message without touching settingsData. The method
            // returns void, so callers get no signal that distinguishes this from success.
            if (File.Exists(xmlPath) == false) {
                MessageBox.Show("File does not exist!");
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            xmlDoc.XmlResolver = null;
            // Load throws XmlException on malformed XML, and nothing in this method catches it.
            xmlDoc.Load(xmlPath);
            // A bare name on the document node matches only the root element, so a file with any
            // other root is rejected here before any field changes.
            XmlNode node = xmlDoc.SelectSingleNode("SettingsBin");
            if (node == null) {
                MessageBox.Show("Unknown XML Format");
                return;
            }

            /// Load display related data
            node = xmlDoc["SettingsBin"].SelectSingleNode("DisplaySettings");
            // Indexers such as xmlDoc["SettingsBin"]["DisplaySettings"] return the first child
            // element of that name, which is the same element the SelectSingleNode check just
            // found.
            if (node != null) {
                // The compiler picks the readXMLNode overload from each field's type, so these
                // numeric fields are parsed as ushort or byte accordingly.
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "DisplayID", ref settingsData.DisplayID);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "X_Res", ref settingsData.xResolution);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "Y_Res", ref settingsData.yResolution);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "PixelClock", ref settingsData.PixelClock);
                // The flag subsection is checked on its own, so a file without it still loads the
                // timing values below.
                node = xmlDoc["SettingsBin"]["DisplaySettings"].SelectSingleNode("LcdConfigFlags");
                if (node != null) {
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "IVS", ref settingsData.LcdConfigFlags.InvertVerticalSync);
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "IHS", ref settingsData.LcdConfigFlags.InvertHorizontalSync);
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "IPC", ref settingsData.LcdConfigFlags.InvertPixelClock);
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "IOE", ref settingsData.LcdConfigFlags.InvertOutputEnable);
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "IDATA", ref settingsData.LcdConfigFlags.InvertData);
                    // ActPas and its neighbours fill the booleans that GetUShortLCDflags packs
                    // into bits 0 to 6.
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "ActPas", ref settingsData.LcdConfigFlags.ActivePassiveMatrix);
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "PwmPol", ref settingsData.LcdConfigFlags.PWMPolatity);
                    // The letter is stored as plain text here. Its A-to-O range check happens only
                    // later, when GetUShortLCDflags packs it.
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "BacklightEnableGPIO", ref settingsData.LcdConfigFlags.BacklightEnableGPIO);
                    readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"]["LcdConfigFlags"], "IBL", ref settingsData.LcdConfigFlags.InvertBacklightEnable);
                } else {
                    // Without LcdConfigFlags, the LCD flag fields keep their previous values
                    // instead of falling back to false.
                    MessageBox.Show("LCD-Config-Flags are missing in your xml-file!");
                }
                // The sync and porch widths are looked up by name, so element order inside
                // DisplaySettings does not matter.
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "HorSyncWidth", ref settingsData.HorizontalSyncWidth);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "VerSyncWidth", ref settingsData.VerticalSyncWidth);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "HorFrontPorch", ref settingsData.HorizontalFrontPorch);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "HorBackPorch", ref settingsData.HorizontalBackPorch);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "VerFrontPorch", ref settingsData.VerticalFrontPorch);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "VerBackPorch", ref settingsData.VerticalBackPorch);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "Datalines", ref settingsData.Datalines);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "ACB", ref settingsData.acb);
                readXMLNode(xmlDoc["SettingsBin"]["DisplaySettings"], "ACBI", ref settingsData.acbi);
            } else {
                // A missing DisplaySettings leaves every display field as it was, and loading
                // continues with the hardware part.
                MessageBox.Show("Display Settings are missing in your xml-file!");
            }


            /// Load hardware related stuff
            node = xmlDoc["SettingsBin"].SelectSingleNode("HardwareSettings");
            if (node != null) {
                node = xmlDoc["SettingsBin"]["HardwareSettings"].SelectSingleNode("GPIO_Direction");
                if (node != null) {
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_A", ref settingsData.gpioDirection.gpioA);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_B", ref settingsData.gpioDirection.gpioB);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_C", ref settingsData.gpioDirection.gpioC);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_D", ref settingsData.gpioDirection.gpioD);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_E", ref settingsData.gpioDirection.gpioE);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_F", ref settingsData.gpioDirection.gpioF);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_G", ref settingsData.gpioDirection.gpioG);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_H", ref settingsData.gpioDirection.gpioH);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_Direction"], "DIR_GPIO_I", ref settingsData.gpioDirection.gpioI);
                } else {
                    MessageBox.Show("GPIO Direction Flags are missing in your xml-file!");
                }

                /// This is a workaround to prevent errors with xml files saved/created with older 
                /// versions of the TELVARA Settings.bin Generator.
                /// In such version the xml structure does not have  meanwhile supported elements.
                node = xmlDoc["SettingsBin"]["HardwareSettings"].SelectSingleNode("Additional_GPIO_Direction_CAM");
                // When the CAM section is present, it is read leaf by leaf. A single missing leaf
                // therefore reads as false, not as the true that is used below when the whole
                // section is missing.
                if (node != null) {
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_J", ref settingsData.gpioDirection.gpioJ);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_K", ref settingsData.gpioDirection.gpioK);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_L", ref settingsData.gpioDirection.gpioL);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_M", ref settingsData.gpioDirection.gpioM);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_N", ref settingsData.gpioDirection.gpioN);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_O", ref settingsData.gpioDirection.gpioO);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_P", ref settingsData.gpioDirection.gpioP);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_Q", ref settingsData.gpioDirection.gpioQ);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_R", ref settingsData.gpioDirection.gpioR);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_S", ref settingsData.gpioDirection.gpioS);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_T", ref settingsData.gpioDirection.gpioT);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_U", ref settingsData.gpioDirection.gpioU);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_V", ref settingsData.gpioDirection.gpioV);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_Direction_CAM"], "DIR_GPIO_W", ref settingsData.gpioDirection.gpioW);
                } else {
                    settingsData.gpioDirection.gpioJ = true;
                    settingsData.gpioDirection.gpioK = true;
                    settingsData.gpioDirection.gpioL = true;
                    settingsData.gpioDirection.gpioM = true;
                    settingsData.gpioDirection.gpioN = true;
                    settingsData.gpioDirection.gpioO = true;
                    settingsData.gpioDirection.gpioP = true;
                    settingsData.gpioDirection.gpioQ = true;
                    settingsData.gpioDirection.gpioR = true;
                    settingsData.gpioDirection.gpioS = true;
                    settingsData.gpioDirection.gpioT = true;
                    settingsData.gpioDirection.gpioU = true;
                    settingsData.gpioDirection.gpioV = true;
                    settingsData.gpioDirection.gpioW = true;
                    // The notice is shown after the assignments, so the defaults are already in
                    // place when the dialog appears.
                    MessageBox.Show("GPIO Direction Flags for additional GPIOs (CAM - Interface) \n" +
                                    "are missing in your xml-file!\n\n" +
                                    "A standard value was set to ensure the behavior of the system!\n\n" +
                                    "Hint: \n" +
                                    "To update a xml-file save the file after opening it with \n" +
                                    "a current version of the TELVARA Settings.bin Generator!\n\n" +
                                    "This message occurs to inform you about a new \n" +
                                    "feature of the TELVARA Settings.bin block.\n\n" +
                                    "Please check if there is a new bootloader available at " + stringWikiUrl, "please notice ...");
                }

                node = xmlDoc["SettingsBin"]["HardwareSettings"].SelectSingleNode("GPIO_State");
                if (node != null) {
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_A", ref settingsData.gpioState.gpioA);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_B", ref settingsData.gpioState.gpioB);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_C", ref settingsData.gpioState.gpioC);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_D", ref settingsData.gpioState.gpioD);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_E", ref settingsData.gpioState.gpioE);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_F", ref settingsData.gpioState.gpioF);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_G", ref settingsData.gpioState.gpioG);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_H", ref settingsData.gpioState.gpioH);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["GPIO_State"], "STATE_GPIO_I", ref settingsData.gpioState.gpioI);
                } else {
                    MessageBox.Show("GPIO State Flags are missing in your xml-file!");
                }

                /// This is a workaround to prevent errors with xml files saved/created with older 
                /// versions of the TELVARA Settings.bin Generator.
                /// In such version the xml structure does not have  meanwhile supported elements.
                node = xmlDoc["SettingsBin"]["HardwareSettings"].SelectSingleNode("Additional_GPIO_State_CAM");
                if (node != null) {
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_J", ref settingsData.gpioState.gpioJ);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_K", ref settingsData.gpioState.gpioK);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_L", ref settingsData.gpioState.gpioL);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_M", ref settingsData.gpioState.gpioM);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_N", ref settingsData.gpioState.gpioN);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_O", ref settingsData.gpioState.gpioO);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_P", ref settingsData.gpioState.gpioP);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_Q", ref settingsData.gpioState.gpioQ);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_R", ref settingsData.gpioState.gpioR);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_S", ref settingsData.gpioState.gpioS);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_T", ref settingsData.gpioState.gpioT);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_U", ref settingsData.gpioState.gpioU);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_V", ref settingsData.gpioState.gpioV);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["Additional_GPIO_State_CAM"], "STATE_GPIO_W", ref settingsData.gpioState.gpioW);
                } else {
                    // A missing CAM state section clears J to W, so bits 9 to 22 of the state mask
                    // become 0 even if an earlier file set them.
                    settingsData.gpioState.gpioJ = false;
                    settingsData.gpioState.gpioK = false;
                    settingsData.gpioState.gpioL = false;
                    settingsData.gpioState.gpioM = false;
                    settingsData.gpioState.gpioN = false;
                    settingsData.gpioState.gpioO = false;
                    settingsData.gpioState.gpioP = false;
                    settingsData.gpioState.gpioQ = false;
                    settingsData.gpioState.gpioR = false;
                    settingsData.gpioState.gpioS = false;
                    settingsData.gpioState.gpioT = false;
                    settingsData.gpioState.gpioU = false;
                    settingsData.gpioState.gpioV = false;
                    settingsData.gpioState.gpioW = false;
                    MessageBox.Show("GPIO State Flags for additional GPIOs (CAM - Interface) \n" +
                                    "are missing in your xml-file!\n\n" +
                                    "A standard value was set to ensure the behavior of the system!\n\n" +
                                    "Hint: \n" +
                                    "To update a xml-file save the file after opening it with \n" +
                                    "a current version of the TELVARA Settings.bin Generator!\n\n" +
                                    "This message occurs to inform you about a new \n" +
                                    "feature of the TELVARA Settings.bin block.\n\n" +
                                    "Please check if there is a new bootloader available at " + stringWikiUrl, "please notice ...");
                }

                // HardwareConfigFlags is read only inside HardwareSettings. If HardwareSettings is
                // missing, the GPIO and flag parts are skipped together.
                node = xmlDoc["SettingsBin"]["HardwareSettings"].SelectSingleNode("HardwareConfigFlags");
                if (node != null) {
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "SilentMode", ref settingsData.hardwareConfigFlags.SilentMode);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "UpdateMicroSD", ref settingsData.hardwareConfigFlags.UpdateViaMicroSD);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "UpdateSDMMC", ref settingsData.hardwareConfigFlags.UpdateViaSDMMC);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "UpdateUSBHost1", ref settingsData.hardwareConfigFlags.UpdateViaUSBHost1);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "UpdateUSBOTG", ref settingsData.hardwareConfigFlags.UpdateViaUSBOTG);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "UpdateUSBHost2", ref settingsData.hardwareConfigFlags.UpdateViaUSBHost2);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "UpdateEthernet", ref settingsData.hardwareConfigFlags.UpdateViaEthernet);
                    // The XML name LcdConsoleMode feeds the LcdMode field, which is bit 0x80 of
                    // the hardware flags.
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "LcdConsoleMode", ref settingsData.hardwareConfigFlags.LcdMode);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "LockConsole", ref settingsData.hardwareConfigFlags.LockConsole);
                    readXMLNode(xmlDoc["SettingsBin"]["HardwareSettings"]["HardwareConfigFlags"], "UseDisplayAdapterSettings", ref settingsData.hardwareConfigFlags.UseDisplayAdapterSettings);
                } else {
                    // Without this section, the hardware flags keep their previous values.
                    MessageBox.Show("Hardware Config-Flags are missing in your xml-file!");
                }
            } else {
                // All GPIO directions, states and hardware flags keep their previous values when
                // HardwareSettings is absent.
                MessageBox.Show("Hardware Settings are missing in your xml-file!");
            }
            // Comment is read from the root regardless of what happened to the sections above. A
            // file without it gets an empty comment and a notice.
            readXMLNode(xmlDoc["SettingsBin"], "Comment", ref settingsData.commentText);
        }

        /// <summary>
        /// Writes settingsData as indented UTF-8 XML in the layout LoadDataFromXml reads, creating
        /// or overwriting the file. Every leaf the loader looks for is written, including both CAM
        /// sections, so a saved file loads back without missing-element notices. Values are written
        /// with ToString, so booleans appear as "True" or "False".
        /// </summary>
        public void SaveDataToXml(string xmlPath) {
            // Encoding.UTF8 writes a byte order mark at the start of the file.
            using (XmlTextWriter xWriter = new XmlTextWriter(xmlPath, System.Text.Encoding.UTF8)) {
                xWriter.Formatting = Formatting.Indented;
                // Passing false writes standalone="no" in the XML declaration.
                xWriter.WriteStartDocument(false);
                xWriter.WriteComment("Generated with \"TELVARA Settings.bin Generator\"");
                // The root name must stay SettingsBin, because LoadDataFromXml checks for that
                // name before reading anything.
                xWriter.WriteStartElement("SettingsBin");

                /// Write display related stuff
                xWriter.WriteStartElement("DisplaySettings");
                // Element names here must match the readXMLNode names exactly. A renamed element
                // would load back as 0, false or empty, with a notice.
                xWriter.WriteElementString("DisplayID", settingsData.DisplayID.ToString());
                xWriter.WriteElementString("X_Res", settingsData.xResolution.ToString());
                xWriter.WriteElementString("Y_Res", settingsData.yResolution.ToString());
                xWriter.WriteElementString("PixelClock", settingsData.PixelClock.ToString());
                xWriter.WriteStartElement("LcdConfigFlags");
                xWriter.WriteElementString("IVS", settingsData.LcdConfigFlags.InvertVerticalSync.ToString());
                xWriter.WriteElementString("IHS", settingsData.LcdConfigFlags.InvertHorizontalSync.ToString());
                xWriter.WriteElementString("IPC", settingsData.LcdConfigFlags.InvertPixelClock.ToString());
                xWriter.WriteElementString("IOE", settingsData.LcdConfigFlags.InvertOutputEnable.ToString());
                xWriter.WriteElementString("IDATA", settingsData.LcdConfigFlags.InvertData.ToString());
                xWriter.WriteElementString("ActPas", settingsData.LcdConfigFlags.ActivePassiveMatrix.ToString());
                xWriter.WriteElementString("PwmPol", settingsData.LcdConfigFlags.PWMPolatity.ToString());
                // The backlight letter is written as raw text without a range check, so a value
                // GetUShortLCDflags would reject still round-trips through XML.
                xWriter.WriteElementString("BacklightEnableGPIO", settingsData.LcdConfigFlags.BacklightEnableGPIO);
                xWriter.WriteElementString("IBL", settingsData.LcdConfigFlags.InvertBacklightEnable.ToString());
                xWriter.WriteEndElement();  // close LcdConfigFlags
                xWriter.WriteElementString("HorSyncWidth", settingsData.HorizontalSyncWidth.ToString());
                xWriter.WriteElementString("VerSyncWidth", settingsData.VerticalSyncWidth.ToString());
                xWriter.WriteElementString("HorFrontPorch", settingsData.HorizontalFrontPorch.ToString());
                xWriter.WriteElementString("HorBackPorch", settingsData.HorizontalBackPorch.ToString());
                xWriter.WriteElementString("VerFrontPorch", settingsData.VerticalFrontPorch.ToString());
                xWriter.WriteElementString("VerBackPorch", settingsData.VerticalBackPorch.ToString());
                xWriter.WriteElementString("Datalines", settingsData.Datalines.ToString());
                xWriter.WriteElementString("ACB", settingsData.acb.ToString());
                xWriter.WriteElementString("ACBI", settingsData.acbi.ToString());
                xWriter.WriteEndElement();  // close DisplaySettings

                /// Write hardware related stuff
                xWriter.WriteStartElement("HardwareSettings");
                xWriter.WriteStartElement("GPIO_Direction");
                xWriter.WriteElementString("DIR_GPIO_A", settingsData.gpioDirection.gpioA.ToString());
                xWriter.WriteElementString("DIR_GPIO_B", settingsData.gpioDirection.gpioB.ToString());
                xWriter.WriteElementString("DIR_GPIO_C", settingsData.gpioDirection.gpioC.ToString());
                xWriter.WriteElementString("DIR_GPIO_D", settingsData.gpioDirection.gpioD.ToString());
                xWriter.WriteElementString("DIR_GPIO_E", settingsData.gpioDirection.gpioE.ToString());
                xWriter.WriteElementString("DIR_GPIO_F", settingsData.gpioDirection.gpioF.ToString());
                xWriter.WriteElementString("DIR_GPIO_G", settingsData.gpioDirection.gpioG.ToString());
                xWriter.WriteElementString("DIR_GPIO_H", settingsData.gpioDirection.gpioH.ToString());
                xWriter.WriteElementString("DIR_GPIO_I", settingsData.gpioDirection.gpioI.ToString());
                xWriter.WriteEndElement();  // close GPIO_Direction
                // The CAM direction section is always written, so reloading this file never falls
                // back to the all-true J to W defaults.
                xWriter.WriteStartElement("Additional_GPIO_Direction_CAM");
                xWriter.WriteElementString("DIR_GPIO_J", settingsData.gpioDirection.gpioJ.ToString());
                xWriter.WriteElementString("DIR_GPIO_K", settingsData.gpioDirection.gpioK.ToString());
                xWriter.WriteElementString("DIR_GPIO_L", settingsData.gpioDirection.gpioL.ToString());
                xWriter.WriteElementString("DIR_GPIO_M", settingsData.gpioDirection.gpioM.ToString());
                xWriter.WriteElementString("DIR_GPIO_N", settingsData.gpioDirection.gpioN.ToString());
                xWriter.WriteElementString("DIR_GPIO_O", settingsData.gpioDirection.gpioO.ToString());
                xWriter.WriteElementString("DIR_GPIO_P", settingsData.gpioDirection.gpioP.ToString());
                xWriter.WriteElementString("DIR_GPIO_Q", settingsData.gpioDirection.gpioQ.ToString());
                xWriter.WriteElementString("DIR_GPIO_R", settingsData.gpioDirection.gpioR.ToString());
                xWriter.WriteElementString("DIR_GPIO_S", settingsData.gpioDirection.gpioS.ToString());
                xWriter.WriteElementString("DIR_GPIO_T", settingsData.gpioDirection.gpioT.ToString());
                xWriter.WriteElementString("DIR_GPIO_U", settingsData.gpioDirection.gpioU.ToString());
                xWriter.WriteElementString("DIR_GPIO_V", settingsData.gpioDirection.gpioV.ToString());
                xWriter.WriteElementString("DIR_GPIO_W", settingsData.gpioDirection.gpioW.ToString());
                xWriter.WriteEndElement();  // close Additional_GPIO_Direction_CAM

                xWriter.WriteStartElement("GPIO_State");
                xWriter.WriteElementString("STATE_GPIO_A", settingsData.gpioState.gpioA.ToString());
                xWriter.WriteElementString("STATE_GPIO_B", settingsData.gpioState.gpioB.ToString());
                xWriter.WriteElementString("STATE_GPIO_C", settingsData.gpioState.gpioC.ToString());
                xWriter.WriteElementString("STATE_GPIO_D", settingsData.gpioState.gpioD.ToString());
                xWriter.WriteElementString("STATE_GPIO_E", settingsData.gpioState.gpioE.ToString());
                xWriter.WriteElementString("STATE_GPIO_F", settingsData.gpioState.gpioF.ToString());
                xWriter.WriteElementString("STATE_GPIO_G", settingsData.gpioState.gpioG.ToString());
                xWriter.WriteElementString("STATE_GPIO_H", settingsData.gpioState.gpioH.ToString());
                xWriter.WriteElementString("STATE_GPIO_I", settingsData.gpioState.gpioI.ToString());
                xWriter.WriteEndElement();  // close GPIO_State
                // Writing this section means reloading never triggers the cleared J to W state
                // fallback.
                xWriter.WriteStartElement("Additional_GPIO_State_CAM");
                xWriter.WriteElementString("STATE_GPIO_J", settingsData.gpioState.gpioJ.ToString());
                xWriter.WriteElementString("STATE_GPIO_K", settingsData.gpioState.gpioK.ToString());
                xWriter.WriteElementString("STATE_GPIO_L", settingsData.gpioState.gpioL.ToString());
                xWriter.WriteElementString("STATE_GPIO_M", settingsData.gpioState.gpioM.ToString());
                xWriter.WriteElementString("STATE_GPIO_N", settingsData.gpioState.gpioN.ToString());
                xWriter.WriteElementString("STATE_GPIO_O", settingsData.gpioState.gpioO.ToString());
                xWriter.WriteElementString("STATE_GPIO_P", settingsData.gpioState.gpioP.ToString());
                xWriter.WriteElementString("STATE_GPIO_Q", settingsData.gpioState.gpioQ.ToString());
                xWriter.WriteElementString("STATE_GPIO_R", settingsData.gpioState.gpioR.ToString());
                xWriter.WriteElementString("STATE_GPIO_S", settingsData.gpioState.gpioS.ToString());
                xWriter.WriteElementString("STATE_GPIO_T", settingsData.gpioState.gpioT.ToString());
                xWriter.WriteElementString("STATE_GPIO_U", settingsData.gpioState.gpioU.ToString());
                xWriter.WriteElementString("STATE_GPIO_V", settingsData.gpioState.gpioV.ToString());
                xWriter.WriteElementString("STATE_GPIO_W", settingsData.gpioState.gpioW.ToString());
                xWriter.WriteEndElement();  // close  Additional_GPIO_State_CAM

                xWriter.WriteStartElement("HardwareConfigFlags");
                xWriter.WriteElementString("SilentMode", settingsData.hardwareConfigFlags.SilentMode.ToString());
                xWriter.WriteElementString("UpdateMicroSD", settingsData.hardwareConfigFlags.UpdateViaMicroSD.ToString());
                xWriter.WriteElementString("UpdateSDMMC", settingsData.hardwareConfigFlags.UpdateViaSDMMC.ToString());
                xWriter.WriteElementString("UpdateUSBHost1", settingsData.hardwareConfigFlags.UpdateViaUSBHost1.ToString());
                xWriter.WriteElementString("UpdateUSBOTG", settingsData.hardwareConfigFlags.UpdateViaUSBOTG.ToString());
                xWriter.WriteElementString("UpdateUSBHost2", settingsData.hardwareConfigFlags.UpdateViaUSBHost2.ToString());
                xWriter.WriteElementString("UpdateEthernet", settingsData.hardwareConfigFlags.UpdateViaEthernet.ToString());
                xWriter.WriteElementString("LcdConsoleMode", settingsData.hardwareConfigFlags.LcdMode.ToString());
                xWriter.WriteElementString("LockConsole", settingsData.hardwareConfigFlags.LockConsole.ToString());
                xWriter.WriteElementString("UseDisplayAdapterSettings", settingsData.hardwareConfigFlags.UseDisplayAdapterSettings.ToString());
                xWriter.WriteEndElement();  // close HardwareConfigFlags
                // Closing HardwareSettings before Comment keeps Comment a direct child of the
                // root, which is where LoadDataFromXml looks for it.
                xWriter.WriteEndElement();  // close HardwareSettings

                /// Write comment and close document
                xWriter.WriteElementString("Comment", settingsData.commentText);
                // This end element closes the SettingsBin root opened at the start.
                xWriter.WriteEndElement();  // close configuration
                // Flush and Close finish the document before the using block disposes the writer.
                xWriter.Flush();
                xWriter.Close();
            }
        }
    }
}
