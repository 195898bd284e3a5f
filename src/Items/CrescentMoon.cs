/*
 * Defines the Crescent Moon item, which has no behaviour of its own; while the player holds it,
 * the GetValidNextTiles patch offers the four board corners as next tiles.
 */
using System.Collections.Generic;
using UnityEngine;
using MelonLoader;

namespace Moon_Items.Items
{
    class CrescentMoon : Item
    {
        public override string GetDescription()
        {
            return "You can teleport to the corners at any time";
        }

        public CrescentMoon()
        {
            Name = "Crescent Moon";
            SpriteData.Add(new ItemSpriteData(ItemSpriteUsage.SpecialApplyLetterTile, "[MoonItems]CrescentMoon"));
            Rarity = ItemRarity.Uncommon;
            Tags = new List<ItemTag> { ItemTag.Modifier };
            ItemFunctionTags = new List<ItemFunctionTag> { ItemFunctionTag.TileGeneration };
            Cost = 11;
        }
    }
}
