-- Fallback for an arena fight whose encounter has no script.
local logic = encounterHelper:CreateEncounterLogic()
logic:AddCinematic('OnStart', cinematicHelper:Cinematic({}))
logic:AddCinematic('OnEnd', cinematicHelper:Cinematic({}))
return logic
