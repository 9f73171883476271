namespace IMS_v2
{
    /// <summary>
    /// State shared by the whole program.
    /// </summary>
    public static class Global
    {
        public static bool ClientOn;
        public static frmClient frmclient;
    }
}
