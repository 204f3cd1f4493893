// Stand-in for the native CAD program, which is not rebuilt: it loads the managed parts and calls
// their entry points. One command a job: `Host <command> <arguments>`; each command is a static
// method Cmd_<command> (dashes as underscores) in a partial piece of this class.
using System;
using System.Linq;
using System.Reflection;

internal static partial class Host
{
    [STAThread]
    private static int Main(string[] args)
    {
        var commands = typeof(Host).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Where(m => m.Name.StartsWith("Cmd_")).ToDictionary(m => m.Name.Substring(4).Replace('_', '-'));
        if (args.Length == 0 || !commands.TryGetValue(args[0], out var command))
        {
            Console.Error.WriteLine("usage: Host <command> [arguments]; commands: " + string.Join(", ", commands.Keys.OrderBy(k => k)));
            return 2;
        }
        return (int)command.Invoke(null, new object[] { args.Skip(1).ToArray() });
    }
}
