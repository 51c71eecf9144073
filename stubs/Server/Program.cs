// Stand-in for the app's backend and the place search it calls. See Backend.cs.
LanreRia.Server.Backend.Create(args, new LanreRia.Server.Backend()).Run();
