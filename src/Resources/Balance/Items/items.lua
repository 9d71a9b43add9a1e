-- Items; names and descriptions are ITEM_<id>_NAME and ITEM_<id>_DESCRIPTION.
itemsHelper:RegisterItem('potion', {
    icon = 'potion',
    baseCost = 20,
    targetUnit = true,
    mapUseHandler = function(item, hero)
        hero:DoHeal(10)
        item:Consume()
    end,
})
