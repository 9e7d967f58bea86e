namespace Golf.Server.Entities.Authentication
{
    /// <summary>
    /// Запрос на аутентификацию сессии загрузки от клиента.
    /// </summary>
    public class AuthenticateArgs
    {
        /// <summary>
        /// Идентификатор лицензии клиента.
        /// </summary>
        public string LicenseId { get; set; }

        /// <summary>
        /// Данные о машине.
        /// </summary>
        public string MachineInfo { get; set; }
    }
}
