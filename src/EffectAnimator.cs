using System;
using Spine;

/// <summary>
/// Plays an effect's single clip, "animation", once and reports its end, so the spawner can
/// return the effect to its pool.
/// </summary>
public class EffectAnimator : MTD.Views.SkeletonAnimator
{
    private Action _callback;

    /// <summary>
    /// callback runs once, when the clip completes.
    /// </summary>
    public void Init(Action callback = null)
    {
        Init(null, null);
        _callback = callback;
        PlayAnimation("animation");
    }

    protected override void OnComplete(TrackEntry trackEntry)
    {
        if (_callback != null)
        {
            var callback = _callback;
            _callback = null;
            callback();
        }
    }
}
