// Stand-in for the native CAD program: the order billing dialog (J21). The native program opens
// CYREDEX.OrderBillingInfo.Do with its order data as JSON and reads the JSON result.
using System;
using System.IO;

internal static partial class Host
{
    // billing <data.json>: opens the dialog on the file's data and prints jsonResult.
    static int Cmd_billing(string[] args)
    {
        string jsonResult = "";
        using (var dialog = new CYREDEX.OrderBillingInfo())
            dialog.Do(File.ReadAllText(args[0]), ref jsonResult);
        Console.WriteLine(jsonResult);
        return 0;
    }
}
