using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HarmonyLib;
using MelonLoader;
using Moon_Items.Items;
using UnityEngine;
using Xunit;

namespace Moon_Items.Tests
{
    /// <summary>
    /// Joins the mod as the example host does, once, then drives the game's own calls. The tests
    /// share the game's static state, so they all live in this one class and run in turn.
    /// </summary>
    public class MoonItemsTests
    {
        /// <summary>
        /// Single throws unless the mod assembly carries exactly one MelonInfo attribute, so a
        /// missing or doubled attribute fails every test at type load.
        /// </summary>
        private static readonly MelonInfoAttribute Info = typeof(Core).Assembly.GetCustomAttributes(typeof(MelonInfoAttribute), false).Cast<MelonInfoAttribute>().Single();
        private static readonly MelonMod Mod = (MelonMod)Activator.CreateInstance(Info.SystemType);

        /// <summary>
        /// Runs once before any test, so patches are applied a single time however many instances
        /// are built. OnInitializeMelon is left to LoaderFindsAndStartsTheMod, which checks its log
        /// line.
        /// </summary>
        static MoonItemsTests()
        {
            new Harmony(Info.Name).PatchAll(typeof(Core).Assembly);
            Mod.OnApplicationStart();
        }

        private readonly Player player = GameStatics.GetPlayer();
        private readonly GridData grid = new GridData(6, 6);

        /// <summary>
        /// A new instance is built for each test; the player is static, so items and the challenge
        /// left by an earlier test would otherwise leak into the next one.
        /// </summary>
        public MoonItemsTests()
        {
            player.Items.Clear();
            player.CurrentRunProgress.Challenge = null;
        }

        /// <summary>
        /// The finally restores the real console even if the action throws, so later tests' output
        /// is not swallowed into a dropped writer.
        /// </summary>
        private static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return writer.ToString();
        }

        /// <summary>
        /// Adjacent moves are filtered out: with a HalfMoon held and the word (1,4), the result is
        /// just [(4,1)]. An empty params list gives an empty word.
        /// </summary>
        private List<(int, int)> Moves(bool noInventory, params (int x, int y)[] word)
        {
            List<Tile> tiles = word.Select(xy => grid.GetAvailableTileAtCoordinates(xy.x, xy.y)).ToList();
            return GridUtilitySingleton.GetValidNextTiles(grid, tiles, null, noInventory)
                .Where(selection => selection.Method == TileSelectionMethod.SpecialTiles)
                .Select(selection => (selection.Tile.Coordinates.x, selection.Tile.Coordinates.y)).ToList();
        }

        [Fact]
        public void LoaderFindsAndStartsTheMod()
        {
            Assert.Equal(typeof(Core), Info.SystemType);
            Assert.Contains("[MoonItems] Initialized.", Output(Mod.OnInitializeMelon));
        }

