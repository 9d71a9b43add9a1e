/*
 * Implements the cinematic manager interface with a public script manager field and an empty Init.
 */
using System;
using Elrizo.Legends.Model.Metagame.Scripts;
using UnityEngine;
using Object = System.Object;

namespace Elrizo.Legends.Model.Metagame
{
    public class CinematicManager : ICinematicManager
    {
        public IScriptManager scriptManager;

        public void Init()
        {
        }
    }
}
