-- Map quests. Text goes through __D, so its localization key is <quest id>.<number>.

-- The node the party starts on.
local start = helper:QuestDefinition()
start.id = 'start'
helper:AddQuest(start)

-- Read by the map after any lost fight: the run is over.
local lose = helper:QuestDefinition()
lose.id = 'devLoseQuest'
lose:AddCinematic('onLoseCombat', cinematicMapHelper:Cinematic({
    cinematicMapHelper:TriggerDefeatHandler(),
}))
helper:AddQuest(lose)

-- A fight against the goblin camp.
local goblins = helper:QuestDefinition()
goblins.id = 'goblins'
goblins.encounters = { 'goblin_camp' }
goblins:AddCinematic('onReach', cinematicMapHelper:Cinematic({
    cinematicMapHelper:Instant(function()
        cinematicMapHelper:CurrentQuestStatus().encounters = { 'goblin_camp' }
    end),
}))
helper:AddQuest(goblins)

-- A store stocked from the 'store' loot table.
local merchant = helper:QuestDefinition()
merchant.id = 'merchant'
merchant:AddCinematic('onReach', cinematicMapHelper:Cinematic({
    cinematicMapHelper:ShowStoreNew(function()
        return { lootTable = { { type = 'itemList', id = 'store' } } }
    end),
}))
helper:AddQuest(merchant)

-- A prayer thrown with dice: a success is rewarded with loot.
local shrineDialog = dialogs:CreateDialog('shrine', {
    { type = DialogType.Dialog, id = 'intro',
      text = function() return __D(1, 'An old shrine stands by the road.') end,
      children = {
        { type = DialogType.Custom, subtype = 'diceChallenge', id = 'pray',
          text = function() return __D(2, 'Pray at the shrine.') end,
          challenge = { requirements = function(matches) return true end },
          children = {
            { type = DialogType.Dialog, id = 'answered',
              condition = function(d) return d.challenge.Result == 'success' end,
              text = function() return __D(3, 'A warm light answers the prayer.') end,
              children = {
                { type = DialogType.Custom, subtype = 'rewards', id = 'offering', exit = true,
                  rewards = function()
                      return cinematicMapHelper:Result(function()
                          return { { type = 'guild.attribute', kind = 'loot', amount = 10 } }
                      end)
                  end },
              } },
            { type = DialogType.Dialog, id = 'silence', exit = true,
              text = function() return __D(4, 'The shrine stays silent.') end },
          } },
        { type = DialogType.Response, id = 'leave', exit = true,
          text = function() return __D(5, 'Walk on.') end },
      } },
})

local shrine = helper:QuestDefinition()
shrine.id = 'shrine'
shrine:AddCinematic('onReach', cinematicMapHelper:Cinematic({
    cinematicMapHelper:ShowDialogInstance(shrineDialog),
}))
helper:AddQuest(shrine)
