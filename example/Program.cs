// The start: loads the scene (store Google, or Amazon / IOS from the first argument), then plays it with
// typed commands, one a line, printing what the screen shows after each:
//   wait S | tap | click NAME | back | answer RATED|REMIND|DECLINED|OK
using System;
using UnityEngine;

App_Stores store = args.Length > 0 ? Enum.Parse<App_Stores>(args[0], true) : App_Stores.Google;
Scene scene = Scene.Load(store);
Console.WriteLine(scene.Screen());
string line;
while (Engine.loaded && (line = Console.ReadLine()) != null)
{
    string[] command = line.Trim().Split(' ', 2);
    string argument = command.Length > 1 ? command[1].Trim() : "";
    Console.WriteLine("> " + line.Trim());
    switch (command[0])
    {
        case "wait":
            scene.Wait(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
            break;
        case "tap":
            scene.Tap();
            break;
        case "click":
            if (!scene.Click(argument))
            {
                Console.WriteLine("(no button or toggle " + argument + " can be clicked now)");
            }
            break;
        case "back":
            scene.Back();
            break;
        case "answer":
            if (argument.ToUpper() == "OK")
            {
                MobileNativeMessage.open?.Answer();
            }
            else
            {
                MobileNativeRateUs.open?.Answer(Enum.Parse<MNDialogResult>(argument, true));
            }
            break;
        default:
            Console.WriteLine("commands: wait S | tap | click NAME | back | answer RATED|REMIND|DECLINED|OK");
            continue;
    }
    if (Engine.loaded)
    {
        Console.WriteLine(scene.Screen());
    }
}
if (Engine.loaded)
{
    Engine.Unload();
}
