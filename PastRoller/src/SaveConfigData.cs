namespace PastRoller
{
    /// <summary>
    /// The serialized form of SaveConfig.
    /// </summary>
    public class SaveConfigData
    {
        public ConfigItem[] ConfigItems { get; set; }
    }
}
