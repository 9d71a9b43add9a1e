-- Shared map config: read as config.<key> by the quest scripts and through MapManager.Config.
return {
    stores = {
        -- Loot a store asks for a new stock.
        reRollPrice = function() return 10 end,
    },
}
