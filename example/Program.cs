// Does the mod loader's and the game's part: builds a world from the stand-ins, loads the plug-in,
// then plays each line of standard input (see README) until it ends.
using Example;

using var host = new Host(args);
while (Console.ReadLine() is { } line)
{
    var output = host.Run(line);
    if (output.Length > 0) Console.WriteLine(output);
}
