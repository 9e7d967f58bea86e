namespace BrisaVo.App.Sessions
{
    /// <summary>
    /// Kind of session data, written under "type" in a session file.
    /// </summary>
    internal enum SessionDataType
    {
        Ssd
    }
}
