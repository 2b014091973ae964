public static class SettingsManager
{
    // Cheats, all off by default
    public static bool noDismemberment;
    public static int damageScaling;
    // 0 to 3: waves every 20, 40 or 60 seconds, or none
    public static int waveIntervals;

    public static bool randomMusic;
}
