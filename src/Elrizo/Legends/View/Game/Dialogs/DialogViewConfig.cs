using UnityEngine;

namespace Elrizo.Legends.View.Game.Dialogs
{
    /// <summary>
    /// Where a speaker's dialog balloons attach: the speaker's root position in world space and
    /// the balloon's offset from it in local units.
    /// </summary>
    public interface DialogViewConfig
    {
        Vector3 DialogRootPosition { get; }
        Vector3 DialogRootOffset { get; }
    }
}
