namespace BWC.In.Car.Communication
{
    public interface IAuditLogService
    {
        /// <summary>
        /// Adding an audit log
        /// </summary>
        Task AddAuditLogAsync(string message, string userToken, CancellationToken ct);

        void LogRazorPage<T>(string message, T pageName, Exception ex = null);
    }
}
