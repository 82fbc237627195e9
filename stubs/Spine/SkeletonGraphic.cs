// Stand-in for Spine's UI skeleton: holds its starting animation, time scale and the animation set last.
using UnityEngine;

namespace Spine
{
    public class TrackEntry { public string Animation; public bool Loop; }
    public class AnimationState
    {
        public TrackEntry Current { get; private set; }
        public TrackEntry SetAnimation(int track, string name, bool loop) => Current = new TrackEntry { Animation = name, Loop = loop };
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public string startingAnimation;
        public float timeScale = 1;
        public Spine.AnimationState AnimationState { get; private set; } = new Spine.AnimationState();
        public void Initialize(bool overwrite) { if (overwrite || AnimationState == null) AnimationState = new Spine.AnimationState(); }
    }
}
