// Starts the REST server stand-in (Server.cs) on 127.0.0.1:5000, or on the address --urls gives.
Api.Server.Create(args).Run();
