/*
 * Defines the Half Moon item, whose presence among the player's items makes the GetValidNextTiles
 * patch offer the tile mirrored through the board centre from the last chosen tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelonLoader;

namespace Moon_Items.Items
{
    class HalfMoon : Item
    {
        public override string GetDescription()
        {
            return "You can teleport to the tile opposite on the board";
        }

        public HalfMoon()
        {
            Name = "Half Moon";
            SpriteData.Add(new ItemSpriteData(ItemSpriteUsage.SpecialApplyLetterTile, "[MoonItems]HalfMoon"));
            Rarity = ItemRarity.Common;
            Tags = new List<ItemTag> { ItemTag.Modifier };
            ItemFunctionTags = new List<ItemFunctionTag> { ItemFunctionTag.TileGeneration };
            Cost = 15;
        }
    }
}
