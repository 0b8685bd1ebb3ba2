// Starts the API stand-in: dotnet run --project stubs/Api -- --urls http://127.0.0.1:5080
SydeVex.Api.ApiServer.Build(args, System.IO.Path.Combine(System.AppContext.BaseDirectory, "data.json")).Run();
