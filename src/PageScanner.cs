namespace RAMinator
{
    // ##########################################################################
    public static class PageScanner
    {
        /// <summary>
        /// The scan's progress steps; ScanSystem reports INITIALIZE first.
        /// </summary>
        public enum SCANSTATES
        {
            INITIALIZE
        }
    }
}
