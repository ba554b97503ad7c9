namespace Calvino.IntegrationLibrary
{
    public static class General
    {
        /// <summary>
        /// The application name that reports and notices are sent under.
        /// </summary>
        public static string SourceApplicationName { get; set; }
    }
}