        /// <summary>
        /// Three stages, in order: an empty working folder with no Mods folder gives the three moon
        /// sprites from the bundle beside the assembly; a Mods/moonsprites folder wins over it,
        /// where the .png becomes sprite Other and the .txt loads as a plain Object and is reported
        /// by name; with both gone, a warning names both paths and no sprites are loaded.
        /// </summary>
        [Fact]
        public void BundleIsTakenFromModsFirstThenBesideTheAssemblyElseWarns()
        {
            string beside = Path.GetDirectoryName(typeof(Core).Assembly.Location) + "/moonsprites";
            string working = Directory.GetCurrentDirectory();
            string temp = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Directory.SetCurrentDirectory(temp);
                Core.ItemSprites.Clear();
                Mod.OnApplicationStart();
                Assert.Equal(new[] { "CrescentMoon", "HalfMoon", "SmilingMoon" }, Core.ItemSprites.Keys.OrderBy(key => key));

                Directory.CreateDirectory("Mods/moonsprites");
                File.WriteAllBytes("Mods/moonsprites/Other.png", new byte[0]);
                File.WriteAllText("Mods/moonsprites/notes.txt", "");
                Core.ItemSprites.Clear();
                Assert.Contains("item not understood, item name: notes", Output(Mod.OnApplicationStart));
                Assert.Equal(new[] { "Other" }, Core.ItemSprites.Keys);

                Directory.Delete("Mods", true);
                // Moved aside rather than deleted, so the finally can put it back for the tests
                // that need the bundle sprites.
                Directory.Move(beside, beside + ".away");
                Core.ItemSprites.Clear();
                string warning = Output(Mod.OnApplicationStart);
                Assert.Contains("Mods/moonsprites or " + beside, warning);
                Assert.Empty(Core.ItemSprites);
            }
            finally
            {
                if (Directory.Exists(beside + ".away"))
                {
                    Directory.Move(beside + ".away", beside);
                }
                Directory.SetCurrentDirectory(working);
                // Reloads from the restored bundle so Core.ItemSprites again holds the three moons
                // for later tests.
                Mod.OnApplicationStart();
            }
        }

        [Fact]
        public void MoonSpritesComeFromTheBundleElseFullMoon()
        {
            // Same instance, not just the same name: the item's sprite comes straight from the
            // loaded bundle.
            Assert.Same(Core.ItemSprites["HalfMoon"], new HalfMoon().SpriteData[0].GetSprite());
            ItemSpriteData missing = new ItemSpriteData(ItemSpriteUsage.SpecialApplyLetterTile, "[MoonItems]NewMoon");
            Assert.Equal("FullMoon", missing.GetSprite().name);
            Assert.Equal("Glasses", new ItemSpriteData(ItemSpriteUsage.SpecialApplyLetterTile, "Glasses").GetSprite().name);
        }

        [Fact]
        public void GiveItemGivesMoonsByBareName()
        {
            // Names are bare, with no namespace; both -f and -foil set foil.
            string output = Output(() => ConsoleController.GiveItem(new[] { "giveitem", "HalfMoon", "-f" }));
            Assert.Contains("Half Moon (foil)", output);
            ConsoleController.GiveItem(new[] { "giveitem", "CrescentMoon", "-foil" });
            ConsoleController.GiveItem(new[] { "giveitem", "SmilingMoon" });
            Assert.Equal(new[] { "Half Moon", "Crescent Moon", "Smiling Moon" }, player.Items.Select(item => item.Name));
            Assert.Equal(new[] { true, true, false }, player.Items.Select(item => item.IsFoil));

            // An unknown name and a missing name both add nothing, so the count stays at the three
            // given above; only the unknown name mentions modded items.
            Assert.Contains("Item Not Found Even In Modded Items", Output(() => ConsoleController.GiveItem(new[] { "giveitem", "NewMoon" })));
            Assert.DoesNotContain("modded", Output(() => ConsoleController.GiveItem(new[] { "giveitem" })));
            Assert.Equal(3, player.Items.Count);
        }

        [Fact]
        public void GameAssemblyListsTheModTypesAndNoOtherDoes()
        {
            Assert.Contains(typeof(SmilingMoon), typeof(Item).Assembly.GetTypes());
            // The mod's types must be listed by the game's assembly, which is what the example's
            // items command and GiveItem search.
            Assert.DoesNotContain(typeof(SmilingMoon), typeof(TextWriter).Assembly.GetTypes());
        }

        [Fact]
        public void HalfMoonOffersTheMirroredTile()
        {
            player.AddItemToInventory(new HalfMoon());
            Assert.Equal(new[] { (4, 1) }, Moves(false, (1, 4)));
        }

        [Fact]
        public void SmilingMoonOffersTheTileRolledAtGridStart()
        {
            SmilingMoon moon = new SmilingMoon();
            player.AddItemToInventory(moon);
            moon.ApplyStartOfGridEffect(grid, 0, 1, new List<HistoricWord>(), new List<BoardGenVizInfo>(), false);
            moon.RandomTiles[1][4] = new Vector2Int(3, 2);
            // RandomTiles is indexed [x][y] by the word's last tile, so overwriting entry [1][4]
            // fixes the jump from (1,4) to (3,2).
            Assert.Equal(new[] { (3, 2) }, Moves(false, (1, 4)));

            player.CurrentRunProgress.Challenge = new Challenge { ChallengeName = "Call Of The Void" };
            moon.ApplyStartOfGridEffect(grid, 1, 2, new List<HistoricWord>(), new List<BoardGenVizInfo>(), false);
            // Under this challenge every rolled tile lies on the board's edge: on a 6x6 grid x % 5
            // == 0 means x is 0 or 5.
            Assert.All(moon.RandomTiles.SelectMany(column => column), tile => Assert.True(tile.x % 5 == 0 || tile.y % 5 == 0));
        }

        [Fact]
        public void CrescentMoonOffersFreeCornersInPlay()
        {
            player.AddItemToInventory(new CrescentMoon());
            Assert.Equal(new[] { (0, 0), (0, 5), (5, 0), (5, 5) }, Moves(false, (2, 2)));
            grid.Tiles[5, 5] = null;
            // With (5,5) set to null it is out of play, and (0,0) is skipped because the word
            // already uses it.
            Assert.Equal(new[] { (0, 5), (5, 0) }, Moves(false, (0, 0), (2, 2)));
        }

        [Fact]
        public void MovesCountHeldCopiesAndSkipTilesInTheWord()
        {
            RandomAccessMemory memory = new RandomAccessMemory();
            memory.ItemsInMemory.Add(new HalfMoon());
            Snapshot snapshot = new Snapshot { SnapshottedItem = new CrescentMoon() };
            Frankenstein frankenstein = new Frankenstein();
            frankenstein.StitchedItems.Add(new SmilingMoon());
            frankenstein.StitchedItems[0].OnAcquire();
            player.AddItemToInventory(memory);
            player.AddItemToInventory(snapshot);
            player.AddItemToInventory(frankenstein);

            // Items held inside other items count too, and offers are not merged: (0,0) is listed
            // twice because two held copies both offer it.
            Assert.Equal(new[] { (4, 1), (0, 0), (0, 0), (0, 5), (5, 0), (5, 5) }, Moves(false, (1, 4)));
            // Tiles already in the word are dropped, so (4,1) and (0,0) vanish and only three
            // corners remain.
            Assert.Equal(new[] { (0, 5), (5, 0), (5, 5) }, Moves(false, (4, 1), (0, 0), (1, 4)));
            // noInventory turns off every held item's extra moves, and an empty word gets no moves
            // at all.
            Assert.Empty(Moves(true, (1, 4)));
            Assert.Empty(Moves(false));
        }

        [Fact]
        public void ItemsAreDefinedAsTheGameListsThem()
        {
            var items = new Item[] { new HalfMoon(), new SmilingMoon(), new CrescentMoon() };
            Assert.Equal(new[] { "Half Moon", "Smiling Moon", "Crescent Moon" }, items.Select(item => item.Name));
            Assert.Equal(new[] { ItemRarity.Common, ItemRarity.Uncommon, ItemRarity.Uncommon }, items.Select(item => item.Rarity));
            Assert.Equal(new[] { 15, 10, 11 }, items.Select(item => item.Cost));
            Assert.Equal("You can teleport to the tile opposite on the board", items[0].GetDescription());
            Assert.Equal("You can Teleport randomly across the board (predetermined for each grid)", items[1].GetDescription());
            Assert.Equal("You can teleport to the corners at any time", items[2].GetDescription());
            Assert.All(items, item => Assert.Equal(new[] { ItemTag.Modifier }, item.Tags));
            Assert.All(items, item => Assert.Equal(new[] { ItemFunctionTag.TileGeneration }, item.ItemFunctionTags));
        }
    }
}
