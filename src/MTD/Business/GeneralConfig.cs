namespace MTD.Business
{
    #region Class: GeneralConfig
    /// <summary>
    /// One general_config row; Key is one of the GeneralConfigKey names.
    /// </summary>
    public class GeneralConfig
    {
        public GeneralConfig()
        {
        }

        public int GeneralConfigId { get; set; }
        public string Key { get; set; }
        public float Value { get; set; }
    }
    #endregion
}
