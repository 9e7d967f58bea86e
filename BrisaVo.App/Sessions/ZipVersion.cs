namespace BrisaVo.App.Sessions
{
    /// <summary>
    /// Marks how a frame was compressed.
    /// </summary>
    class ZipVersion
    {
        /// <summary>
        /// ДВС не инициализируется при компрессии.
        /// </summary>
        public const string NO_ZERO = "NO_ZERO";
    }
}
