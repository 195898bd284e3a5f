// Stand-in for the game's own assembly (Assembly-CSharp), which can't be had here: only the types
// and members that the mod and the example call, each doing the plain work its name says.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum ItemRarity { Common, Uncommon }
public enum ItemTag { Modifier }
public enum ItemFunctionTag { TileGeneration }
public enum ItemSpriteUsage { SpecialApplyLetterTile }
public enum TileSelectionMethod { Adjacent, SpecialTiles }

public class HistoricWord { }
public class BoardGenVizInfo { }
public class TileSelectionManager { }

public class ItemSpriteData
{
    public string AssetPath;
    public Sprite ItemSprite;

    public ItemSpriteData(ItemSpriteUsage usage, string assetPath)
    {
        AssetPath = assetPath;
    }

    // Without a sprite set, the game's own art is loaded by its path.
    public Sprite GetSprite()
    {
        return ItemSprite ?? new Sprite { name = AssetPath };
    }
}

public class Item
{
    public string Name;
    public List<ItemSpriteData> SpriteData = new List<ItemSpriteData>();
    public ItemRarity Rarity;
    public List<ItemTag> Tags = new List<ItemTag>();
    public List<ItemFunctionTag> ItemFunctionTags = new List<ItemFunctionTag>();
    public int Cost;
    public bool IsFoil;

    public virtual string GetDescription()
    {
        return "";
    }

    public virtual GridData ApplyStartOfGridEffect(GridData gridData, int gridNumber, int numberOfGrids, List<HistoricWord> previousWords, List<BoardGenVizInfo> vizSteps, bool isReroll)
    {
        return gridData;
    }

    public virtual void OnAcquire()
    {
    }
}

public class RandomAccessMemory : Item
{
    public List<Item> ItemsInMemory = new List<Item>();

    public RandomAccessMemory()
    {
        Name = "Random Access Memory";
    }
}

public class Snapshot : Item
{
    public Item SnapshottedItem;

    public Snapshot()
    {
        Name = "Snapshot";
    }
}

public class Frankenstein : Item
{
    public List<Item> StitchedItems = new List<Item>();

    public Frankenstein()
    {
        Name = "Frankenstein";
    }
}

public class Tile
{
    public Vector2Int Coordinates;

    public bool IsDisplayingAsVariableLetter(TileSelectionManager tileSelectionManager)
    {
        return false;
    }
}

public class GridData
{
    public Vector2Int Dimensions;
    // A null tile is out of play.
    public Tile[,] Tiles;

    public GridData(int width, int height)
    {
        Dimensions = new Vector2Int(width, height);
        Tiles = new Tile[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Tiles[x, y] = new Tile { Coordinates = new Vector2Int(x, y) };
            }
        }
    }

    public Tile GetAvailableTileAtCoordinates(int x, int y)
    {
        return x >= 0 && y >= 0 && x < Dimensions.x && y < Dimensions.y ? Tiles[x, y] : null;
    }
}

public class TileSelection
{
    public Tile Tile;
    public TileSelectionMethod Method;

    public TileSelection(Tile tile, TileSelectionMethod method, bool isWobbly)
    {
        Tile = tile;
        Method = method;
    }
}

public static class GridUtilitySingleton
{
    // The neighbours of the word's last tile that the word does not use yet.
    public static List<TileSelection> GetValidNextTiles(GridData gridData, List<Tile> currentTiles, TileSelectionManager tileSelectionManager = null, bool noInventory = false)
    {
        List<TileSelection> result = new List<TileSelection>();
        if (currentTiles.Count == 0)
        {
            return result;
        }

        Vector2Int last = currentTiles.Last().Coordinates;
        for (int x = last.x - 1; x <= last.x + 1; x++)
        {
            for (int y = last.y - 1; y <= last.y + 1; y++)
            {
                Tile tile = gridData.GetAvailableTileAtCoordinates(x, y);
                if (tile != null && !currentTiles.Contains(tile))
                {
                    result.Add(new TileSelection(tile, TileSelectionMethod.Adjacent, tile.IsDisplayingAsVariableLetter(tileSelectionManager)));
                }
            }
        }
        return result;
    }
}

public class Challenge
{
    public string ChallengeName;
}

public class RunProgress
{
    public Challenge Challenge;
}

public class Player
{
    public List<Item> Items = new List<Item>();
    public RunProgress CurrentRunProgress = new RunProgress();

    public List<Item> GetAllItems(bool forItemComparison = false)
    {
        return new List<Item>(Items);
    }

    public void AddItemToInventory(Item item)
    {
        Items.Add(item);
        item.OnAcquire();
    }
}

public static class GameStatics
{
    private static readonly Player player = new Player();

    public static Player GetPlayer()
    {
        return player;
    }
}

public class InventoryVisualController
{
    public void PopulateAll()
    {
        foreach (Item item in GameStatics.GetPlayer().GetAllItems())
        {
            string sprite = item.SpriteData.Count > 0 ? item.SpriteData[0].GetSprite().name : "none";
            Console.WriteLine(item.Name + (item.IsFoil ? " (foil)" : "") + ": " + item.GetDescription() + " [sprite " + sprite + "]");
        }
    }
}

public static class CharacterInfoPanel
{
    public static InventoryVisualController SingletonInventoryVisualController = new InventoryVisualController();
}

public static class ConsoleController
{
    public static void GiveItem(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("Usage: giveitem <Item> [-f|-foil]");
            return;
        }

        // The game asks Type.GetType; Harmony runs a patched method from a copy, where Type.GetType
        // no longer sees this assembly as its caller, so the game's assembly is named here.
        Type type = typeof(Item).Assembly.GetType(args[1]);
        if (type == null || !type.IsSubclassOf(typeof(Item)))
        {
            Console.WriteLine("Item not found: " + args[1]);
            return;
        }

        Item item = (Item)Activator.CreateInstance(type);
        item.IsFoil = args.Length >= 3 && (args[2] == "-f" || args[2] == "-foil");
        GameStatics.GetPlayer().AddItemToInventory(item);
        CharacterInfoPanel.SingletonInventoryVisualController.PopulateAll();
    }
}
