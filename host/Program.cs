/*
 * The start: sets up the phone's part, runs the app and reads commands from the console.
 * SYDEVEX_API_URL points the app at the API (see README); SYDEVEX_DATA names the data folder.
 */
using System;
using SydeVex.Host;

Phone.Setup(Environment.GetEnvironmentVariable("SYDEVEX_DATA") ?? "sydevex-data");
var driver = new Driver();
driver.Start();
Console.WriteLine("commands: show | type <view> <text> | tap <view> | pick <view> <item> | tab <title> | back | answer <button> | quit");
Console.Write(driver.Show());
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Trim().Split(' ', 3);
    try
    {
        switch (words[0])
        {
            case "quit": return;
            case "show": break;
            case "type": driver.Type(words[1], words.Length > 2 ? words[2] : ""); break;
            case "tap": driver.Tap(line.Trim().Substring(4)); break;
            case "pick": driver.Pick(words[1], words[2]); break;
            case "tab": driver.Tab(line.Trim().Substring(4)); break;
            case "back": driver.Back(); break;
            case "answer": driver.Answer(line.Trim().Substring(7)); break;
            default: Console.WriteLine("unknown command"); continue;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine("error: " + ex.Message);
    }
    Console.Write(driver.Show());
}
