namespace App.Config
{
    /// <summary>
    /// Edition switches: Mode is the edition taken from the serial (0 none, 1 serial, 2 pass,
    /// 3 choice); Level is the trial length in days (0 = no limit).
    /// </summary>
    public static class FeatureFlags
    {
        public static int Mode;

        public static int Level;
    }
}
