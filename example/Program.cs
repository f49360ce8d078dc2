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
            int iStoryIndex = -1;
            if (2 <= _strArgs.Length && (!int.TryParse(_strArgs[1], out iStoryIndex) || iStoryIndex < 0 || 3 < iStoryIndex))
            {
                return Usage("no cutscene " + _strArgs[1] + ": K is 0 to 3");
            }
            host.Run_Story(iStoryIndex);
            return 0;
        }
        if (2 <= _strArgs.Length && "stage" == _strArgs[0])
        {
            try
            {
                host.Start_Stage(_strArgs.Skip(1).ToList());
            }
            catch (ArgumentException e)
            {
                return Usage(e.Message);
            }
            host.Run();
            return 0;
        }
        return Usage(null);
    }

    // What is wrong, if anything, then the usage
    private static int Usage(string _strError)
    {
        if (null != _strError)
        {
            Console.Error.WriteLine(_strError);
        }
        Console.Error.WriteLine("usage: story [K] | stage LINEUP...  (for example: stage Enemy_1 Enemy_3:2 Boss_1:2)");
        return 2;
    }
}
