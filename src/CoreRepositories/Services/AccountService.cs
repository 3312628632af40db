/*
 * Checks a login by selecting the users row whose name, password and active flag all equal the
 * given values, and answers null when no row matches.
 */
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using Dapper;

namespace CoreRepositories.Services
{
    public class AccountService : IAccountService
    {
        private readonly DbConnectionFactory db;

        public AccountService(DbConnectionFactory db)
        {
            this.db = db;
        }

        public async Task<UserV2?> LoginUserV2(string userName, string pass, bool isActive)
        {
            using var conn = db.Create();
            // QueryFirstOrDefault returns the first row when several match.
            return await conn.QueryFirstOrDefaultAsync<UserV2>(
                "SELECT Id, UserName, Pass, Nik FROM users WHERE UserName = @userName AND Pass = @pass AND IsActive = @isActive",
                new { userName, pass, isActive });
        }
    }
}
