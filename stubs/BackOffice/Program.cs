// Stand-in for the company's back-office server: dotnet run --project stubs/BackOffice -- --urls http://127.0.0.1:5080 [--data FILE] [--maintenance END-DATE]
using Microsoft.Extensions.Hosting;

BackOffice.BackOfficeServer.Start(args).WaitForShutdown();
