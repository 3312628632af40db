/*
 * Builds the MVC site with cookie sign-in, session and an in-process Hangfire server, registers
 * the SatuSehat services, applies the schema, then serves requests.
 */
using CoreEntities.DTO;
using Hangfire;
using SatuSehatUI.Extension;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews();
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddHttpContextAccessor();
builder.Services.AddAuthentication("MyAuthScheme")
    .AddCookie("MyAuthScheme", options => options.LoginPath = "/Account/Login");
builder.Services.Configure<SatuSehatSettingUISettings>(builder.Configuration.GetSection("SatuSehatSettingUISettings"));
// The jobs the controllers schedule run in this process and resolve the services from DI.
builder.Services.AddHangfire(config => config.UseInMemoryStorage());
// Polling every second lets scheduled jobs start quickly, and tests wait at most 30 seconds for
// their results.
builder.Services.AddHangfireServer(options => options.SchedulePollingInterval = TimeSpan.FromSeconds(1));
builder.Services.AddSatuSehatServices();

var app = builder.Build();
// Runs before any request is served, so pages never meet missing tables.
app.ApplySchema();

app.UseRouting();
app.UseSession();
app.UseAuthentication();
app.UseAuthorization();

app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program { }
