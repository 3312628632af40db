/*
 * Registers the SatuSehat services in DI and, at startup, creates the database by executing the
 * schema script through the shared connection factory.
 */
using CoreRepositories.Interfacases;
using CoreRepositories.Services;
using Dapper;

namespace SatuSehatUI.Extension
{
    public static class ServiceExtension
    {
        /// <summary>
        /// Registers the services the controllers and the background jobs resolve.
        /// </summary>
        public static IServiceCollection AddSatuSehatServices(this IServiceCollection services)
        {
            services.AddSingleton<DbConnectionFactory>();
            // The name must match, because the test fixture swaps this client's primary handler by
            // the same name.
            services.AddHttpClient("SatuSehat");
            services.AddScoped<SatuSehatClient>();
            services.AddScoped<IAccountService, AccountService>();
            services.AddScoped<ICoreService, CoreService>();
            services.AddScoped<ISatuSehatService, SatuSehatService>();
            services.AddScoped<ISatuSehatResourcesService, SatuSehatResourcesService>();
            return services;
        }

        /// <summary>
        /// Runs Database/schema.sql against the configured database.
        /// </summary>
        public static void ApplySchema(this WebApplication app)
        {
            var schema = File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "Database", "schema.sql"));
            using var conn = app.Services.GetRequiredService<DbConnectionFactory>().Create();
            // The whole script runs in one call, and the test fixture has already run it on the
            // same database, so it must tolerate existing tables.
            conn.Execute(schema);
        }
    }
}
