namespace Golf.Server.Entities.Authentication
{
    /// <summary>
    /// Ответ сервера на попытку авторизации.
    /// Содержит токен для использования в дальнейших запросах.
    /// </summary>
    public class AuthenticateResult
    {
        /// <summary>
        /// Создает результат с указанным токеном.
        /// </summary>
        /// <param name="token">Токен для последующих запросов.</param>
        /// <returns>Результат аутентификации.</returns>
        public static AuthenticateResult Create(string token)
        {
            return new AuthenticateResult { Token = token };
        }

        /// <summary>
        /// Согласованный сервером и клиентом идентификатор для последующих запросов.
        /// </summary>
        public string Token { get; set; }
    }
}
