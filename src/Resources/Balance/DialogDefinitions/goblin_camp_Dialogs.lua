-- The goblin camp's dialogs; its cinematics show them with cinematicHelper:ShowDialog(id).
-- 'EnemyUnit' is the cinematic id that the encounter gives each foe it spawns.
return {
    dialogs:CreateDialog('goblin_warning', {
        { type = DialogType.Dialog, id = 'warning',
          who = function() return 'EnemyUnit' end,
          text = function() return 'This camp is ours. Turn back!' end,
          children = {
            { type = DialogType.Response, id = 'fight', exit = true,
              text = function() return 'Not before you fall.' end },
            { type = DialogType.Response, id = 'ask',
              text = function() return 'Who guards it?' end,
              children = {
                { type = DialogType.Dialog, id = 'answer', exit = true,
                  who = function() return 'EnemyUnit' end,
                  text = function() return 'Every goblin in the woods.' end },
              } },
          } },
    }),
}
