// Stand-in for the club's server: `dotnet run --project stubs/Server [--urls http://127.0.0.1:PORT]`.
namespace Stubs.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ClubServer.Build(args).Run();
        }
    }
}
