using System.Collections.Generic;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

/// <summary>
/// The skills bar content of one unit: its skill slots in bar order, and the bar they show in.
/// </summary>
public class MatchSkillsBarUnit
{
    public UnitViewComponent unitView;
    public List<SkillData> skills;
    public Transform skillsBarParent;

    public MatchSkillsBarUnit(UnitViewComponent unitView, List<SkillData> skills, Transform skillsBarParent)
    {
        this.unitView = unitView;
        this.skills = skills;
        this.skillsBarParent = skillsBarParent;
    }
}
