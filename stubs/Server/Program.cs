// Stand-in for the two remote servers the app talks to; see StandInServer.cs and PATHS.md.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
await IxdeNor.StandInServer.StandInServer.Build(args).RunAsync();
