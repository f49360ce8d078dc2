// The start: does the engine's part for the game's scripts.
//   dotnet run --project example -- story [K]
//   dotnet run --project example -- stage Enemy_1 Enemy_3:2 Boss_1:2
using System;
using System.Linq;

public static class Program
{
    public static int Main(string[] _strArgs)
    {
        Game_Host host = new Game_Host(Console.In);
        if (1 <= _strArgs.Length && "story" == _strArgs[0])
        {
            host.Run_Story(2 <= _strArgs.Length ? int.Parse(_strArgs[1]) : -1);
            return 0;
        }
        if (2 <= _strArgs.Length && "stage" == _strArgs[0])
        {
            host.Run_Stage(_strArgs.Skip(1).ToList());
            return 0;
        }
        Console.Error.WriteLine("usage: story [K] | stage LINEUP...  (for example: stage Enemy_1 Enemy_3:2 Boss_1:2)");
        return 2;
    }
}
