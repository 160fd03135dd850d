namespace LantaLor {
    /// <summary>
    /// The single LCD flags that GetUShortLCDflags packs into one ushort.
    /// </summary>
    struct lcdConfigFlagsStruct {
        public bool InvertVerticalSync;
        public bool InvertHorizontalSync;
        public bool InvertPixelClock;
        public bool InvertOutputEnable;
        public bool InvertData;
        public bool ActivePassiveMatrix;
        public bool PWMPolatity;
        public string BacklightEnableGPIO;
        public bool InvertBacklightEnable;
    }

    /// <summary>
    /// One flag per GPIO, A to W; used for both the direction and the state word.
    /// </summary>
    struct gpioStruct {
        public bool gpioA, gpioB, gpioC, gpioD, gpioE, gpioF, gpioG, gpioH, gpioI, gpioJ, gpioK, gpioL;
        public bool gpioM, gpioN, gpioO, gpioP, gpioQ, gpioR, gpioS, gpioT, gpioU, gpioV, gpioW;
    }

    /// <summary>
    /// The hardware flags that GetUShortHwConfigFlags packs into bits 0-9.
    /// </summary>
    struct hardwareConfigFlagsStruct {
        public bool SilentMode;
        public bool UpdateViaMicroSD;
        public bool UpdateViaSDMMC;
        public bool UpdateViaUSBHost1;
        public bool UpdateViaUSBOTG;
        public bool UpdateViaUSBHost2;
        public bool UpdateViaEthernet;
        public bool LcdMode;
        public bool LockConsole;
        public bool UseDisplayAdapterSettings;
    }

    /// <summary>
    /// One settings set. Each number's type sets its width in the binary block that
    /// SettingsDataHandler.WriteSettingsBinBlock writes.
    /// </summary>
    struct settingsDataStruct {
        public byte Length;
        public byte DisplayID;
        public char ValidationIDlow;
        public char ValidationIDhigh;
        public ushort xResolution;
        public ushort yResolution;
        public lcdConfigFlagsStruct LcdConfigFlags;
        public ushort PixelClock;
        public ushort HorizontalSyncWidth;
        public ushort VerticalSyncWidth;
        public ushort HorizontalFrontPorch;
        public ushort HorizontalBackPorch;
        public ushort VerticalFrontPorch;
        public ushort VerticalBackPorch;
        public byte acb;
        public byte acbi;
        public ushort Datalines;
        public gpioStruct gpioDirection;
        public gpioStruct gpioState;
        public hardwareConfigFlagsStruct hardwareConfigFlags;
        public string commentText;
    }
}
