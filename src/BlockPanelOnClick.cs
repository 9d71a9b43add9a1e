/*
 * Forwards a click to whatever callback was assigned; does nothing when none is set.
 */
using System;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens;
using UnityEngine;

public class BlockPanelOnClick : MonoBehaviour
{
    public Action onClick;

    private void Start()
    {
    }

    public void OnClick()
    {
        onClick?.Invoke();
    }
}
