-- The fight against the goblin camp.
local logic = encounterHelper:CreateEncounterLogic()

logic:AddCinematic('OnStart', cinematicHelper:Cinematic({
    cinematicHelper:CameraLooksAtAllUnits(),
    cinematicHelper:Sleep(1),
    -- The goblins warn the heroes off (goblin_camp_Dialogs).
    cinematicHelper:ShowDialog('goblin_warning'),
    cinematicHelper:ExitCinematic(),
}))

-- At the end of the second turn the HUD is hidden for a turn; it comes back at the end of the third.
logic:AddCinematic('OnEndTurn2', cinematicHelper:Cinematic({
    cinematicHelper:SetIngameHudVisibility(false),
    cinematicHelper:Sleep(1),
}))

logic:AddCinematic('OnEndTurn3', cinematicHelper:Cinematic({
    cinematicHelper:SetIngameHudVisibility(true),
}))

logic:AddCinematic('OnEnd', cinematicHelper:Cinematic({}))

return logic
