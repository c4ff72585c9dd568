/*
 * Wires the server and runs it: a SQLite context from the "Queues" connection string, scoped
 * repositories and item service, one file store rooted at FileStorePath, the claim releaser, and
 * controllers with the exception filter.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PriraTor.Server.DocumentQueues.Controllers;
using PriraTor.Server.DocumentQueues.Domain.Repositories;
using PriraTor.Server.DocumentQueues.Persistence;
using PriraTor.Server.DocumentQueues.Persistence.Repositories;
using PriraTor.Server.DocumentQueues.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<QueuesDbContext>(options => options.UseSqlite(builder.Configuration.GetConnectionString("Queues")));
builder.Services.AddScoped<IQueueRepository, QueueRepository>();
builder.Services.AddScoped<IQueueItemRepository, QueueItemRepository>();
// Built during registration, so its folder exists before the app is built.
builder.Services.AddSingleton<IQueueFileRepository>(new QueueFileRepository(builder.Configuration["FileStorePath"]));
builder.Services.AddScoped<QueueItemService>();
builder.Services.AddHostedService<ExpiredClaimReleaseService>();
builder.Services.AddControllers(options => options.Filters.Add<ExceptionStatusFilter>());

var app = builder.Build();

// The context is scoped, so a scope is opened to resolve it; EnsureCreated makes the database and
// tables only when the database does not exist yet.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<QueuesDbContext>().Database.EnsureCreated();
}

app.MapControllers();
app.Run();

/// <summary>
/// The program, named so that tests can start it.
/// </summary>
public partial class Program
{
}
