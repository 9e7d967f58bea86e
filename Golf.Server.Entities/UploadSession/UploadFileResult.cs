namespace Golf.Server.Entities.UploadSession
{
    /// <summary>
    /// Ответ на попытку загрузить файл.
    /// </summary>
    public class UploadFileResult
    {
        /// <summary>
        /// Файл получен сервером.
        /// </summary>
        public bool Ok { get; set; }

        /// <summary>
        /// Размер файла.
        /// </summary>
        public long FileSize { get; set; }
    }
}
