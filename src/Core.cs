/*
 * Loads the moon item sprites from an asset bundle at startup and uses Harmony patches to wire
 * three custom items into the game. The sprites go into a shared static dictionary that the
 * ItemSpriteData.GetSprite prefix reads whenever an asset path carries the "[MoonItems]" marker. A
 * GetTypes postfix adds the mod's types to the game assembly's types, and a GiveItem prefix lets
 * the console give out moon items by class name. The GetValidNextTiles postfix scans the player's
 * items and appends the extra tiles each moon item unlocks.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(Moon_Items.Core), "Moon Items", "1.0.0", "Moon Items")]

namespace Moon_Items
{
    public class Core : MelonMod
    {
        /// <summary>
        /// Keyed by asset name inside the bundle, which matches the text after "[MoonItems]" in
        /// each item's sprite path; a later asset with the same name overwrites an earlier one.
        /// </summary>
        public static Dictionary<string, Sprite> ItemSprites = new Dictionary<string, Sprite>();

        public override void OnInitializeMelon()
        {
            LoggerInstance.Msg("[MoonItems] Initialized.");
        }

        public override void OnApplicationStart()
        {
            // Two locations are tried in order, the Mods folder and then the folder beside this
            // mod's assembly; LoadFromFile returns null for a missing file, so the ?? falls
            // through to the second path.
            string modsPath = System.IO.Path.Combine(Application.dataPath, "../Mods/moonsprites");
            string assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)
                                  + "/moonsprites";
            var assetBundle = AssetBundle.LoadFromFile(modsPath) ?? AssetBundle.LoadFromFile(assemblyPath);
            if (assetBundle == null)
            {
                MelonLogger.Warning("[MoonItems] We couldn't find the item bundle from " + modsPath + " or " + assemblyPath);
                return;
            }

            MelonLogger.Msg("[MoonItems] item bundle found, retrieving sprites!");
            var objects = assetBundle.LoadAllAssets();
            foreach (var item in objects)
            {
                if(item.GetType() == typeof(Sprite))
                {
                    MelonLogger.Msg("[MoonItems] Sprite with name " + item.name + " found!");
                    ItemSprites[item.name] = item as Sprite;
                }
                else
                {
                    MelonLogger.Msg("[MoonItems] item not understood, item name: " + item.name);
                }
            }
        }
    }

    [HarmonyPatch(typeof(System.Reflection.Assembly), "GetTypes", new Type[] { })]
    static class Assembly_GetTypes_Patch
    {
        static void Postfix(System.Reflection.Assembly __instance, ref Type[] __result)
        {
            // Only calls on Assembly-CSharp are altered: every type in the mod's assembly is
            // appended, so code that enumerates the game's types also sees the moon item classes.
            if (__instance.GetName().Name == "Assembly-CSharp")
            {
                __result = __result.Concat(System.Reflection.Assembly.GetAssembly(typeof(Items.HalfMoon)).GetTypes()).ToArray();
            }
        }
    }

    [HarmonyPatch(typeof(ConsoleController), nameof(ConsoleController.GiveItem), new Type[] { typeof(string[])})]
    public static class AddItemsToConsolePool_Patch
    {
		public static void Prefix(ref string[] args)
		{
			// A single argument passes through untouched; with more, args[1] is taken as a type
			// name, and the prefix only acts when Type.GetType cannot resolve it.
			if(args.Length != 1)
			{
				Type type = Type.GetType(args[1]); //For modded items

				if(type == null)
                {
					MelonLogger.Msg("Can't find item in the game, checking modded items");

					List<Item> moddedItems = new List<Item>()
					{
						new Items.HalfMoon(),
						new Items.SmilingMoon(),
						new Items.CrescentMoon()
					};

					string searchName = args[1];
					// Matches on the short class name after the last dot, so "HalfMoon" finds
					// Moon_Items.Items.HalfMoon; the instances in the list exist only for this
					// lookup.
					if (moddedItems.Exists((item) => item.GetType().ToString().Split('.').Last() == searchName))
					{
						MelonLogger.Msg("Modded item found");
						type = moddedItems.FirstOrDefault((item) => item.GetType().ToString().Split('.').Last() == searchName).GetType();

						if (type != null && type.IsSubclassOf(typeof(Item)))
						{
							Item item = Activator.CreateInstance(type) as Item;
							if (args.Length >= 3 && (args[2] == "-f" || args[2] == "-foil"))
							{
								item.IsFoil = true;
							}
							GameStatics.GetPlayer().AddItemToInventory(item);
							CharacterInfoPanel.SingletonInventoryVisualController.PopulateAll();
							MelonLogger.Msg("Gave Item: " + item.Name);
						}
					}
					else
                    {
						MelonLogger.Msg("Item Not Found Even In Modded Items");
					}
					
                }
			}
		}
	}

    [HarmonyPatch(typeof(ItemSpriteData), nameof(ItemSpriteData.GetSprite))]
    internal static class ItemSpriteData_GetSprite_Patch
    {
        static void Prefix(ItemSpriteData __instance)
        {
            if(__instance.AssetPath.IndexOf("[MoonItems]") != -1)
            {
                try
                {
                    // Substring(11) drops the eleven characters of "[MoonItems]", so
                    // "[MoonItems]HalfMoon" looks up the key HalfMoon; a missing key throws and
                    // lands in the catch.
                    __instance.ItemSprite = Core.ItemSprites[__instance.AssetPath.Substring(11)];
                }
                catch
                {
                    MelonLogger.Msg("[MoonItems] Couldn't find the item asset \"" + __instance.AssetPath.Substring(11) + "\". Defaulting to a full moon sprite");
                    // Replacing the path also removes the marker, so later calls on this sprite
                    // data skip the lookup.
                    __instance.AssetPath = "FullMoon";
                }
            }
        }
    }

    [HarmonyPatch(typeof(GridUtilitySingleton), "GetValidNextTiles")]
    static class GridUtilitySingleton_GetValidNextTiles_Patch
    {
        private static void Postfix(List<TileSelection> __result, GridData gridData, List<Tile> currentTiles, TileSelectionManager tileSelectionManager, bool noInventory)
        {
            // With no tiles chosen yet there is no last tile to teleport from, so nothing is
            // added.
            if(currentTiles.Count == 0)
            {
                return;
            }

            Tile lastTile = currentTiles[currentTiles.Count - 1];
            Player player = GameStatics.GetPlayer();
            // With noInventory the list starts empty, so no moon item unlocks any tile.
            List<Item> items = noInventory ? new List<Item>() : player.GetAllItems(false);

            RandomAccessMemory ram = items.Find(item => item is RandomAccessMemory) as RandomAccessMemory;
            Snapshot snapshot = items.Find(item => item is Snapshot) as Snapshot;
            List<Item> frankensteins = items.Where(item => item is Frankenstein).ToList();

            // Items held inside RandomAccessMemory, a Snapshot or any Frankenstein also count; the
            // frankensteins were materialized first, so appended items are not rescanned for more.
            if (ram != null)
            {
                items.AddRange(ram.ItemsInMemory);
            }

            if (snapshot != null)
            {
                if (snapshot.SnapshottedItem != null)
                {
                    items.Add(snapshot.SnapshottedItem);
                }
            }

            foreach (Frankenstein frankenstein in frankensteins)
            {
				items.AddRange(frankenstein.StitchedItems);
            }

			if (items.Exists((item) => item is Items.HalfMoon)) //Opposite tile simple calc
            {
                // Mirrors the last tile through the board centre: on a 6x6 grid, (1,4) maps to
                // (6-1-1, 6-1-4) = (4,1).
                Tile tile = gridData.GetAvailableTileAtCoordinates(gridData.Dimensions.x - 1 - lastTile.Coordinates.x, gridData.Dimensions.y - 1 - lastTile.Coordinates.y);

                if (tile != null && !currentTiles.Exists((usedTile) => usedTile == tile))
                {
                    __result.Add(new TileSelection(tile, TileSelectionMethod.SpecialTiles, tile.IsDisplayingAsVariableLetter(tileSelectionManager)));
                }
            }
			
            if (items.Exists((item) => item is Items.SmilingMoon)) //Random Tiles
            {
                Items.SmilingMoon moon = items.FirstOrDefault((item) => item is Items.SmilingMoon) as Items.SmilingMoon;

                // Only the first SmilingMoon found is used; its table, refilled at the start of
                // each grid, gives the target for the last tile's coordinates.
                Tile randomTile = gridData.GetAvailableTileAtCoordinates(moon.RandomTiles[lastTile.Coordinates.x][lastTile.Coordinates.y].x, moon.RandomTiles[lastTile.Coordinates.x][lastTile.Coordinates.y].y);
                if (randomTile != null && !currentTiles.Contains(randomTile))
                {
                    __result.Add(new TileSelection(randomTile, TileSelectionMethod.SpecialTiles, randomTile.IsDisplayingAsVariableLetter(tileSelectionManager)));
                }
            }

            if (items.Exists((item) => item is Items.CrescentMoon)) //Corners
            {
				// The four corner tiles; any corner returned as null or already in the current
				// word is skipped below.
				List<Tile> tiles = new List<Tile>()
				{
					gridData.GetAvailableTileAtCoordinates(0, 0),
					gridData.GetAvailableTileAtCoordinates(0, gridData.Dimensions.y - 1),
					gridData.GetAvailableTileAtCoordinates(gridData.Dimensions.x - 1, 0),
					gridData.GetAvailableTileAtCoordinates(gridData.Dimensions.x - 1, gridData.Dimensions.y - 1)
				};

				__result.AddRange(tiles.Where(corner => corner != null && !currentTiles.Contains(corner)).Select(corner =>
					 new TileSelection(corner, TileSelectionMethod.SpecialTiles, corner.IsDisplayingAsVariableLetter(tileSelectionManager))));
			}
        }
    }
}
