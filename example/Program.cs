// Example host: takes MelonLoader's part (finds the mod by its MelonInfo, patches it and starts
// it), then the game's part, from one typed command a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using MelonLoader;

// Loaded by name before anything else, so the mod's assembly must be findable from the working
// folder.
Assembly mod = Assembly.Load("Moon_Items");
MelonInfoAttribute info = mod.GetCustomAttribute<MelonInfoAttribute>();
MelonMod melon = (MelonMod)Activator.CreateInstance(info.SystemType);
// Patches are applied before either start hook runs, matching the order in which the loader starts
// a mod.
new Harmony(info.Name).PatchAll(mod);
melon.OnInitializeMelon();
melon.OnApplicationStart();

Player player = GameStatics.GetPlayer();
if (args.Length > 0)
{
    // Arguments are joined with single spaces, so running with Call Of The Void sets the challenge
    // name "Call Of The Void".
    player.CurrentRunProgress.Challenge = new Challenge { ChallengeName = string.Join(" ", args) };
}
// Kept across commands: select reads this grid until a grid command replaces it.
GridData grid = new GridData(6, 6);

string line;
while ((line = Console.ReadLine()) != null)
{
    // Runs of spaces yield no empty words, and a blank line yields none at all, which is skipped
    // below.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    switch (words[0])
    {
        case "giveitem":
            ConsoleController.GiveItem(words);
            break;
        case "items":
            // The mod's items are found here too, since the game's assembly lists them, as the
            // tests check.
            foreach (Type type in typeof(Item).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(Item))))
            {
                Item item = (Item)Activator.CreateInstance(type);
                Console.WriteLine(item.Name + " (" + item.Rarity + ", " + item.Cost + "): " + item.GetDescription());
            }
            break;
        case "grid":
            grid = new GridData(6, 6);
            foreach (Item item in player.GetAllItems())
            {
                // Each held item's effect is chained onto the previous result, as grid 0 of 1 with
                // no earlier words and no reroll.
                grid = item.ApplyStartOfGridEffect(grid, 0, 1, new List<HistoricWord>(), new List<BoardGenVizInfo>(), false);
            }
            Console.WriteLine("New 6x6 grid.");
            break;
        case "select":
            // Each argument is one x,y pair of integers, for example select 1,4 2,3; a coordinate
            // off the 6x6 board gives a null tile.
            List<Tile> word = words.Skip(1).Select(word => word.Split(',').Select(int.Parse).ToArray())
                .Select(xy => grid.GetAvailableTileAtCoordinates(xy[0], xy[1])).ToList();
            foreach (TileSelection selection in GridUtilitySingleton.GetValidNextTiles(grid, word))
            {
                Console.WriteLine(selection.Tile.Coordinates.x + "," + selection.Tile.Coordinates.y + " " + selection.Method);
            }
            break;
        default:
            Console.WriteLine("Unknown command: " + words[0]);
            break;
    }
}
