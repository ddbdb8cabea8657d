namespace ZenneRo
{
    internal class MockAboutData
    {
        #region Constructor
        public MockAboutData()
        {
            Version = "1.0.713.2873";
        }
        #endregion

        #region Public Properties
        internal string Version { get; set; }
        internal string Copyright { get; set; }
        #endregion
    }
}
