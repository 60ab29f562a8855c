namespace ZalneRio.Config
{
    /// <summary>
    /// Bits of WelvirexConfig.StoreLevel (default 6 = Cache | Persist). A store writes to disk when
    /// either bit is set; with Cache set a failed write is thrown. OcspStore names the same bits
    /// NO_DISK_WRITE and DO_DISK_WRITE.
    /// </summary>
    public static class StoreLevel
    {
        public const int Cache = 2;

        public const int Persist = 4;

        public const int NO_DISK_WRITE = Cache;

        public const int DO_DISK_WRITE = Persist;
    }
}
