using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    [Serializable]
    public class ExoSkeletonDataAssetAnimationEventOverrideFrame {
        public int frame;
        public List<string> eventIds;
    }

    /// <summary>
    /// Groups per-frame event id lists under one animationId.
    /// </summary>
    [Serializable]
    public class ExoSkeletonDataAssetAnimationEventOverride {
        public string animationId;
        public List<ExoSkeletonDataAssetAnimationEventOverrideFrame> frames;
    }

    [Serializable]
    public class ExoSkeletonDataAssetSubAnimationOverride {
        public string animationId;
        public string sourceAnimationId;
        public int startFrame;
        public int endFrame;
        public bool loopsByDefault;
    }

    /// <summary>
    /// Plain holder with a name and an animation array. Unlike the types above, it is not marked
    /// Serializable.
    /// </summary>
    public class ExoSkeletonDataAssetCloneTest {
        public string name;
        public Animation[] animations;
    }
}
