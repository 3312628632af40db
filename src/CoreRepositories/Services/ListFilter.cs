using Dapper;

namespace CoreRepositories.Services
{
    /// <summary>
    /// The list filters over a visit aliased k: dateRange "yyyy-MM-dd - yyyy-MM-dd" on its date,
    /// kategori, and status "sudah" / "belum" from the send log under the screen's key @logKey.
    /// An empty filter is not applied.
    /// </summary>
    internal static class ListFilter
    {
        public const string Sent = "EXISTS (SELECT 1 FROM satusehat_log l WHERE l.Module = @logKey AND l.CaseId = k.CaseId AND l.IsSuccess = 1)";

        public const string Status = "CASE WHEN " + Sent + " THEN 'sudah' ELSE 'belum' END AS Status";

        public const string Where = "(@from = '' OR substr(k.VisitDate, 1, 10) BETWEEN @from AND @to)"
            + " AND (@kategori = '' OR k.Kategori = @kategori)"
            + " AND (@status = '' OR (@status = 'sudah') = " + Sent + ")";

        public static DynamicParameters Params(string logKey, string dateRange, string status, string kategori)
        {
            var range = (dateRange ?? string.Empty).Split(" - ");
            return new DynamicParameters(new { logKey, status = status ?? string.Empty, kategori = kategori ?? string.Empty, from = range[0].Trim(), to = range[^1].Trim() });
        }
    }
}
