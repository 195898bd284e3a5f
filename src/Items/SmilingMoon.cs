/*
 * Defines the Smiling Moon item, which keeps a per-tile table of teleport targets read by the
 * GetValidNextTiles patch. OnAcquire builds a 6x6 table of zero vectors, and each grid's start
 * effect overwrites every entry within the current dimensions with a fresh random target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelonLoader;

namespace Moon_Items.Items
{
    class SmilingMoon : Item
    {
        /// <summary>
        /// Indexed [x][y] by the tile a word currently ends on; each entry is that tile's jump
        /// target.
        /// </summary>
        public List<List<Vector2Int>> RandomTiles = new List<List<Vector2Int>>();

        public override string GetDescription()
        {
            return "You can Teleport randomly across the board (predetermined for each grid)";
        }

        public SmilingMoon()
        {
            Name = "Smiling Moon";
            SpriteData.Add(new ItemSpriteData(ItemSpriteUsage.SpecialApplyLetterTile, "[MoonItems]SmilingMoon"));
            Rarity = ItemRarity.Uncommon;
            Tags = new List<ItemTag> { ItemTag.Modifier };
            ItemFunctionTags = new List<ItemFunctionTag> { ItemFunctionTag.TileGeneration };
            Cost = 10;
        }

		public override GridData ApplyStartOfGridEffect(GridData gridData, int gridNumber, int numberOfGrids, List<HistoricWord> previousWords, List<BoardGenVizInfo> vizSteps, bool isReroll)
		{
			bool callOfTheVoid = GameStatics.GetPlayer().CurrentRunProgress.Challenge?.ChallengeName == "Call Of The Void";
			for (int x = 0; x < gridData.Dimensions.x; x++)
			{
				for (int y = 0; y < gridData.Dimensions.y; y++)
				{
					Vector2Int randomTile = new Vector2Int(UnityEngine.Random.Range(0, gridData.Dimensions.x), UnityEngine.Random.Range(0, gridData.Dimensions.y));

					if (callOfTheVoid) // This allows players to only teleport to the outermost ring.
					{
						int outerRingOffset = Convert.ToBoolean(UnityEngine.Random.Range(0, 2)) ? 0 : 5; // This is so that we address both horizontal and vertical outer rings.
						if (Convert.ToBoolean(UnityEngine.Random.Range(0, 2)))
						{
							randomTile.x = outerRingOffset;
						}
						else
						{
							randomTile.y = outerRingOffset;
						}
					}

					// Writes into the table OnAcquire created, so it relies on OnAcquire having
					// run and on neither dimension exceeding 6.
					RandomTiles[x][y] = randomTile;
				}
			}

			return gridData;
        }

        public override void OnAcquire()
        {
            for(int x = 0; x < 6; x++)
            {
                RandomTiles.Add(new List<Vector2Int>());
                for(int y = 0; y < 6; y++)
                {
                    RandomTiles[x].Add(new Vector2Int());
                }
            }
        }
    }
}
